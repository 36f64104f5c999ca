/*
 * Lets the user pick one curve and works out which piece of it was clicked. GetOne turns off
 * preselection, sub-object picking and highlighting, gets a single object, and reads the curve and
 * the parameter at the pick point. FindSubObject then simplifies that curve. For polylines and
 * polycurves it finds the clicked segment, returns it as a curve and rewrites the ObjRef with a
 * PolycurveSegment component index.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace ConstraintsUI
{
  class GetCurveSegment : GetObject
  {
    RhinoDoc doc;

    public GetCurveSegment(RhinoDoc doc)
    {
      this.doc = doc;
    }

    /// <summary>
    /// Returns false when the user picks nothing, cancels, or the pick has no curve parameter; the
    /// outs stay null until a pick succeeds.
    /// </summary>
    public bool GetOne(out Curve curve, out ObjRef rhObj)
    {
      EnablePreSelect(false, false);
      SubObjectSelect = false;
      EnableHighlight(false);

      curve = null;
      rhObj = null;

      var result = Get();
      if (result != GetResult.Object)
        return false;

      rhObj = Object(0);

      if (rhObj == null)
        return false;

      double t;
      var curveTmp = rhObj.CurveParameter(out t);

      return FindSubObject(curveTmp, t, ref curve, ref rhObj);
    }

    bool FindSubObject(Curve curve, double t, ref Curve curveOut, ref ObjRef rhObj)
    {
      if (curve is null)
        return false;

      const CurveSimplifyOptions options = CurveSimplifyOptions.SplitAtFullyMultipleKnots | CurveSimplifyOptions.RebuildArcs | CurveSimplifyOptions.RebuildRationals | CurveSimplifyOptions.AdjustG1;
      // Simplifying first lets the type checks below see the arcs, lines and split pieces the
      // options produce; if simplification returns null, the picked curve is used unchanged.
      var curveSimp = curve.Simplify(options, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
      if (curveSimp != null)
        curve = curveSimp;

      // An arc, line or NURBS curve is a single piece, so it is returned whole and the ObjRef
      // still refers to the entire object.
      if (curve is ArcCurve)
      {
        curveOut = curve;
        return true;
      }
      else if (curve is LineCurve)
      {
        curveOut = curve;
        return true;
      }
      else if (curve is NurbsCurve)
      {
        curveOut = curve;
        return true;
      }
      else if(curve is PolylineCurve polylineCurve && polylineCurve.TryGetPolyline(out Polyline polyline))
      {
        // tCheck is the curve parameter at the end of segment n, and index stops at the first
        // segment that ends past t. Example: a pick on the second segment passes segment 0 (end at
        // or below t, index becomes 1) and stops at segment 1. A pick exactly on a vertex counts
        // toward the following segment.
        double length = 0;
        var segments = polyline.GetSegments();
        int index = 0;
        for (int n = 0; n < segments.Length; n++)
        {
          length += segments[n].Length;
          polylineCurve.LengthParameter(length, out double tCheck);
          if(tCheck > t)
            break;
          index++;
        }
        // A pick at the very end leaves index equal to the segment count, so it is clamped to the
        // last segment.
        if (index >= segments.Length)
          index = segments.Length - 1;
        rhObj = new ObjRef(doc, rhObj.ObjectId, new ComponentIndex(ComponentIndexType.PolycurveSegment, index));
        curveOut = new LineCurve(segments[index]);
        return true;
      }
      else if(curve is PolyCurve polyCurve)
      {
        // index counts the flattened pieces before the picked segment: one for each arc, line or
        // NURBS segment, and one for each span of a polyline segment. For the segments line,
        // three-span polyline, arc, a pick on the arc gives 1 + 3 = 4.
        int index = 0;
        int segIndex = polyCurve.SegmentIndex(t);
        // tSeg is the pick parameter inside the picked segment; it locates the span within a
        // polyline segment.
        double tSeg = polyCurve.SegmentCurveParameter(t);
        for(int n = 0; n < segIndex; n++)
        {
          var segment = polyCurve.SegmentCurve(n);
          if(segment is ArcCurve || segment is LineCurve || segment is NurbsCurve)
          {
            index++;
          }
          else if(segment is PolylineCurve spanPolylineCurve)
          {
            index += spanPolylineCurve.SpanCount;
          }
        }

        var curveSeg = polyCurve.SegmentCurve(segIndex);
        if (curveSeg is ArcCurve || curveSeg is LineCurve || curveSeg is NurbsCurve)
        {
          curveOut = curveSeg;
          rhObj = new ObjRef(doc, rhObj.ObjectId, new ComponentIndex(ComponentIndexType.PolycurveSegment, index));
          return true;
        }
        else if (curveSeg is PolylineCurve segPolylineCurve && segPolylineCurve.TryGetPolyline(out Polyline segPolyline))
        {
          // Uses the same end-parameter walk as a plain polyline. i is the span inside this
          // segment and index the running piece number across the whole polycurve, and both are
          // clamped together.
          double length = 0;
          var segments = segPolyline.GetSegments();
          int i = 0;
          for (int n = 0; n < segments.Length; n++)
          {
            length += segments[n].Length;
            segPolylineCurve.LengthParameter(length, out double tCheck);
            if (tCheck > tSeg)
              break;
            index++;
            i++;
          }
          if (i >= segments.Length)
          {
            i--;
            index--;
          }
          curveOut = new LineCurve(segments[i]);
          rhObj = new ObjRef(doc, rhObj.ObjectId, new ComponentIndex(ComponentIndexType.PolycurveSegment, index));

          return true;
        }
      }
      // Any other curve type, such as a nested polycurve segment, gives false.
      return false;
    }
  }
}
