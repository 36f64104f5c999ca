/*
 * Shared helpers for the constraints UI. Object names and icons are looked up from a document
 * runtime serial number and an object id, and both lookups return an empty or null result when
 * either is missing. Curves are passed through native methods to pull single segments out of
 * polycurves and to get particle points. Other helpers clean option names, XOR a Guid and provide
 * named world planes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConstraintsUI.ConstraintsSDK;
using Eto.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;

namespace ConstraintsUI;

static class Utils
{
  public static string GetObjectName(Guid objectId, uint docSerial)
  {
    var doc = RhinoDoc.FromRuntimeSerialNumber(docSerial);
    var obj = doc?.Objects.FindId(objectId);
    return obj ==null ? "" :obj.Name;
  }

  public static ConstraintObjectIdentifier ConstraintIdentifierFromObjRef(this ObjRef objRef)
  {
    return new ConstraintObjectIdentifier { ObjectId = objRef.ObjectId, ComponentIndex = objRef.GeometryComponentIndex };
  }

  public static Curve CurveFromPolyCurveComponentIndex(PolyCurve polyCurve, ComponentIndex componentIndex)
  {
    // A zero pointer means there is no curve. A non-curve result becomes null through the `as`
    // cast.
    var native = ConstraintsNativeMethods.UnsafeNativeMethods.CurveFromPolyCurveComponentIndex(Rhino.Runtime.Interop.NativeGeometryNonConstPointer(polyCurve), ref componentIndex);
    if (native == IntPtr.Zero)
      return null;
    var geo = Rhino.Runtime.Interop.CreateFromNativePointer(native);
    return geo as Curve;
  }

  public static Image SvgImageFromResource(string resource, int size)
  {
    return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resource, new Size(size, size));
  }
  
  /// <summary>
  /// Names are cleaned one by one. Names left empty get defaultName plus a counter that only counts
  /// replaced entries, so ["a b","!!","?"] with "Item" gives ["ab","Item0","Item1"].
  /// </summary>
  public static string[] SanitizeNamesForOptionsList(string[] names, string defaultName)
  {
    var result = new List<string>(names);

    int defaultIndex = 0;
    for (int i=0; i<result.Count; i++)
    {
      result[i] = SanitizeName(result[i]);
      if (string.IsNullOrEmpty(result[i]))
      {
        string insert = defaultName + defaultIndex;
        defaultIndex++;
        result[i] = insert;
      }
    }
    return result.ToArray();
  }

  public static string SanitizeName(string name)
  {
    for (int i=0; i < name.Length; i++)
    {
      if (!char.IsLetterOrDigit(name[i]))
      {
        // Stepping i back checks the character that moved into slot i, so "a--b" becomes "ab" and
        // not "a-b".
        name = name.Remove(i, 1);
        i--;
      }
    }
    return name;
  }

  /// <summary>
  /// Every byte is XORed with the same value, so applying this twice with the same hash gives back
  /// the original id.
  /// </summary>
  public static Guid GuidXor(this Guid id, byte hash)
  {
    byte[] bytes = id.ToByteArray();
    for (int i = 0; i < bytes.Length; i++)
    {
      bytes[i] = (byte)(bytes[i]^hash);
    }
    return new Guid(bytes);
  }

  public static Eto.Drawing.Image GetObjectIcon(Guid objectId, uint docSerial, int size)
  {
    var doc = RhinoDoc.FromRuntimeSerialNumber(docSerial);
    return doc == null ? null : GetObjectIcon(doc.Objects.Find(objectId), size);
  }

  public static Image GetObjectIcon(this RhinoObject rhinoObject, int size)
  {
    if (rhinoObject == null)
      return null;

    if (rhinoObject.Geometry is Rhino.Geometry.Point)
      return SvgImageFromResource(Rhino.Resources.ResourceIds.PointSvg, size);

    var curve = rhinoObject.Geometry as Curve;
    if (curve != null)
    {
      // Checks run in order, so a straight polyline gets the lines icon, not the polyline icon.
      if (curve.IsLinear())
        return SvgImageFromResource(Rhino.Resources.ResourceIds.LinesSvg, size);
      if (curve.IsArc())
        return SvgImageFromResource(Rhino.Resources.ResourceIds.ArcSvg, size);
      if (curve.IsPolyline())
        return SvgImageFromResource(Rhino.Resources.ResourceIds.LinesMainCurveDrawingPolylineSvg, size);
      return SvgImageFromResource(Rhino.Resources.ResourceIds.CurveSvg, size);
    }

    return null;
  }

  public static Point3d[] GetParticlePoints(this Curve curve, double tolerance)
  {
    // The native call fills the array, and it is read into a managed array before `using` disposes
    // it.
    using var points = new SimpleArrayPoint3d();
    ConstraintsNativeMethods.UnsafeNativeMethods.TryGetCurveParticlePoints(curve.ConstPointer(), points.NonConstPointer(), tolerance);
    return points.ToArray();
  }

  /// <summary>
  /// Front uses X and Z, so its normal is -Y. Right uses Y and Z, so its normal is +X.
  /// </summary>
  public static readonly Dictionary<string, Plane> DefaultPlanes = new Dictionary<string, Plane>
  {
    { "*World Top*", Plane.WorldXY },
    { "*World Front*", new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis) },
    { "*World Right*", new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis) }
  };
}
