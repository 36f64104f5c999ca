/*
 * Defines the nodes of the constraints manager tree. Each node keeps only ids and its document's
 * runtime serial number. On every name read, rename, panel request or draw it looks up the set,
 * constraint or Rhino object again through DocumentConstraints or the document, so a node whose
 * target is gone shows an empty name and draws nothing. Set, constraint and object nodes draw
 * their targets as highlights. The fixed Constraints and Objects nodes only group children and
 * cannot be moved, deleted or renamed.
 */
using Eto.Forms;
using System;
using ConstraintsUI.ConstraintsSDK;
using Rhino.Geometry;
using System.Collections.Generic;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;

namespace ConstraintsUI
{
  /// <summary>
  /// Base tree node: by default an item can be moved and deleted, has no editing panel and draws
  /// nothing.
  /// </summary>
  public abstract class ConstraintsManagerItemBase : TreeGridItem
  {
    /// <summary>
    /// Id of the set, constraint or Rhino object the node refers to, depending on the subclass.
    /// </summary>
    public Guid Id = Guid.Empty;
    public Guid TypeId = Guid.Empty;
    public Eto.Drawing.Image Image;
    /// <summary>
    /// Runtime serial number used to find the document again, since nodes hold no document
    /// reference.
    /// </summary>
    public uint DocSerial;
    public bool SupportsWidget;

    public abstract string Name { get; set; }
    public virtual bool CanMove { get { return true; } }
    public virtual bool CanDelete { get { return true; } }
    public virtual ConstraintPanelBase PanelForItem() { return null; }
    public virtual void Draw(DisplayPipeline pipe, RhinoDoc doc) { return; }
  }

  public class ConstraintsManagerSetItem : ConstraintsManagerItemBase
  {
    public override string Name
    {
      get
      {
        // A fresh lookup on each read keeps the shown name in step with the stored set; an unknown
        // id gives an empty name.
        var docCons = new DocumentConstraints(DocSerial);
        var constraints = docCons.ConstraintsFromId(Id);
        if (constraints != null)
          return constraints.Name;
        return "";
      }
      set
      {
        var docCons = new DocumentConstraints(DocSerial);
        var constraints = docCons.ConstraintsFromId(Id);
        // Renaming a set whose id no longer resolves does nothing.
        if (constraints != null)
          constraints.Name = value;
      }
    }

    public override ConstraintPanelBase PanelForItem()
    {
      return new ConstraintSetPanel(Id, DocSerial);
    }

    public override void Draw(DisplayPipeline pipe, RhinoDoc doc)
    {
      var docConstraints = new DocumentConstraints(doc);
      var constraints = docConstraints.ConstraintsFromId(Id);
      if (constraints == null)
        return;

      // Starts from the set's additional objects and adds every object its constraints reference.
      // The HashSet keeps each id once, so an object used by three constraints is drawn a single
      // time.
      var objIds = new HashSet<Guid>(constraints.AdditionalObjects);
      foreach (var constraint in constraints)
      {
        foreach (var identifier in constraint.AssociatedIdentifiers)
        {
          objIds.Add(identifier.ObjectId);
        }
      }

      foreach (var objId in objIds)
      {
        var rhObj = doc.Objects.Find(objId);
        if (rhObj != null)
        {
          // Only curves and point objects are drawn, all in the set's color; other geometry is
          // skipped.
          if (rhObj.Geometry is Curve curve)
            pipe.DrawCurve(curve, constraints.Color, ConstraintsDisplay.DrawSize);
          else if (rhObj.Geometry is Point point)
            pipe.DrawPoint(point.Location, PointStyle.Asterisk, ConstraintsDisplay.DrawSize, constraints.Color);
        }
      }
    }
  }

  public class ConstraintsManagerConstraintItem : ConstraintsManagerItemBase
  {
    public override string Name
    {
      get
      {
        var docCons = new DocumentConstraints(DocSerial);
        var constraint = docCons.ConstraintFromId(Id);
        if (constraint != null)
          return constraint.Name;
        return "";
      }
      set
      {
        var docCons = new DocumentConstraints(DocSerial);
        var constraint = docCons.ConstraintFromId(Id);
        if (constraint != null)
          constraint.Name = value;
      }
    }

    public override ConstraintPanelBase PanelForItem()
    {
      // Chooses the editing panel by the constraint's runtime type and loads the constraint into
      // it.
      var docCons = new DocumentConstraints(DocSerial);
      var constraint = docCons.ConstraintFromId(Id);
      if (constraint != null)
      {
        ConstraintPanel panel = null;
        if (constraint is AnchorConstraint)
          panel = new AnchorConstraintPanel();
        else if (constraint is AngleConstraint)
          panel = new AngleConstraintPanel();
        else if (constraint is CollinearConstraint)
          panel = new CollinearConstraintPanel();
        else if (constraint is EqualAngleConstraint)
          panel = new EqualAngleConstraintPanel();
        else if (constraint is EqualLengthConstraint)
          panel = new EqualLengthConstraintPanel();
        else if (constraint is HorizontalConstraint)
          panel = new HorizontalConstraintPanel();
        else if (constraint is LengthConstraint)
          panel = new LengthConstraintPanel();
        else if (constraint is LengthRatioConstraint)
          panel = new LengthRatioConstraintPanel();
        else if (constraint is OnLineConstraint)
          panel = new OnLineConstraintPanel();
        else if (constraint is ParallelConstraint)
          panel = new ParallelConstraintPanel();
        else if (constraint is PerpendicularConstraint)
          panel = new PerpendicularConstraintPanel();
        else if (constraint is TangentArcConstraint)
          panel = new TangentArcConstraintPanel();
        else if (constraint is VerticalConstraint)
          panel = new VerticalConstraintPanel();
        else if (constraint is CoincidentConstraint)
          panel = null;
        else if (constraint is PointOnLineConstraint)
          panel = new PointOnLineConstraintPanel();

        // Coincident constraints and any type not listed get no panel, so null is returned for
        // them.
        if (panel != null)
          panel.SetConstraint(constraint);
        return panel;
      }
      return null;
    }

    public override void Draw(DisplayPipeline pipe, RhinoDoc doc)
    {
      var docCons = new DocumentConstraints(doc);
      var constraint = docCons.ConstraintFromId(Id);

      // An anchor is shown as one marker at the particle point picked by its component index, in
      // the first palette color; an index outside the point array draws nothing.
      if(constraint is AnchorConstraint anchor)
      {
        var rhObj = doc.Objects.Find(anchor.Identifier.ObjectId);
        if(rhObj != null)
        {
          if(rhObj.Geometry is Curve curve)
          {
            Point3d[] pts = Utils.GetParticlePoints(curve, doc.ModelAbsoluteTolerance);
            int index = anchor.Identifier.ComponentIndex.Index;
            if (index >= 0 && index < pts.Length)
              pipe.DrawPoint(pts[index], PointStyle.Tetrahedron, ConstraintsDisplay.DrawSize, ConstraintsDisplay.ContrastColors[0]);
          }
        }
      }
      else if(constraint != null)
      {
        // Each identifier gets a palette color by its position, wrapping around: with seven
        // colors, the eighth identifier (n = 7) reuses color 0.
        var identifiers = constraint.AssociatedIdentifiers;
        for(int n = 0; n < identifiers.Length; n++)
        {
          var color = ConstraintsDisplay.ContrastColors[n % ConstraintsDisplay.ContrastColors.Length];
          HighlightIdentifier(doc, identifiers[n], pipe, color);
        }
      }   
    }

    /// <summary>
    /// Draws one referenced object, or one piece of it; objects that no longer exist are skipped.
    /// </summary>
    private void HighlightIdentifier(RhinoDoc doc, ConstraintObjectIdentifier identifier, DisplayPipeline pipe, System.Drawing.Color color)
    {
      var rhObj = doc.Objects.Find(identifier.ObjectId);
      if (rhObj == null)
        return;

      // A sub-object identifier names one segment of a curve by component index, so non-curve
      // geometry cannot be highlighted this way.
      if (identifier.IsSubObject)
      {
        if (!(rhObj.Geometry is Curve curve))
          return;

        int index = identifier.ComponentIndex.Index;
        // A curve that reads as a polyline is drawn as the single straight segment at the index,
        // provided the index is below the segment count.
        if (curve.TryGetPolyline(out Polyline polyline))
        {
          if (index >= 0 && index < polyline.SegmentCount)
            pipe.DrawLine(polyline.SegmentAt(index), color, ConstraintsDisplay.DrawSize);
        }
        else if(curve is PolyCurve polyCurve)
        {
          // For a polycurve the shared utility maps the component index to its piece; curves that
          // are neither polyline nor polycurve get no highlight.
          var subCurve = Utils.CurveFromPolyCurveComponentIndex(polyCurve, identifier.ComponentIndex);
          if (subCurve != null)
            pipe.DrawCurve(subCurve, color, ConstraintsDisplay.DrawSize);
        }
      }
      else
      {
        if (rhObj.Geometry is Curve curve)
          pipe.DrawCurve(curve, color, ConstraintsDisplay.DrawSize);
        else if (rhObj.Geometry is Point point)
          pipe.DrawPoint(point.Location, PointStyle.Asterisk, ConstraintsDisplay.DrawSize, color);
      }
    }
  }

  /// <summary>
  /// Fixed Constraints group node: its setter discards renames, and it cannot be moved or deleted.
  /// </summary>
  public class ConstraintsManagerConstraintsItem : ConstraintsManagerItemBase
  {
    public override string Name
    {
      get { return "Constraints"; }
      set { return; }
    }

    public override bool CanMove { get { return false; } }
    public override bool CanDelete { get { return false; } }
  }

  /// <summary>
  /// Fixed Objects group node that behaves the same way.
  /// </summary>
  public class ConstraintsManagerObjectsItem : ConstraintsManagerItemBase
  {
    public override string Name
    {
      get { return "Objects"; }
      set { return; }
    }

    public override bool CanMove { get { return false; } }
    public override bool CanDelete { get { return false; } }
  }

  public class ConstraintsManagerObjectItem : ConstraintsManagerItemBase
  {
    /// <summary>
    /// Id of the set whose color the object is drawn in; Id itself is the Rhino object.
    /// </summary>
    public Guid ConstraintsId = Guid.Empty;

    public override string Name
    {
      get
      {
        // The name comes from the Rhino object's attributes and is empty when the document or the
        // object cannot be found.
        var rhDoc = RhinoDoc.FromRuntimeSerialNumber(DocSerial);
        if (rhDoc != null)
        {
          var rhObj = rhDoc.Objects.Find(Id);
          if (rhObj != null)
            return rhObj.Name;
        }
        return "";
      }
      set
      {
        var rhDoc = RhinoDoc.FromRuntimeSerialNumber(DocSerial);
        if(rhDoc != null)
        {
          var rhObj = rhDoc.Objects.Find(Id);
          if(rhObj != null)
          {
            rhObj.Attributes.Name = value;
            // CommitChanges writes the changed attributes back to the document object; without it
            // the new name is not stored.
            rhObj.CommitChanges();
          }
        }
      }
    }

    public bool IsAdditionalObject { get; set; } = false;
    /// <summary>
    /// Only objects added to a set directly, rather than through a constraint, can be removed from
    /// the tree.
    /// </summary>
    public override bool CanDelete => IsAdditionalObject;
    public override bool CanMove { get { return false; } }

    public override void Draw(DisplayPipeline pipe, RhinoDoc doc)
    {
      var rhObj = doc.Objects.Find(Id);
      var docCons = new DocumentConstraints(doc);
      var cons = docCons.ConstraintsFromId(ConstraintsId);
      // Nothing is drawn unless both the object and its set still exist.
      if (cons != null && rhObj != null)
      {
        if (rhObj.Geometry is Curve curve)
          pipe.DrawCurve(curve, cons.Color, ConstraintsDisplay.DrawSize);
        else if (rhObj.Geometry is Point point)
          pipe.DrawPoint(point.Location, PointStyle.Asterisk, ConstraintsDisplay.DrawSize, cons.Color);
      }
    }
  }
}
