#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using RhinoWindows.Interop;
using DragDropEffects = System.Windows.Forms.DragDropEffects;
using DropKeys = System.Windows.Forms.Keys;
using Point = System.Drawing.Point;

namespace RhinoWindows.Forms
{
  /// <summary>
  /// Base for plug-in drop targets. Each instance owns one native drop target, identified by
  /// m_runtime_id. Native code reaches the instance only through the static callbacks below, which
  /// look it up by that id in g_drop_targets.
  /// </summary>
  public abstract class RhinoDropTarget : IDisposable
  {
    #region -- Dispose --

    //~ this can be derived without calling our base
    //! so Finalize() in destructor is mandatory !
    ~RhinoDropTarget()
    {
      Dispose(true);
    }

    public void Dispose()
    {
      Dispose(false);
    }

    protected virtual void Dispose(bool finalizing) // true if finalized, false is disposing
    {
      // Deletes the native drop target first, then unregisters the id. Once the id is removed, any
      // callback that still arrives for it finds no target and returns 0 or false.
      UnsafeNativeMethods.CRhCmnDropTarget_Delete(m_runtime_id);
      if (g_drop_targets.ContainsKey(m_runtime_id))
        g_drop_targets.Remove(m_runtime_id);
      // Zero is the id that is never registered, so later lookups with it find nothing.
      m_runtime_id = 0;
    }

    #endregion

    #region -- Constructor --

    protected RhinoDropTarget()
    {
      // Every construction hands the same static delegates to native code. Callbacks carry the
      // drop target id, and the static hooks use that id to route each call to the right instance.
      UnsafeNativeMethods.CRhCmnDropTarget_SetCallbacks(
        g_support_data, 
        g_on_drop_on_object, 
        g_on_drop_on_layer, 
        g_on_drop_on_view,
        g_on_drag_mode_handler,
        g_on_drag_hwnd_mode_handler,
        g_custom_geometry_filter);

      // A zero id means the native object was not created. The instance is then not registered, so
      // no callback will reach it.
      m_runtime_id = UnsafeNativeMethods.CRhCmnDropTarget_New();
      if (0 != m_runtime_id)
        g_drop_targets.Add(m_runtime_id, this);
    }

    private uint Id { get { return m_runtime_id; } }

    #endregion

    #region -- Static methods and callbacks --


    /// <summary>
    /// Maps native runtime ids to managed instances. Entries are added in the constructor and
    /// removed in Dispose.
    /// </summary>
    static private Dictionary<uint, RhinoDropTarget> g_drop_targets = new Dictionary<uint, RhinoDropTarget>();

    internal delegate int SupportDataObjectHandler(uint id, IntPtr oleDataObjectPointer);
    /// <summary>
    /// The delegates passed to native code are kept in static fields so they stay alive for the
    /// whole process. If a delegate were collected while native code still held its pointer, the
    /// next callback would land in freed memory.
    /// </summary>
    private static readonly SupportDataObjectHandler g_support_data = SupportDataHook;

    internal delegate bool CustomGeometryFilterHandler(uint id, IntPtr rhObject, IntPtr geometry, ComponentIndex componentIndex);
    static private CustomGeometryFilterHandler g_custom_geometry_filter = CustomGeometryFilterHook;

    internal delegate int OnDropOnObjectHandler(uint id, uint documentSerialNumber, Guid objectId, uint rhinoViewSerialNumber,
      IntPtr oleDataObjectPointer, int dropEffect, int x, int y);
    private static readonly OnDropOnObjectHandler g_on_drop_on_object = OnDropOnObjectHook;

    internal delegate int OnDropOnLayerHandler(uint id, IntPtr layerListControlPointer, uint docSerialNumber, int nLayerIndex,
      IntPtr oleDataObjectPointer, int dropEffect, int x, int y);
    private static readonly OnDropOnLayerHandler g_on_drop_on_layer = OnDropOnLayerHook;

    internal delegate int OnDropOnViewHandler(uint id, uint rhinoViewSerialNumber, IntPtr oleDataObjectPointer, int dropEffect, int x, int y);
    private static readonly OnDropOnViewHandler g_on_drop_on_view = OnDropOnViewHook;

    internal delegate int OnDragModeHandler(uint id, UnsafeNativeMethods.CRhCmnDropTargetOnMode mode, IntPtr cwndPointer, IntPtr windowHandle, IntPtr oleDataObjectPointer, int intValue1, int intValue2, int x, int y);
    internal delegate void OnDragHwndModeHandler(uint id, UnsafeNativeMethods.CRhCmnDropTargetHwndMode mode, IntPtr cwndPointer, IntPtr windowHandle);

    /// <summary>
    /// Set just before a callback calls a virtual handler and reset to zero just after it. The base
    /// implementations of those handlers pass these pointers back to native code, so calling a base
    /// handler outside a callback passes zero pointers.
    /// </summary>
    private static IntPtr g_ole_data_object_pointer = IntPtr.Zero; // used temporarily to hold COleDataObject
    private static IntPtr g_on_data_pointer = IntPtr.Zero; // used temporarily to hold CCmdTreeView (layer listview)
    private static readonly OnDragModeHandler g_on_drag_mode_handler = OnDragModeHook;
    private static readonly OnDragHwndModeHandler g_on_drag_hwnd_mode_handler = OnDragHwndModeHook;

    /// <summary>
    /// Wraps a raw window handle so handlers receive an IWin32Window. It does not own the handle.
    /// </summary>
    private class ProxyWindow : IWin32Window
    {
      public ProxyWindow(IntPtr handle)
      {
        Handle = handle;
      }
      public IntPtr Handle {get; private set;}
    }

    #region -- Callbacks --

    //! Returns a RhinoDropTarget for the associated id.
    //! If the id isn't already associated with a RhinoDropTarget, this function returns null
    private static RhinoDropTarget FromId(uint id)
    {
      RhinoDropTarget rc;
      g_drop_targets.TryGetValue(id, out rc);
      return rc;
    }

    //! WrapDataObject: unwrap COleDataObject to a DataObject.
    //! The IDataObject maybe from COM or managed code.
    //! A new DataObject wrapping it is returned when it's from COM.
    private static DataObject WrapDataObject(IntPtr oleDataObjectPointer)
    {
      // A zero pointer, or a COleDataObject with no IDataObject, gives null. Handlers must
      // therefore accept a null dataObject.
      if (oleDataObjectPointer == IntPtr.Zero)
        return null;

      var iDataObjectPtr = UnsafeNativeMethods.COleDataObject_GetDataObject(oleDataObjectPointer);
      if (iDataObjectPtr == IntPtr.Zero)
        return null;

      // The check for a managed DataObject comes before the COM interface check, so a managed
      // DataObject is returned as it is rather than wrapped a second time.
      var obj = Marshal.GetObjectForIUnknown(iDataObjectPtr);

      // It's manged code's IDataObject
      if (obj is DataObject)
        return (DataObject)obj;

      // It's from Unmanaged code
      if (obj is System.Runtime.InteropServices.ComTypes.IDataObject) // RhinoOnDragDropCommand.m_IDataObject
        return new DataObject(obj);

      // An object that is neither a managed DataObject nor a COM IDataObject gives null.
      return null;
    }

    /// <summary>
    /// Keeps the effect bits that the enum defines, so flag combinations from native code such as
    /// 3 (Copy|Move) and 7 (Copy|Move|Link) arrive whole. Any other bit is dropped.
    /// </summary>
    private static DragDropEffects ToDragDropEffects(int value)
    {
      // Keep only the bits of the enum definition range
      return (DragDropEffects) value & (DragDropEffects.All | DragDropEffects.Link);
    }

    // The input argument should only contains keys combinations of DROPEFFECT_NONE, DROPEFFECT_COPY, DROPEFFECT_MOVE, and DROPEFFECT_LINK.
    // C++:
    // MK_CONTROL => DROPEFFECT_COPY
    // MK_SHIFT => DROPEFFECT_MOVE
    // MK_ALT => DROPEFFECT_LINK
    private static DropKeys ToKeys(int key)
    {
      // Translates MK_* bits from native code into Keys flags. For example, 0x0009
      // (MK_LBUTTON|MK_CONTROL) becomes Control|LButton.
      DropKeys keys = 0;
      if ((MK_CONTROL & key) != 0) keys |= DropKeys.Control;
      if ((MK_SHIFT & key) != 0) keys |= DropKeys.Shift;
      if ((MK_ALT & key) != 0) keys |= DropKeys.Alt;
      if ((MK_LBUTTON & key) != 0) keys |= DropKeys.LButton;
      if ((MK_MBUTTON & key) != 0) keys |= DropKeys.MButton;
      if ((MK_RBUTTON & key) != 0) keys |= DropKeys.RButton;
      return keys;
    }

    private static int KeysToInt(DropKeys key)
    {
      // Builds the MK_* mask that the native OnDragEnter and OnDragOver expect from a Keys value.
      int rc = 0;
      if ((DropKeys.Control & key) != 0) rc |= MK_CONTROL;
      if ((DropKeys.Shift & key) != 0) rc |= MK_SHIFT;
      if ((DropKeys.Alt & key) != 0) rc |= MK_ALT;
      if ((DropKeys.LButton & key) != 0) rc |= MK_LBUTTON;
      if ((DropKeys.MButton & key) != 0) rc |= MK_MBUTTON;
      if ((DropKeys.RButton & key) != 0) rc |= MK_RBUTTON;
      return rc;
    }

    //
    // Allow the derived drop targets to inspect the drag data to see if it is appropriate for them.
    //
    // This allows the base class to manage passing filtered events to the derived classes and
    // it allows the derived classes to implement specalized behavior.
    //
    // Parameters:
    //   id - [in] the id of the drop target.
    //   oleDataObjectPointer   - [in] Points to the COleDataObject being dragged.
    private static int SupportDataHook(uint id, IntPtr oleDataObjectPointer)
    {
      // An unknown id reports the data as unsupported.
      var target = FromId(id);
      if (null == target)
        return 0;
      // The data object may be null here, so SupportDataObject overrides must handle null.
      var dataObject = WrapDataObject(oleDataObjectPointer);
      try
      {
        if (!target.SupportDataObject(dataObject))
          return 0;
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
        return 0;
      }
      return 1;
    }

    // Allow the derived drop targets to filter the Rhino geometry that is considered for their
    // tracking rectangles during drag and drop events.
    private static bool CustomGeometryFilterHook(uint id, IntPtr rhinoObjectPointer, IntPtr ptrGeometry, ComponentIndex componentIndex)
    {
      var target = FromId(id);
      if (null == target)
        return false;

      // Defaults to true, so geometry stays a candidate if the managed filter throws. The
      // exception is reported rather than passed back into native code.
      bool rc = true;

      try
      {
        // Both wrappers come from non-public RhinoCommon factories found by reflection. Either may
        // be null, and CustomGeometryFilter overrides must allow for that.
        RhinoObject rhinoObject = CreateRhinoObjectHelper(rhinoObjectPointer);
        GeometryBase geometry = CreateGeometryHelper(ptrGeometry, rhinoObject);

        // call real function
        rc = target.CustomGeometryFilter(rhinoObject, geometry, componentIndex);
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }

      return rc;
    }

    private static RhinoObject CreateRhinoObjectHelper(IntPtr rhinoObjectPointer)
    {
      // Looks up the factory by name and by its single IntPtr parameter. If no matching method is
      // found, the result is null instead of an exception.
      MethodInfo mi = typeof(RhinoObject).GetMethod(
        "CreateRhinoObjectHelper",
        BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
        null, new Type[] { typeof(IntPtr) }, null);

      if (mi == null)
        return null;

      return mi.Invoke(null, new object[] { rhinoObjectPointer }) as RhinoObject;
    }

    private static GeometryBase CreateGeometryHelper(IntPtr onGeometryPointer, object parent)
    {
      // Passes the owning RhinoObject as the parent, matching the (IntPtr, object) signature
      // looked up here. A missing method gives null.
      MethodInfo mi = typeof(GeometryBase).GetMethod(
        "CreateGeometryHelper",
        BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
        null, new Type[] { typeof(IntPtr), typeof(object) }, null);

      if (mi == null)
        return null;

      return mi.Invoke(null, new object[] { onGeometryPointer, parent }) as GeometryBase;
    }

    private static int OnDropOnObjectHook(uint id, uint documentSerialNumber, Guid objectId, uint rhinoViewSerialNumber,
      IntPtr oleDataObjectPointer, int dropEffect, int x, int y)
    {
      RhinoDropTarget target = FromId(id);
      if (null == target)
        return 0;

      var dataObject = WrapDataObject(oleDataObjectPointer);
      // The document may not resolve from its serial number. The ObjRef is built anyway, and
      // overrides must check objRef.Object() for null.
      var objRef = new ObjRef(RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber), objectId);

      // Publishes the native pointers for the base OnDropOnObject. The layer control pointer is
      // cleared because it does not apply to a drop on an object.
      g_ole_data_object_pointer = oleDataObjectPointer;
      g_on_data_pointer = IntPtr.Zero;

      var view = Rhino.Display.RhinoView.FromRuntimeSerialNumber(rhinoViewSerialNumber);

      bool result = false;
      try
      {
        result = target.OnDropOnObject(objRef, view, dataObject, ToDragDropEffects(dropEffect), new Point(x, y));
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }
      g_ole_data_object_pointer = IntPtr.Zero;
      g_on_data_pointer = IntPtr.Zero;
      return result ? 1 : 0;
    }

    private static int OnDropOnLayerHook(uint id, IntPtr layerListControlPointer, uint docSerialNumber, int nLayerIndex,
      IntPtr oleDataObjectPointer, int dropEffect, int x, int y)
    {
      // The document and the layer index are checked before indexing doc.Layers. An out-of-range
      // index reports the drop as not handled.
      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
      if (doc == null)
        return 0;
      if (nLayerIndex < 0 || nLayerIndex >= doc.Layers.Count)
        return 0;

      var layer = doc.Layers[nLayerIndex];
      var target = FromId(id);
      if (null == target)
        return 0;

      var dataObject = WrapDataObject(oleDataObjectPointer);

      g_ole_data_object_pointer = oleDataObjectPointer;
      // For drops on layers, g_on_data_pointer carries the layer list control so the base
      // OnDropOnLayer can hand it back to native code.
      g_on_data_pointer = layerListControlPointer;

      bool result = false;
      try
      {
        result = target.OnDropOnLayer(doc, layer, dataObject, ToDragDropEffects(dropEffect), new Point(x, y));
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }
      g_ole_data_object_pointer = IntPtr.Zero;
      g_on_data_pointer = IntPtr.Zero;
      return result ? 1 : 0;
    }

    // Callback routine in which the derived class handles the operation that takes place when an object
    // is dropped on a Rhino modeless view.
    private static int OnDropOnViewHook(uint id, uint rhinoViewSerialNumber, IntPtr oleDataObjectPointer, int dropEffect, int x, int y)
    {
      RhinoDropTarget target = FromId(id);
      if (null == target)
        return 0;

      var dataObject = WrapDataObject(oleDataObjectPointer);
      g_ole_data_object_pointer = oleDataObjectPointer;
      g_on_data_pointer = IntPtr.Zero;

      // The view may not resolve and can be null when passed to OnDropOnRhinoView.
      var view = Rhino.Display.RhinoView.FromRuntimeSerialNumber(rhinoViewSerialNumber);
      bool result = false;
      try
      {
        result = target.OnDropOnRhinoView(view, dataObject, ToDragDropEffects(dropEffect), new Point(x, y));
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }

      g_ole_data_object_pointer = IntPtr.Zero;
      g_on_data_pointer = IntPtr.Zero;
      return result ? 1 : 0;
    }

    private static int OnDragModeHook(uint id, UnsafeNativeMethods.CRhCmnDropTargetOnMode mode, IntPtr cwndPointer, 
      IntPtr windowHandle, IntPtr oleDataObjectPointer, int intValue1, int intValue2, int x, int y)
    {
      RhinoDropTarget target = FromId(id);
      if (null == target)
        return 0;

      g_ole_data_object_pointer = oleDataObjectPointer;
      // Here g_on_data_pointer carries the native window object that the base OnDrag* and OnDrop*
      // implementations hand back to native code.
      g_on_data_pointer = cwndPointer;
      int rc = 0;

      var proxyWindow = new ProxyWindow(windowHandle);
      var dataObject = WrapDataObject(oleDataObjectPointer);
      var point = new Point(x, y);

      // Enter and Over return the resulting effect, and Drop returns 1 or 0. DropEx receives the
      // default effect in intValue1 and the allowed effects in intValue2. Any other mode, or a
      // handler that throws, returns 0.
      try
      {
        switch (mode)
        {
          case UnsafeNativeMethods.CRhCmnDropTargetOnMode.Enter:
            rc = (int)target.OnDragEnter(proxyWindow, dataObject, ToKeys(intValue1), point);
            break;
          case UnsafeNativeMethods.CRhCmnDropTargetOnMode.Over:
            rc = (int) target.OnDragOver(proxyWindow, dataObject, ToKeys(intValue1), point);
            break;
          case UnsafeNativeMethods.CRhCmnDropTargetOnMode.Drop:
            rc = target.OnDrop(proxyWindow, dataObject, ToDragDropEffects(intValue1), point) ? 1 : 0;
            break;
          case UnsafeNativeMethods.CRhCmnDropTargetOnMode.DropEx:
            rc = (int)target.OnDropEx(proxyWindow, dataObject, ToDragDropEffects(intValue1), ToDragDropEffects(intValue2), point);
            break;
        }
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }

      g_ole_data_object_pointer = IntPtr.Zero;
      g_on_data_pointer = IntPtr.Zero;
      return rc;
    }

    private static void OnDragHwndModeHook(uint id, UnsafeNativeMethods.CRhCmnDropTargetHwndMode mode, IntPtr cwndPointer,
      IntPtr windowHandle)
    {
      var target = FromId(id);
      if (null == target)
        return;

      // This mode carries no data object, so its pointer is cleared before the handler runs.
      g_ole_data_object_pointer = IntPtr.Zero;
      g_on_data_pointer = cwndPointer;

      var proxyWindow = new ProxyWindow(windowHandle);

      try
      {
        switch (mode)
        {
          case UnsafeNativeMethods.CRhCmnDropTargetHwndMode.ResetDropFlags: target.ResetDropFlags();
            break;

          case UnsafeNativeMethods.CRhCmnDropTargetHwndMode.OnDragLeave: target.OnDragLeave(proxyWindow);
            break;
        }
      }
      catch (Exception exception)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
      }
      g_on_data_pointer = IntPtr.Zero;
    }

    /// <summary>
    /// Reads the native pointer through a non-public parameterless ConstPointer method. A null
    /// object or a type without that method gives IntPtr.Zero.
    /// </summary>
    private static IntPtr GetConstPointer(object obj)
    {
      if (obj == null)
        return IntPtr.Zero;

      MethodInfo mi = obj.GetType().GetMethod("ConstPointer", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null);
      if (mi == null)
        return IntPtr.Zero;

      return (IntPtr)mi.Invoke(obj, null);
    }
    #endregion

  #endregion

    #region -- Abstract --

    /// <summary>
    /// Called for each dragged data object to decide whether this target takes part. data may be
    /// null.
    /// </summary>
    protected abstract bool SupportDataObject(DataObject data);

    #endregion

    #region -- Virtual --

    // Handles the operation that takes place when an object is dropped on a Rhino layer.
    // dataObject
    //   [in] IData interface for the OLE data object being dragged.
    protected virtual bool OnDropOnLayer(RhinoDoc doc, Layer layer, DataObject dataObject,
      DragDropEffects dropEffect, Point point)
    {
      // A null layer is sent to native code as index -1.
      var layerIndex = (null == layer) ? -1 : layer.Index;
      return UnsafeNativeMethods.CRhCmnDropTarget_OnDropOnLayerListCtrl(Id, g_on_data_pointer, 
        layerIndex, g_ole_data_object_pointer, 
        (int)dropEffect, point.X, point.Y) > 0;
    }


    // Handles the operation that takes place when an object is dropped on a Rhino object in the model.
    protected virtual bool OnDropOnObject(ObjRef objRef, Rhino.Display.RhinoView rhinoView, DataObject dataObject,
      DragDropEffects dropEffect, Point point)
    {
      // Get ObjectRef's CRhinoObject* as CRhinoDoc*
      // Calc document runtime serial number.
      var rhObj = objRef.Object();
      // If the object or its document cannot be resolved, serial number 0 is sent. A null view is
      // also sent as 0.
      var docSerialNumber = null == rhObj || null == rhObj.Document ? 0 : rhObj.Document.RuntimeSerialNumber;
      var objId = objRef.ObjectId;
      return UnsafeNativeMethods.CRhCmnDropTarget_OnDropOnObject(Id, docSerialNumber, objId,
        rhinoView != null ? rhinoView.RuntimeSerialNumber : 0u, g_ole_data_object_pointer,
        (int)dropEffect, point.X, point.Y) > 0;
    }

    /// <summary>
    /// Handles the operation that takes place when an object is dropped on a Rhino modeless view.
    /// </summary>
    /// <param name="rhinoView"></param>
    /// <param name="dataObject">IData interface for the OLE data object being dragged.</param>
    /// <param name="dropEffect"></param>
    /// <param name="point"></param>
    protected virtual bool OnDropOnRhinoView(Rhino.Display.RhinoView rhinoView, DataObject dataObject,
      DragDropEffects dropEffect, Point point)
    {
      // A null view is sent to native code as serial number 0.
      var serialNumber = null == rhinoView ? 0u : rhinoView.RuntimeSerialNumber;
      return UnsafeNativeMethods.CRhCmnDropTarget_OnDropOnRhinoView(Id, serialNumber, g_ole_data_object_pointer, (int)dropEffect, point.X, point.Y) > 0;
    }

    protected virtual DragDropEffects OnDragOver(IWin32Window window, DataObject dataObject, DropKeys keyState, Point point)
    {
      return ToDragDropEffects(UnsafeNativeMethods.CRhCmnDropTarget_OnDragOver(Id,
        g_on_data_pointer, g_ole_data_object_pointer, KeysToInt(keyState), point.X, point.Y));
    }

    protected virtual DragDropEffects OnDragEnter(IWin32Window window, DataObject dataObject, DropKeys keyState, Point point)
    {
      return ToDragDropEffects(UnsafeNativeMethods.CRhCmnDropTarget_OnDragEnter(Id, 
        g_on_data_pointer, g_ole_data_object_pointer, KeysToInt(keyState), point.X, point.Y));
    }

    protected virtual bool OnDrop(IWin32Window window, DataObject dataObject, DragDropEffects dropEffect, Point point)
    {
      return UnsafeNativeMethods.CRhCmnDropTarget_OnDrop(Id, g_on_data_pointer,
        g_ole_data_object_pointer, (int)dropEffect, point.X, point.Y) > 0;
    }

    protected virtual DragDropEffects OnDropEx(IWin32Window window, DataObject dataObject, DragDropEffects dropDefault, DragDropEffects dropList, Point point)
    {
      return ToDragDropEffects(UnsafeNativeMethods.CRhCmnDropTarget_OnDropEx(Id, 
        g_on_data_pointer, g_ole_data_object_pointer, (int)dropDefault, (int)dropList, point.X, point.Y));
    }

    protected virtual void OnDropDone(IWin32Window window, DataObject dataObject, DragDropEffects dropEffect, Point point)
    {
      UnsafeNativeMethods.CRhCmnDropTarget_OnDropDone(Id, g_on_data_pointer,
        g_ole_data_object_pointer, (int)dropEffect, point.X, point.Y);
    }

    protected virtual void ResetDropFlags()
    {
      UnsafeNativeMethods.CRhCmnDropTarget_ResetDropFlags(Id);
    }

    protected virtual void OnDragLeave(IWin32Window pWnd)
    {
      UnsafeNativeMethods.CRhCmnDropTarget_OnDragLeave(Id, g_on_data_pointer); // hwnd is in member pShellWnd
    }

    #endregion

    #region -- Properties, many of which should only be accessed while the drop target has captured the mouse --

    ///<returns>true if the CRhCmnDragDrop object is enabled to passively receive new drag-and-drop commands; otherwise, false.</returns>
    public bool Enable
    {
      // Native code returns an int, and any positive value counts as true. Setters pass 1 for true
      // and 0 for false. The same convention applies to the boolean properties below.
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_IsRhinoDropTargetEnabled(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableRhinoDropTarget(Id, value ? 1 : 0); }
    }

    /// <returns>
    /// true the user is allowed to include the Ctrl key with dragging operations to allow
    /// OnDropEx() to be called instead of only OnDropObject() or OnDrop().
    /// </returns>
    /// <seealso cref="Enable"/>
    public bool AllowOnDropEx
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowOnDropEx(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowOnDropEx(Id, value ? 1 : 0); }
    }

    /// <returns>
    /// true if the drop target is activated while Rhino is already executing another command.<para/>
    /// when true, the drop target "waits" for the currently executing command, as opposed to
    /// terminating it as would happen with the left mouse button.
    /// </returns>
    /// <seealso cref="Enable"/>
    public bool AllowDropWhileInRhinoCommand
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowDropWhileInRhinoCommand(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowDropWhileInRhinoCommand(Id, value ? 1 : 0); }
    }

    ///<returns>true if OnDropObject will be triggered if an object is dropped on top of an object.</returns>
    ///<seealso cref="Enable"/>
    public bool AllowDropOnObject
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowDropOnObject(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowDropOnObject(Id, value ? 1 : 0); }
    }

    ///<returns>
    /// true if the drop target gives you the opportunity to specify sub-object geometry that supplements
    /// the top level geometry with the OnAddObject function.
    /// </returns>
    public bool AllowDropOnSubObject
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowDropOnSubObject(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowDropOnSubObject(Id, value ? 1 : 0); }
    }

    ///<returns>
    /// true if the drop target allows group select. The group select box begins at the point where the 
    /// left mouse button was pressed and extends to the position of the cursor.<para/>
    /// All objects that pass all filters will be analyzed by calling the AddObject() method of the
    /// drop target; if false objects are given to the drop target as they are encountered by the selection device.
    /// </returns>
    ///<seealso cref="Enable"/>
    public bool AllowGroupSelect
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_GroupSelect(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableGroupSelect(Id, value ? 1 : 0); }
    }

    ///<returns>
    /// true if the drop target wants to be notified of geometry behind the geometry being dragged.<para/>
    /// This example allows for object snaps and other typical refrerence object behavior:
    /// </returns>
    public bool AllowReferenceObjectSelect
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_ReferenceObjectSelect(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableReferenceObjectSelect(Id, value ? 1 : 0); }
    }

    ///<returns>true if the drop target wants to be triggered if a drag event is over a Rhino modeless viewport.</returns>
    public bool AllowDropOnRhinoView
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowDropOnRhinoView(Id); }
      set
      {
        UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowDropOnRhinoView(Id, value ? 1 : 0);
      }
    }

    ///<returns>true if the drop target wants to be triggered if a drag event is over a Rhino layer.</returns>
    public bool AllowDropOnLayer
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_AllowDropOnRhinoLayerListControl(Id); }
      set
      { UnsafeNativeMethods.CRhCmnDropTarget_EnableAllowDropOnRhinoLayerListControl(Id, value ? 1 : 0); }
    }

    ///<returns>
    /// true if all the currently selected objects will be deselected automatically when 
    /// a drag and drop event commences
    /// </returns>
    public bool DeselectAllOnDrag
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_DeselectAllOnDrag(Id); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_EnableDeselectAllOnDrag(Id, value ? 1 : 0); }
    }

    public bool OnDropWasCalled
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_OnDropWasCalled(Id); }
    }

    public bool OnDropExWasCalled
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_OnDropExWasCalled(Id); }
    }

    public bool IsOverObject
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_OverObject(Id); }
    }

    ///<returns>
    /// DROPEFFECT_COPY if the drop target should force the copy behavior during the drag event,
    /// or DROPEFFECT_MOVE to force a move behavior.<para/>
    /// The default value is DROPEFFECT_NONE which causes the drop target to automatically
    /// interpret the CTRL key as a request to switch between Move and Copy operations.
    /// </returns>
    public DragDropEffects DefaultEffectsValue
    {
      // Goes through ToDragDropEffects, so a combination stored natively reads back whole.
      get { return (ToDragDropEffects (UnsafeNativeMethods.CRhCmnDropTarget_DefaultOnEventReturnCode(Id))); } 
      set { UnsafeNativeMethods.CRhCmnDropTarget_SetDefaultOnEventReturnCode(Id, (int)value); }
    }

    public bool RightMouseDrag { get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_RightMouseDrag(Id); } }

    ///<returns>
    /// When the drag event started, was the CONTROL key depressed?<para/>
    /// Try g_RhinoDropTarget.CtrlKeyDownWhenDragStarted().
    ///</returns>
    public bool CtrlKeyDownWhenDragStarted
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_CtrlKeyDownWhenDragStarted(Id); }
    }

    ///<returns>
    /// When the drag event started, was the SHIFT key depressed?<para/>
    /// Try g_RhinoDropTarget.ShiftKeyDownWhenDragStarted().
    /// </returns>
    public bool ShiftKeyDownWhenDragStarted
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_ShiftKeyDownWhenDragStarted(Id); }
    }

    ///<returns>
    /// was a Rhino command already running when drag and drop event started?
    /// </returns>
    public bool DragStartedWhileInCommand
    {
      get { return 0 < UnsafeNativeMethods.CRhCmnDropTarget_DragStartedWhileInCommand(Id); }
    }

    ///<returns>
    /// If the cursor is over an object, this is the pointer to the CRhinoObject<para/>
    /// Use this to determine what the cursor is over, or nothing at all if null.<para/>
    /// Try g_RhinoDropTarget.MouseIsOverThisObject.
    /// </returns>
    public RhinoObject MouseIsOverThisObject
    {
      get
      {
        uint docSerialNumber = 0;
        Guid rhinoObjectId = Guid.Empty;
        // Native code fills in the document serial number and object id. If the document does not
        // resolve, the result is null.
        UnsafeNativeMethods.CRhCmnDropTarget_RhinoObject(Id, ref docSerialNumber, ref rhinoObjectId);
        var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
        return null == doc ? null : doc.Objects.Find(rhinoObjectId);
      }
    }

    ///<returns>gets and sets the index of the image to use for drag images.</returns>
    public int DragImageIndex
    {
      get
      {
        // The last argument selects the operation: 0 reads the index, and 1 writes value.
        return UnsafeNativeMethods.CRhCmnDropTarget_GetSetDragImageIndex(Id, 0, 0);
      }
      set
      {
        UnsafeNativeMethods.CRhCmnDropTarget_GetSetDragImageIndex(Id, value, 1);
      }
    }

    ///<returns>
    /// Affects where on the screen the drag image will follow with what part of the drag image.
    /// The hotspot is the part of the drag image that will be "sticking" to the cursor.
    /// If either X or Y are negative the dragimage will not be centered on the hotspot.
    /// This method can only be called when D&D is operational. (At the first call to the OnDragEnter).
    ///</returns>
    public Point DragImageHotSpot
    {
      get
      {
        // Starts from (0,0). The last argument, 0, reads the hotspot into these variables, and 1
        // writes it.
        int nX, nY;
        nX = Point.Empty.X;
        nY = Point.Empty.Y;
        UnsafeNativeMethods.CRhCmnDropTarget_GetSetDragImageHotSpot(Id, ref nX, ref nY, 0);
        return new Point(nX, nY);
      }
      set
      {
        int nX = value.X;
        int nY = value.Y;
        UnsafeNativeMethods.CRhCmnDropTarget_GetSetDragImageHotSpot(Id, ref nX, ref nY, 1);
      }
    }

    ///<returns>A combination of bit flags that determine the types of geometry that are acceptable to the drop target.</returns>
    public ObjectType GeometryFilter
    {
      // The bool argument selects write (true) or read (false). The value is ignored when reading.
      get { return (ObjectType)UnsafeNativeMethods.CRhCmnDropTarget_GetSetGeometryFilter(Id, false, 0); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_GetSetGeometryFilter(Id, true, (uint)value); }
    }

    ///<returns>filter used to determine if geometry is relevant to the drop target.</returns>
    public GeometryAttributeFilter GeometryAttributeFilter
    {
      get { return (GeometryAttributeFilter)UnsafeNativeMethods.CRhCmnDropTarget_GetSetGeometryAttrFilter(Id, false, 0); }
      set { UnsafeNativeMethods.CRhCmnDropTarget_GetSetGeometryAttrFilter(Id, true, (uint)value); }
    }

    /// <returns>the view that this drop target is currently tracking objects in</returns>
    protected Rhino.Display.RhinoView TrackingInView
    {
      get
      {
        var view = UnsafeNativeMethods.CRhCmnDropTarget_RhinoView(Id);
        return Rhino.Display.RhinoView.FromRuntimeSerialNumber(view);
      }
    }

    /// <returns>the layer this drop target is currently tracking objects in</returns>
    protected Layer TrackingLayer
    {
      get
      {
        uint documentSerialNumber = 0;
        int nLayerIndex = 0;
        // The layer is looked up only when native code reports that a layer is being tracked.
        // Otherwise the result is null.
        if (UnsafeNativeMethods.CRhCmnDropTarget_RhinoLayer(Id, ref documentSerialNumber, ref nLayerIndex))
        {
          var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
          return null == doc ? null : doc.Layers[nLayerIndex];
        }
        return null;
      }
    }

    /// <returns>the layer list control this drop target is currently tracking objects in.</returns>
    protected IWin32Window TrackingLayerControl
    {
      get
      {
        var windowHandle = UnsafeNativeMethods.CRhCmnDropTarget_RhinoLayerListCtrl(Id);
        // A zero handle means no layer list control is tracked, and the result is null.
        return (windowHandle == IntPtr.Zero) ? null : new RhinoDropTarget.ProxyWindow(windowHandle);
      }
    }

    #endregion

    #region -- Methods --

    // This should be called at any time selected state needs to be changed (including from
    // within the overrideable methods like OnDragEnter(), OnDragOver(), etc.
    public void DeselectAllObjects()
    {
      UnsafeNativeMethods.CRhCmnDropTarget_DeselectAllObjects(Id);
    }

    public void SetDargImageList(ImageList imageList)
    {
      if (imageList == null)
      {
        // A null image list clears the native image list.
        UnsafeNativeMethods.CRhCmnDropTarget_SetImageList(Id, IntPtr.Zero);
      }
      else
      {
        // Passes the image list's native handle. The ImageList stays owned by the caller.
        UnsafeNativeMethods.CRhCmnDropTarget_SetImageList(Id, imageList.Handle);
      }
    }

    /// <summary>
    /// This method can be used any time you need to check whether a Rhino object should be selected.
    /// If it fails the filter values currently loaded in the drop target, then OnAddObject will not
    /// be called with the associated rhObj pointer.
    /// </summary>
    /// <param name="rhObject"></param>
    /// <param name="geometry"></param>
    /// <param name="componentIndex"></param>
    /// <returns><b>true</b> if the object passes the current attribute based filter; <b>false</b> otherwise.</returns>
    public bool PassesGeometryAttributeFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      var rhObjectPtr = GetConstPointer(rhObject);
      var geometryPtr = GetConstPointer(geometry);
      return UnsafeNativeMethods.CRhCmnDropTarget_PassesGeometryAttributeFilter(Id, rhObjectPtr, geometryPtr, componentIndex);
    }

    public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      // With no filter set, every geometry passes.
      return (m_filter == null) || m_filter(rhObject, geometry, componentIndex);
    }

    public void SetCustomGeometryFilter(GetObjectGeometryFilter filter)
    {
      // Passing null removes the filter, after which CustomGeometryFilter accepts everything.
      m_filter = filter;
    }

    public Rhino.Display.RhinoView RhinoViewFromDragPoint(IWin32Window window, Point point, out Point viewPoint)
    {
      // A null window is sent as a zero handle. viewPoint is Point.Empty whenever no view is
      // found.
      IntPtr hwndHandle = (window != null) ? window.Handle : IntPtr.Zero;
      int viewX = 0;
      int viewY = 0;
      var viewId = UnsafeNativeMethods.CRhCmnDropTarget_RhinoViewFromDragPoint(Id, hwndHandle, point.X, point.Y, ref viewX, ref viewY);

      var view = Rhino.Display.RhinoView.FromRuntimeSerialNumber(viewId);
      viewPoint = (null == view) ? Point.Empty : new Point(viewX, viewY);

      return view;
    }

    public IWin32Window RhinoLayerListCtrlFromDragPoint(IWin32Window window, Point point, out Point viewPoint)
    {
      IntPtr hwndHandle = (window != null) ? window.Handle : IntPtr.Zero;
      int viewX = 0;
      int viewY = 0;
      var layerListHandle = UnsafeNativeMethods.CRhCmnDropTarget_RhinoLayerListCtrlFromDragPoint(Id, hwndHandle, point.X, point.Y, ref viewX, ref viewY);

      // A zero handle means no layer list control is under the point. viewPoint is then
      // Point.Empty and the result is null.
      viewPoint = (IntPtr.Zero == layerListHandle) ? Point.Empty : new Point(viewX, viewY);
      return (layerListHandle == IntPtr.Zero) ? null : new RhinoDropTarget.ProxyWindow(layerListHandle);
    }

    #endregion

    #region -- Variables --

    //! Points to an underlying C++ CRhCmnDropTarget instance.
    //! This can be used to differentiate drop targets
    //! and can be passed back in to the UnsafeNativeMethods.CRhCmnDropTarget_M APIs.
    private GetObjectGeometryFilter m_filter;
    /// <summary>
    /// Zero means no native drop target. This is the key into g_drop_targets.
    /// </summary>
    private uint m_runtime_id;

    /// <summary>
    /// Windows MK_* key-state bits as passed in native drag messages. ToKeys and KeysToInt convert
    /// between these and Keys.
    /// </summary>
    private const int MK_SHIFT = 0x0004;
    private const int MK_CONTROL = 0x0008;
    private const int MK_ALT = 0x0020;
    private const int MK_LBUTTON = 0x0001;
    private const int MK_RBUTTON = 0x0002;
    private const int MK_MBUTTON = 0x0010;

    #endregion
  }
}
