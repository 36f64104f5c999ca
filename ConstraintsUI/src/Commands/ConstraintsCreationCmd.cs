/*
 * Base for commands that build one constraint and add it to a constraints sketch. RunCommand first
 * lets the user choose the target sketch, or creates one by running ConstraintSketch when the
 * document has none. It then holds the document and a curve-segment getter only while the
 * subclass's Run executes; the helpers that need them return false outside that window. The
 * helpers pick lines, arcs, angles and curve particle points, and find a default or named
 * construction plane that holds given points. Picked geometry and a previewed plane are collected
 * for DrawFeedback and cleared when the command ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;

using ConstraintsUI.ConstraintsSDK;
using ConstraintsNativeMethods;

namespace ConstraintsUI.Commands
{
  [Rhino.Commands.CommandStyle(Style.ScriptRunner)]
  public abstract class ConstraintsCreationCmd : Command
  {
    /// <summary>
    /// Set only during Run; GetLine and GetArc return false while it is null.
    /// </summary>
    private GetCurveSegment gcs;
    private RhinoDoc docContext;
    /// <summary>
    /// Plane previewed while the user chooses among several matching construction planes;
    /// DrawFeedback draws its axes when it is not null.
    /// </summary>
    private ConstructionPlane cplane;

    /// <summary>
    /// Id of the sketch chosen in RunCommand; AddConstraint and the subclasses use it to find the
    /// target set.
    /// </summary>
    protected Guid ConstraintSetId { get; private set; } = Guid.Empty;

    /// <summary>
    /// Picked geometry that DrawFeedback highlights until ClearDraw runs at the end of RunCommand.
    /// </summary>
    private List<Line> feedbackLines = new List<Line>();
    private List<Arc> feedbackArcs = new List<Arc>();
    private List<Point3d> feedbackPoints = new List<Point3d>();

    protected abstract Result Run(RhinoDoc doc, RunMode mode);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Guid setId;
      if (!GetConstraintsSet(doc, out setId))
        return Result.Cancel;

      ConstraintSetId = setId;
      gcs = new GetCurveSegment(doc);
      docContext = doc;
      // The subclass's Run sees the document and getter set just above; both are cleared
      // afterwards, whatever Run returns.
      Result rc = Run(doc, mode);
      gcs = null;
      docContext = null;

      // Feedback is cleared and views redrawn so the highlights vanish whether the command
      // succeeded or cancelled.
      ClearDraw();
      doc.Views.Redraw();
      
      return rc;
    }

    private bool GetConstraintsSet(RhinoDoc doc, out Guid setId)
    {
      setId = Guid.Empty;
      DocumentConstraints constraints = new DocumentConstraints(doc);
      // With no sketch yet, ConstraintSketch is run as a script and the set at index 0 is then
      // taken as the target.
      if (constraints.Count == 0)
      {
        // create a new set
        if (!RhinoApp.RunScript("ConstraintSketch", true))
          return false;
        setId = constraints.AtIndex(0).Id;
        return true;
      }

      // The chosen option index is used directly as the set index below.
      var names = constraints.Select(x => x.Name).ToArray();
      names = Utils.SanitizeNamesForOptionsList(names, "Sketch");
      GetOption go = new GetOption();
      go.SetCommandPrompt("Select sketch for constraint");
      go.AcceptNothing(true);
      int sketchOptionIndex = 0;
      go.AddOptionList("Sketch", names, sketchOptionIndex);
      // Loops until Enter (Nothing) accepts the current choice or Escape cancels; each option
      // click only updates the index. Example: with three sketches, choosing the second and
      // pressing Enter gives AtIndex(1).
      while (true)
      {
        var gr = go.Get();
        if (gr == GetResult.Nothing)
          break;
        if (gr == GetResult.Cancel)
          return false;
        if (gr == GetResult.Option)
        {
          var sketchOption = go.Option();
          if (sketchOption != null)
            sketchOptionIndex = sketchOption.CurrentListOptionIndex;
        }
      }

      // A null set makes this method fail, so the command cancels.
      var matchedSet = constraints.AtIndex(sketchOptionIndex);
      if (matchedSet!=null)
      {
        setId = matchedSet.Id;
        return true;
      }

      return false;
    }

    protected void AddFeedbackDraw(Arc arc)
    {
      feedbackArcs.Add(arc);
    }
    protected void AddFeedbackDraw(Line line)
    {
      feedbackLines.Add(line);
    }
    protected void AddFeedbackDraw(Point3d point)
    {
      feedbackPoints.Add(point);
    }
    public void ClearDraw()
    {
      feedbackLines.Clear();
      feedbackArcs.Clear();
      feedbackPoints.Clear();
      cplane = null;
    }
    /// <summary>
    /// Lines and arcs are drawn at width 4 and points at size 6, all in the selected-object color.
    /// The preview plane's axes use the grid axis colors.
    /// </summary>
    public void DrawFeedback(DisplayPipeline pipe)
    {
      var color = Rhino.ApplicationSettings.AppearanceSettings.SelectedObjectColor;
      foreach (var l in feedbackLines)
        pipe.DrawLine(l, color, 4);
      foreach (var a in feedbackArcs)
        pipe.DrawArc(a, color, 4);
      foreach (var pt in feedbackPoints)
        pipe.DrawPoint(pt, PointStyle.Simple, 6, color);

      if (cplane != null)
      {
        var xc = Rhino.ApplicationSettings.AppearanceSettings.GridXAxisLineColor;
        var yc = Rhino.ApplicationSettings.AppearanceSettings.GridYAxisLineColor;
        var zc = Rhino.ApplicationSettings.AppearanceSettings.GridZAxisLineColor;

        pipe.DrawDirectionArrow(cplane.Plane.Origin, cplane.Plane.XAxis, xc);
        pipe.DrawDirectionArrow(cplane.Plane.Origin, cplane.Plane.YAxis, yc);
        pipe.DrawDirectionArrow(cplane.Plane.Origin, cplane.Plane.ZAxis, zc);
      }
    }

    /// <summary>
    /// Returns false when there is no active document or the chosen set's id is not found.
    /// Otherwise the undo record is taken before the change, and Solve runs at once so the sketch
    /// updates as the constraint is added.
    /// </summary>
    protected bool AddConstraint(Constraint constraint)
    {
      if (docContext == null)
        return false;
      var sets = new DocumentConstraints(docContext);
      var set = sets.ConstraintsFromId(ConstraintSetId);
      if (set!=null)
      {
        sets.AddUndo();
        set.Add(constraint);
        set.Solve();
        return true;
      }
      return false;
    }
    protected bool GetArc(string prompt, out ObjRef objRef, out Arc arc)
    {
      arc = Arc.Unset;
      objRef = null;
      if (gcs == null)
        return false;

      gcs.SetCommandPrompt(prompt);
      Curve crv;
      if (!gcs.GetOne(out crv, out objRef))
        return false;

      // Any curve that TryGetArc can read as an arc is accepted; the message is printed only on
      // failure.
      var rc = crv.TryGetArc(out arc);
      if (!rc)
        Rhino.RhinoApp.WriteLine("Curve is not an arc");

      return rc;
    }
    protected bool GetLine(string prompt, out ObjRef objRef, out Line line)
    {
      line = Line.Unset;
      objRef = null;
      if (gcs == null)
        return false;

      gcs.SetCommandPrompt(prompt);
      Curve crv;
      if (!gcs.GetOne(out crv, out objRef))
        return false;

      // Any linear curve, whatever its type, is reduced to the line between its start and end
      // points.
      var rc = crv.IsLinear();
      if (rc)
        line = new Line(crv.PointAtStart, crv.PointAtEnd);
      else
        Rhino.RhinoApp.WriteLine("Curve is not a line");

      return rc;
    }
    protected bool GetAngle(out ObjRef objOne, out ObjRef objTwo, out string namedCplane, out Arc arc)
    {
      objOne = null;
      objTwo = null;
      namedCplane = "";
      arc = Arc.Unset;

      Line lineOne;
      Line lineTwo;
      Plane cplane;

      if (!GetTwoLines(out objOne, out lineOne, out objTwo, out lineTwo, out namedCplane, out cplane))
        return false;

      // The native routine builds the angle's arc from the two lines in the found plane; if it
      // fails, the pick fails.
      if (!UnsafeNativeMethods.GetArc(ref lineOne, ref lineTwo, ref cplane, ref arc))
      {
        Rhino.RhinoApp.WriteLine("Unable to create arc from lines");
        return false;
      }
      
      return true;
    }
    protected bool GetTwoLines(out ObjRef objOne, out Line lineOne, out ObjRef objTwo, out Line lineTwo,
      out string namedCplane,
      out Plane plane)
    {
      objOne = null;
      objTwo = null;
      lineOne = Line.Unset;
      lineTwo = Line.Unset;
      namedCplane = "";
      plane = Plane.Unset;
      if (docContext == null)
        return false;

      if (!GetLine("Select first line", out objOne, out lineOne))
        return false;
      // Each line is highlighted as soon as it is picked; the redraw below shows both.
      AddFeedbackDraw(lineOne);

      if (!GetLine("Select second line", out objTwo, out lineTwo))
        return false;
      AddFeedbackDraw(lineTwo);

      docContext.Views.Redraw();

      // The same object, or the same segment of it, picked twice is one item.
      if (objOne.ObjectId == objTwo.ObjectId && objOne.GeometryComponentIndex.Equals(objTwo.GeometryComponentIndex))
      {
        Rhino.RhinoApp.WriteLine("Items must be different");
        return false;
      }
      // All four endpoints must lie on a single plane within the model tolerance.
      if (!FindNamedConstructionPlane(lineOne, lineTwo, out namedCplane, out plane))
      {
        Rhino.RhinoApp.WriteLine("Lines must lie on the same Named CPlane");
        return false;
      }
      return true;
    }
    protected bool FindNamedConstructionPlane(Line lineOne, Line lineTwo,
      out string constructionPlaneName,
      out Plane plane)
    {
      var pts = new Point3d[] { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To };
      return FindNamedConstructionPlane(pts, out constructionPlaneName, out plane);
    }
    protected bool FindNamedConstructionPlane(Point3d[] points, out string constructionPlaneName, out Plane plane)
    {
      plane = Plane.Unset;
      constructionPlaneName = "";
      if (docContext == null)
        return false;
      // Default planes are collected before named ones, so they come first in the choice list.
      var matches = new List<Tuple<string, Plane>>();
      // check default planes first
      foreach (var kvp in Utils.DefaultPlanes)
      {
        if (AllPointsOnPlane(points, kvp.Value, docContext.ModelAbsoluteTolerance))
          matches.Add(new Tuple<string, Plane>(kvp.Key, kvp.Value));
      }

      // check named construction planes
      foreach (var cplane in docContext.NamedConstructionPlanes)
      {
        if (AllPointsOnPlane(points, cplane.Plane, docContext.ModelAbsoluteTolerance))
          matches.Add(new Tuple<string, Plane>(cplane.Name, cplane.Plane));
      }

      if (matches.Count == 0)
        return false;

      // A single match is taken without prompting.
      if (matches.Count == 1)
      {
        constructionPlaneName = matches[0].Item1;
        plane = matches[0].Item2;
        return true;
      }

      GetOption go = new GetOption();
      go.AcceptNothing(true);
      go.SetCommandPrompt("Select construction plane");
      var names = matches.Select(x => x.Item1).ToArray();
      names = Utils.SanitizeNamesForOptionsList(names, "Plane");
      int cpOptionIndex = 0;
      int cpListIndex = go.AddOptionList("CPlane", names, cpOptionIndex);
      // The first match is previewed before the user makes any choice.
      cplane = new ConstructionPlane();
      cplane.Plane = matches[cpOptionIndex].Item2;
      docContext.Views.Redraw();
      while (true)
      {
        var gr = go.Get();
        if (gr == GetResult.Nothing)
          break;
        if (gr == GetResult.Cancel)
          return false;
        if (gr == GetResult.Option)
        {
          var cplaneOption = go.Option();
          if (cplaneOption != null)
          {
            // Only clicks on the CPlane list change the preview and the choice.
            if (cplaneOption.Index == cpListIndex)
            {
              cpOptionIndex = cplaneOption.CurrentListOptionIndex;
              cplane = new ConstructionPlane();
              cplane.Plane = matches[cpOptionIndex].Item2;
              docContext.Views.Redraw();
            }
          }
        }
      }
      // Checks the index range before it is used to take the name and plane.
      if (cpOptionIndex >= 0 && cpOptionIndex < matches.Count)
      {
        constructionPlaneName = matches[cpOptionIndex].Item1;
        plane = matches[cpOptionIndex].Item2;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Compares the absolute signed distance with the tolerance. For example, with a tolerance of
    /// 0.01, a point at -0.004 passes and one at 0.02 fails. An empty array returns true.
    /// </summary>
    protected bool AllPointsOnPlane(Point3d[] points, Plane plane, double tolerance)
    {
      foreach (var pt in points)
      {
        if (Math.Abs(plane.DistanceTo(pt))>tolerance)
          return false;
      }
      return true;
    }
    protected bool GetCurveParticlePoint(string prompt, out Point3d point, out Guid objectId, out int index)
    {
      point = Point3d.Unset;
      objectId = Guid.Empty;
      index = -1;
      if (docContext == null)
        return false;

      ObjRef objref;
      if (RhinoGet.GetOneObject(prompt, false, ObjectType.Curve, out objref) != Result.Success)
        return false;
      if (objref == null)
        return false;
      var curve = objref.Curve();
      if (curve == null)
        return false;
      // Particle points are computed at the model tolerance; an empty result ends the pick with
      // false.
      var points = Utils.GetParticlePoints(curve, docContext.ModelAbsoluteTolerance);
      if (points.Length == 0)
        return false;
      var getPtSet = new GetPointFromSet(points);
      getPtSet.SetCommandPrompt("Select curve point");
      // The returned index points into this particle array and is used to fetch the point.
      if (!getPtSet.TryGetIndex(out index))
        return false;
      point = points[index];
      objectId = objref.ObjectId;
      return true;
    }
  }
}
