/*
 * Declares the host's native entry points that this layer calls through P/Invoke, all with the
 * Cdecl convention. Drop targets are addressed by a uint id that CRhCmnDropTarget_New returns, the
 * render sub-node control by the IntPtr that CRhRdkSubNodeCtrl_Create returns, and section hooks
 * take delegates that native code calls back later. Bools cross as one byte through the U1
 * marshaling, and strings cross as UTF-16 where CharSet.Unicode is set. Delegates handed to a
 * SetHooks or SetCallbacks function must stay reachable while native code may call them;
 * HostedEtoCollapsibleSection keeps its delegates in static readonly fields for this.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using RhinoWindows.Forms;

namespace RhinoWindows.Interop
{
  /// <summary>
  /// Advanced settings that the host keeps natively and RhinoWindows reads by id.
  /// </summary>
  internal enum AdvancedSetting : int
  {
    /// <summary>
    /// This member has the value 0 and is passed to CRhAdvancedSettings_GetBool as that int, so
    /// inserting or reordering members changes the id native code receives.
    /// </summary>
    TextPercentAsLower,
  }

  /// <summary>
  /// The host's native functions that this layer calls: the drop targets, the render sub-node
  /// control, the hosted sections, the advanced settings and a few application helpers.
  /// </summary>
  internal static class UnsafeNativeMethods
  {
    /// <summary>
    /// The host's native library.
    /// </summary>
    private const string Lib = "rhino_native";

    /// <summary>
    /// Values run from 0 for Enter to 3 for DropEx in declaration order; being int-backed, their
    /// numbers change if members are inserted or reordered.
    /// </summary>
    internal enum CRhCmnDropTargetOnMode : int
    {
      Enter,
      Over,
      Drop,
      DropEx,
    }

    /// <summary>
    /// ResetDropFlags is 0 and OnDragLeave is 1, named like the two CRhCmnDropTarget_ functions
    /// that take a window handle or reset flags.
    /// </summary>
    internal enum CRhCmnDropTargetHwndMode : int
    {
      ResetDropFlags,
      OnDragLeave,
    }

    /// <summary>
    /// Native code keeps the seven delegates it is given, so the caller has to hold a reference to
    /// each; a delegate the garbage collector has freed would leave native code calling a dangling
    /// function pointer.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_SetCallbacks(
      RhinoDropTarget.SupportDataObjectHandler supportData,
      RhinoDropTarget.OnDropOnObjectHandler onDropOnObject,
      RhinoDropTarget.OnDropOnLayerHandler onDropOnLayer,
      RhinoDropTarget.OnDropOnViewHandler onDropOnView,
      RhinoDropTarget.OnDragModeHandler onDragMode,
      RhinoDropTarget.OnDragHwndModeHandler onDragHwndMode,
      RhinoDropTarget.CustomGeometryFilterHandler customGeometryFilter);

    /// <summary>
    /// The uint returned is the id that every other CRhCmnDropTarget_ function takes as its first
    /// argument, and the id CRhCmnDropTarget_Delete takes.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint CRhCmnDropTarget_New();
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_Delete(uint id);
    /// <summary>
    /// Pointer in, pointer out: no marshaling happens, and the caller interprets the returned
    /// address.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr COleDataObject_GetDataObject(IntPtr oleDataObject);

    /// <summary>
    /// A drop on the layer list names the control by pointer and the target layer by index; the OLE
    /// data object crosses as a raw pointer and the drop effect and point as ints.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropOnLayerListCtrl(uint id, IntPtr layerListControl, int layerIndex, IntPtr oleDataObject, int dropEffect, int x, int y);
    /// <summary>
    /// The object is named by its document's serial number together with its Guid, and the view by
    /// its serial number.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropOnObject(uint id, uint docSerialNumber, Guid objectId, uint viewSerialNumber, IntPtr oleDataObject, int dropEffect, int x, int y);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropOnRhinoView(uint id, uint viewSerialNumber, IntPtr oleDataObject, int dropEffect, int x, int y);
    /// <summary>
    /// OnDragEnter, OnDragOver, OnDrop and OnDropEx share their names with the members of
    /// CRhCmnDropTargetOnMode.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDragOver(uint id, IntPtr window, IntPtr oleDataObject, int keyState, int x, int y);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDragEnter(uint id, IntPtr window, IntPtr oleDataObject, int keyState, int x, int y);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDrop(uint id, IntPtr window, IntPtr oleDataObject, int dropEffect, int x, int y);
    /// <summary>
    /// Unlike OnDrop, this passes a default effect and a list of allowed effects as two ints.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropEx(uint id, IntPtr window, IntPtr oleDataObject, int dropDefault, int dropList, int x, int y);
    /// <summary>
    /// Only this drop call returns nothing.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_OnDropDone(uint id, IntPtr window, IntPtr oleDataObject, int dropEffect, int x, int y);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_ResetDropFlags(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_OnDragLeave(uint id, IntPtr window);

    // Flags: each getter returns an int that is positive when the flag is set; each setter takes
    // 1 or 0.
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_IsRhinoDropTargetEnabled(uint id);
    /// <summary>
    /// The enable argument is an int, not a marshaled bool, so the caller passes 1 or 0 itself.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableRhinoDropTarget(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowOnDropEx(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowOnDropEx(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowDropWhileInRhinoCommand(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowDropWhileInRhinoCommand(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowDropOnObject(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowDropOnObject(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowDropOnSubObject(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowDropOnSubObject(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_GroupSelect(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableGroupSelect(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_ReferenceObjectSelect(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableReferenceObjectSelect(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowDropOnRhinoView(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowDropOnRhinoView(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_AllowDropOnRhinoLayerListControl(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableAllowDropOnRhinoLayerListControl(uint id, int enable);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_DeselectAllOnDrag(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_EnableDeselectAllOnDrag(uint id, int enable);
    /// <summary>
    /// These queries about the current drag have no matching setter.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropWasCalled(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OnDropExWasCalled(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_OverObject(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_RightMouseDrag(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_CtrlKeyDownWhenDragStarted(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_ShiftKeyDownWhenDragStarted(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_DragStartedWhileInCommand(uint id);

    /// <summary>
    /// The default return code is read and written as an int drop effect through this pair.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_DefaultOnEventReturnCode(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_SetDefaultOnEventReturnCode(uint id, int dropEffect);
    /// <summary>
    /// Both values are passed by reference, so native code writes the document serial number and
    /// object id into the caller's variables.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_RhinoObject(uint id, ref uint docSerialNumber, ref Guid objectId);
    /// <summary>
    /// One function both reads and writes, chosen by the set argument; the index goes in and the
    /// int result comes back.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhCmnDropTarget_GetSetDragImageIndex(uint id, int index, int set);
    /// <summary>
    /// The hot spot goes in and comes back through x and y by reference, with set choosing whether
    /// it is written.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_GetSetDragImageHotSpot(uint id, ref int x, ref int y, int set);
    /// <summary>
    /// set crosses as a one-byte bool; the filter travels as a uint both ways, and the attribute
    /// filter below works the same.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint CRhCmnDropTarget_GetSetGeometryFilter(uint id, [MarshalAs(UnmanagedType.U1)] bool set, uint filter);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint CRhCmnDropTarget_GetSetGeometryAttrFilter(uint id, [MarshalAs(UnmanagedType.U1)] bool set, uint filter);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint CRhCmnDropTarget_RhinoView(uint id);
    /// <summary>
    /// The one-byte bool result comes with the document serial number and layer index written into
    /// the ref arguments.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhCmnDropTarget_RhinoLayer(uint id, ref uint docSerialNumber, ref int layerIndex);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhCmnDropTarget_RhinoLayerListCtrl(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_DeselectAllObjects(uint id);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnDropTarget_SetImageList(uint id, IntPtr imageList);
    /// <summary>
    /// ComponentIndex crosses by value as a struct after two raw pointers.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhCmnDropTarget_PassesGeometryAttributeFilter(uint id, IntPtr rhinoObject, IntPtr geometry, ComponentIndex componentIndex);
    /// <summary>
    /// The window point x, y goes in; the point in view terms comes back through viewX and viewY,
    /// beside the uint result.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint CRhCmnDropTarget_RhinoViewFromDragPoint(uint id, IntPtr window, int x, int y, ref int viewX, ref int viewY);
    /// <summary>
    /// Same point mapping as above, returning a control pointer rather than a uint.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhCmnDropTarget_RhinoLayerListCtrlFromDragPoint(uint id, IntPtr window, int x, int y, ref int viewX, ref int viewY);

    /// <summary>
    /// The IntPtr returned is the handle that every other CRhRdkSubNodeCtrl_ function takes,
    /// CRhRdkSubNodeCtrl_Delete included.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhRdkSubNodeCtrl_Create(IntPtr parentWindow);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_Delete(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhRdkSubNodeCtrl_GetWindowHandle(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_Redraw(IntPtr control);
    /// <summary>
    /// CharSet.Unicode sends the name as a UTF-16 string.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    internal static extern void CRhRdkSubNodeCtrl_SetChildSlotName(IntPtr control, string name);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetParentInstanceId(IntPtr control, Guid id);
    /// <summary>
    /// The array crosses as a pointer to its first Guid, so count is the only length native code
    /// has and has to equal ids.Length.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetParentInstanceIdList(IntPtr control, int count, Guid[] ids);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhRdkSubNodeCtrl_Varies(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetCheckEnabled(IntPtr control, [MarshalAs(UnmanagedType.U1)] bool enabled);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhRdkSubNodeCtrl_CheckEnabled(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_ShowCheck(IntPtr control, [MarshalAs(UnmanagedType.U1)] bool show);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetCheck(IntPtr control, int check);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhRdkSubNodeCtrl_GetCheck(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_ShowAmount(IntPtr control, [MarshalAs(UnmanagedType.U1)] bool show);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetAmount(IntPtr control, double amount);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern double CRhRdkSubNodeCtrl_GetAmount(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetAmountVaries(IntPtr control, [MarshalAs(UnmanagedType.U1)] bool varies);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhRdkSubNodeCtrl_AmountVaries(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetAmountEnabled(IntPtr control, [MarshalAs(UnmanagedType.U1)] bool enabled);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhRdkSubNodeCtrl_AmountEnabled(IntPtr control);
    /// <summary>
    /// A read-or-write call with both arguments as ints; set picks the direction and the int result
    /// carries the value.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhRdkSubNodeCtrl_SetGetReadOnly(IntPtr control, int set, int readOnly);
    /// <summary>
    /// The colour is a packed ARGB int, the form System.Drawing.Color.ToArgb gives.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetBackgroundColor(IntPtr control, int argb);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhRdkSubNodeCtrl_GetBackgroundBrush(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhRdkSubNodeCtrl_GetParentControlColor(IntPtr control);
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetControlFont(IntPtr control, IntPtr font);
    /// <summary>
    /// Takes a controller shared pointer of the kind IRhinoUiSection_ControllerSharedPtr returns.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhRdkSubNodeCtrl_SetController(IntPtr control, IntPtr controllerSharedPointer);

    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr IRhinoUiSection_ControllerSharedPtr(IntPtr section);
    /// <summary>
    /// Takes the pointer IRhinoUiSection_ControllerSharedPtr returns.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void IRhinoUiController_DeleteControllerSharedPtr(IntPtr controllerSharedPointer);

    /// <summary>
    /// Native code calls back with the host window of a section when it has created the section's
    /// native object, and when the section's data has changed.
    /// </summary>
    internal delegate void SectionPointerCreatedCallback(IntPtr hostWindow, IntPtr section);
    /// <summary>
    /// Unlike the pointer-created hook, this one passes only the host window.
    /// </summary>
    internal delegate void SectionDataChangedCallback(IntPtr hostWindow);
    /// <summary>
    /// HostedEtoCollapsibleSection registers its two static delegates here, which look up the
    /// section host from the window handle.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void IRhinoUiSection_SetHooks(SectionPointerCreatedCallback pointerCreated, SectionDataChangedCallback dataChanged);

    /// <summary>
    /// Native code calls back with a page's host window and the ARGB colour of the section holder
    /// that shows it.
    /// </summary>
    internal delegate void HolderBackgroundColorCallback(IntPtr hostWindow, int argb);
    /// <summary>
    /// HostedEtoCollapsibleSectionHolder registers its static delegate here and turns the argb int
    /// into a colour with Color.FromArgb.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void IRhinoUiSectionHolder_SetHooks(HolderBackgroundColorCallback backgroundColor);

    /// <summary>
    /// The setting crosses as its int value, and the answer as a one-byte bool.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CRhAdvancedSettings_GetBool(AdvancedSetting setting);

    /// <summary>
    /// The script crosses as UTF-16 and the result as a one-byte bool.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool RHC_RhRunRhinoScript(string script);
    /// <summary>
    /// The path comes back through the result pointer the caller supplies, not as a return value;
    /// fullPath crosses as a one-byte bool.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhinoApp_GetRhinoPlugInsRegistryPath([MarshalAs(UnmanagedType.U1)] bool fullPath, IntPtr result);
    /// <summary>
    /// As above, the folder comes back through the caller's result pointer.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhinoFileUtilities_GetRhinoRoamingProfileCurrentLanguageFolder(IntPtr result);
  }
}
