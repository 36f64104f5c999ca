using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rhino.Runtime;
using RhinoWindows.Interop;

namespace RhinoWindows.Controls.Render
{
  /// <summary>
  /// Contains an Rdk subnode control. 
  /// </summary>
  public partial class SubNodeControl
  {
    /// <summary>
    /// Win32 message ids handled in WndProc. WM_CTLCOLORSTATIC asks the parent for a static-control
    /// background brush, and WM_SIZE follows a resize.
    /// </summary>
    private const int WM_SIZE = 0x0005;
    private const int WM_CTLCOLORSTATIC = 0x0138;
    private const int WM_GETFONT = 0x0031;

    public SubNodeControl()
    {
      InitializeComponent();
    }

    private bool InDesignMode => DesignerProperties.GetIsInDesignMode(this);

    /// <summary>
    /// This holds the native sub-node control. It stays zero until BuildWindowCore has pushed every
    /// initial setting, goes back to zero in DestroyWindowCore, and always stays zero in design
    /// mode, so every native call in this class is guarded by PointerInitialized.
    /// </summary>
    private nint m_pointer = IntPtr.Zero;
    private bool PointerInitialized => IntPtr.Zero != m_pointer;

    public Rhino.UI.Controls.ICollapsibleSection Section { get; private set; }

    /// <summary>
    /// Creates the native control under the WPF host window and seeds it from the current
    /// dependency property values. Any value set before this point exists only in WPF and reaches
    /// the native side here.
    /// </summary>
    protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
    {
      // The designer has no native library to call, so return a null handle. The pointer then
      // stays zero and every property change only stores its value.
      if (InDesignMode)
      {
        return new System.Runtime.InteropServices.HandleRef(this, IntPtr.Zero);
      }

      var pointer = UnsafeNativeMethods.CRhRdkSubNodeCtrl_Create(hwndParent.Handle);

      var hwnd = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetWindowHandle(pointer);

      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceId(pointer, ParentInstanceId);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceIdList(pointer, ParentInstanceIdList == null ? 0 : ParentInstanceIdList.Length, ParentInstanceIdList ?? new Guid[0]);

      // A null slot name is sent as an empty string, so the native side always receives a string
      // here.
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetChildSlotName(pointer, ChildSlotName ?? String.Empty);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheckEnabled(pointer, CheckBoxEnabled);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowCheck(pointer, ShowCheckBox);
      // The tri-state check is encoded as an int: true becomes 1, null (indeterminate) becomes -1
      // and false becomes 0. The IsChecked getter and OnIsCheckedChanged use the same mapping.
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheck(pointer,
        IsChecked != null && (bool) IsChecked ? 1 : (IsChecked == null ? -1 : 0));
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowAmount(pointer, ShowAmountEditControl);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmount(pointer, AmountValue);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountVaries(pointer, AmountValueVaries);
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountEnabled(pointer, AmountValueEnabled);
      // SetGetReadOnly is both setter and getter. A first argument of 1 writes the second
      // argument, and 0 only reads the current state.
      UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetGetReadOnly(pointer, 1, IsReadOnly ? 1 : 0);

      // The pointer is stored only after all the initial setters have run. While they run,
      // PointerInitialized is false, so the getters above return the stored WPF values instead of
      // reading back the native ones. SyncFont must come after this line because it returns early
      // while the pointer is zero.
      m_pointer = pointer;

      SyncFont();

      SetSection();

      // return the window handle
      return new System.Runtime.InteropServices.HandleRef(this, hwnd);
    }

    /// <summary>
    /// Walks up the logical parents until one is a WpfHost whose ElementHost is a collapsible
    /// section. The search ends at the first match, or leaves Section null at the top of the tree.
    /// </summary>
    void SetSection()
    {
      var currentParent = Parent;
      while (Section == null && currentParent != null)
      {
        Section = (currentParent as WpfElementHostBase.WpfHost)?.ElementHost as Rhino.UI.Controls.ICollapsibleSection;

        // move up 1 if we can't
        currentParent = (currentParent as FrameworkElement)?.Parent;
      }

      if (Section == null)
        return;

      // The DataChanged handler is attached only once the section's unmanaged pointer exists.
      // HostSectionDataChanged reads CppPointer, which needs the native section to have been
      // created.
      if (Section is WpfCollapsibleSectionHost host)
      {
        // delay to allow the section to be created first.
        host.UnmangedPointerCreated += (sender, args) =>
        {
          host.DataChanged += HostSectionDataChanged;
        };
      }

    }

    /// <summary>
    /// Pushes the section's background colour and controller into the native control. The handler
    /// removes itself only after a controller has been handed over. When ViewModel is still null,
    /// the native control is not there, or a call throws, it stays subscribed and tries again on
    /// the next DataChanged.
    /// </summary>
    private void HostSectionDataChanged(object sender, Rhino.UI.Controls.DataSource.EventArgs e)
    {
      WpfCollapsibleSectionHost host = Section as WpfCollapsibleSectionHost;
      if (host != null && PointerInitialized)
      {
        try
        {
          UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, Section.BackgroundColor.ToArgb());
          if (Section.ViewModel == null)
            return;
          // ControllerSharedPtr returns a separately allocated shared pointer. The native control
          // receives it through SetController, and this wrapper is deleted straight afterwards, so
          // nothing here keeps it.
          var sharedPointer = UnsafeNativeMethods.IRhinoUiSection_ControllerSharedPtr(((Rhino.UI.Controls.IHasCppImplementation)Section).CppPointer);
          UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetController(m_pointer, sharedPointer);
          UnsafeNativeMethods.IRhinoUiController_DeleteControllerSharedPtr(sharedPointer);
          host.DataChanged -= HostSectionDataChanged;
        }
        catch (Exception e2)
        {
          // Exceptions are reported rather than rethrown, so a failure does not propagate out of
          // the section's DataChanged event.
          HostUtils.ExceptionReport(e2);
        }
      }
    }

    /// <summary>
    /// Gives the native control the same typeface and size as the nearest WPF Control above this
    /// host. Only the family and size are copied, and the style is always Regular.
    /// </summary>
    void SyncFont()
    {
      if (!PointerInitialized)
        return;

      // If no Control ancestor exists yet, the native control keeps its own font.
      Control root = FindRootControl(Parent);
      if (root == null)
        return;

      System.Drawing.FontFamily drawingFamily = new System.Drawing.FontFamily(root.FontFamily.Source);

      // WPF FontSize is in device-independent pixels at 96 per inch, and System.Drawing wants
      // points at 72 per inch, so 72/96 = 0.75. For example, 12 px becomes 9 pt.
      float fontSizePoints = (float)root.FontSize * 0.75f;// Fonts are measured in points not pixels and WPF fonts are always 96dpi
      using (var font = new System.Drawing.Font(drawingFamily, fontSizePoints, System.Drawing.FontStyle.Regular))
      {
        // ToHfont creates a GDI font handle that lives apart from the managed Font. Disposing the
        // Font at the end of the using block does not delete this handle.
        IntPtr hFont = font.ToHfont();
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetControlFont(m_pointer, hFont);
      }
    }

    /// <summary>
    /// Gives the native child a background that matches the WPF panel, and refreshes layout when
    /// the window is resized. Both are done only once the native control exists.
    /// </summary>
    protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (PointerInitialized)
      {
        if (WM_CTLCOLORSTATIC == msg)
        {
          // The nearest Control ancestor's SolidColorBrush is preferred. Gradient or other brush
          // types fall through to the parent-colour path below.
          Control root = FindRootControl(Parent);
          if (root != null)
          {
            if (root.Background is SolidColorBrush b)
            {
              System.Windows.Media.Color c = b.Color;
              // The WPF colour is copied channel by channel, alpha included, into a System.Drawing
              // colour. ToArgb then packs it as 0xAARRGGBB.
              System.Drawing.Color color = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
              int color_value = color.ToArgb();
              UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, color_value);

              IntPtr rc = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetBackgroundBrush(m_pointer);
              // Marking the message handled and returning the native brush skips base.WndProc, so
              // the brush returned here is the one the static control paints with.
              handled = true;
              return rc;
            }
          }
          // A result of 0 is taken to mean there is no parent colour. In that case the message
          // goes on to base.WndProc unhandled.
          int parent_color = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetParentControlColor(m_pointer);
          if (parent_color != 0)
          {
            UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, parent_color);

            IntPtr rc = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetBackgroundBrush(m_pointer);
            handled = true;
            return rc;
          }
        }

        // WM_SIZE is not marked handled. After WPF layout is refreshed and the native control
        // redrawn, the message still reaches base.WndProc.
        if (WM_SIZE == msg)
        {
          this.UpdateLayout();
          this.InvalidateVisual();
          UnsafeNativeMethods.CRhRdkSubNodeCtrl_Redraw(m_pointer);
        }
      }

      return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
    }

    /// <summary>
    /// Returns the nearest Control at or above initial, or null. Visual parents are followed where
    /// they exist, and logical parents are used for non-visual nodes such as content elements.
    /// </summary>
    Control FindRootControl(DependencyObject initial)
    {
      DependencyObject depObj = initial;
      while (depObj != null)
      {
        if (depObj is Control)
          return depObj as Control;
        // MS recommends using Visual or VisualTreeHelper.GetParent whenever possible
        if (depObj is Visual)
          depObj = VisualTreeHelper.GetParent(depObj);
        else
          depObj = LogicalTreeHelper.GetParent(depObj);
      }
      return null;
    }

    /// <summary>
    /// The native control is deleted only when a real window was built. In design mode the handle
    /// is zero and no native object was ever created. The pointer goes back to zero, so later
    /// property changes only store their values and messages and section events skip the native
    /// calls.
    /// </summary>
    protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd)
    {
      if (hwnd.Handle != IntPtr.Zero)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_Delete(m_pointer);
      m_pointer = IntPtr.Zero;
    }


    /// <summary>
    /// Identifies the ParentInstanceId dependency property.
    /// </summary>
    public static DependencyProperty ParentInstanceIdProperty = DependencyProperty.Register("ParentInstanceId", typeof(Guid), typeof(SubNodeControl), new FrameworkPropertyMetadata(Guid.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnParentInstanceIdChanged));

    public Guid ParentInstanceId
    {
      get { return (Guid)GetValue(ParentInstanceIdProperty); }
      set { SetValue(ParentInstanceIdProperty, value); }
    }

    /// <summary>
    /// ParentInstanceIdProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnParentInstanceIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      Guid oldValue = (Guid)e.OldValue;
      Guid newValue = (Guid)e.NewValue;
      subNodeCtrl.OnParentInstanceIdChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the ParentInstanceId property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<Guid> ParentInstanceIdChanged
    {
      add { AddHandler(ParentInstanceIdChangedEvent, value); }
      remove { RemoveHandler(ParentInstanceIdChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the ParentInstanceIdChanged routed event.
    /// </summary>
    public static readonly RoutedEvent ParentInstanceIdChangedEvent = EventManager.RegisterRoutedEvent("ParentInstanceIdChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Guid>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the ParentInstanceId property.
    /// </summary>
    private void OnParentInstanceIdChanged(Guid oldValue, Guid newValue)
    {
      RoutedPropertyChangedEventArgs<Guid> e = new RoutedPropertyChangedEventArgs<Guid>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.ParentInstanceIdChangedEvent;
      RaiseEvent(e);

      // Before the native control exists, the new id is only stored, and BuildWindowCore pushes it.
      if (PointerInitialized)
      {
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceId(m_pointer, newValue);
      }
    }

    /// <summary>
    /// Identifies the ParentInstanceIdList dependency property.
    /// </summary>
    public static DependencyProperty ParentInstanceIdListProperty = DependencyProperty.Register("ParentInstanceIdList", typeof(Guid[]), typeof(SubNodeControl), new FrameworkPropertyMetadata(new Guid[0], FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnParentInstanceIdListChanged));

    public Guid[] ParentInstanceIdList
    {
      get { return (Guid[])GetValue(ParentInstanceIdListProperty); }
      set { SetValue(ParentInstanceIdListProperty, value); }
    }

    /// <summary>
    /// ParentInstanceIdListProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnParentInstanceIdListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      Guid[] oldValue = (Guid[])e.OldValue;
      Guid[] newValue = (Guid[])e.NewValue;
      subNodeCtrl.OnParentInstanceIdListChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the ParentInstanceIdList property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<Guid[]> ParentInstanceIdListChanged
    {
      add { AddHandler(ParentInstanceIdListChangedEvent, value); }
      remove { RemoveHandler(ParentInstanceIdListChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the ParentInstanceIdListChanged routed event.
    /// </summary>
    public static readonly RoutedEvent ParentInstanceIdListChangedEvent = EventManager.RegisterRoutedEvent("ParentInstanceIdListChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Guid[]>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the ParentInstanceIdList property.
    /// </summary>
    private void OnParentInstanceIdListChanged(Guid[] oldValue, Guid[] newValue)
    {
      RoutedPropertyChangedEventArgs<Guid[]> e = new RoutedPropertyChangedEventArgs<Guid[]>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.ParentInstanceIdListChangedEvent;
      RaiseEvent(e);

      if (PointerInitialized)
      {
        // A null list is sent as a count of 0 with an empty array, so the native call never
        // receives a null array.
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceIdList(m_pointer, newValue == null ? 0 : newValue.Length, newValue ?? new Guid[0]);
      }
    }

    /// <summary>
    /// Identifies the Varies dependency property.
    /// </summary>
    public static DependencyProperty VariesProperty = DependencyProperty.Register("Varies", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVariesChanged));

    /// <summary>
    /// Varies is read from the native control but never written to it. Setting it only changes the
    /// WPF value and raises VariesChanged.
    /// </summary>
    public bool Varies
    {
      get
      {
        // If the native value differs, the getter writes it back through SetValue. Reading the
        // property can therefore raise VariesChanged. The same pull-and-store pattern is used in
        // the other getters that query the native control.
        bool oldValue = (bool)GetValue(VariesProperty);
        bool newValue = oldValue;
        if (PointerInitialized)
        {
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_Varies(m_pointer);
        }
        if (oldValue != newValue)
        {
          SetValue(VariesProperty, newValue);
        }
        return (bool)GetValue(VariesProperty);
      }
      set { SetValue(VariesProperty, value); }
    }

    /// <summary>
    /// VariesProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnVariesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnVariesChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the Varies property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> VariesChanged
    {
      add { AddHandler(VariesChangedEvent, value); }
      remove { RemoveHandler(VariesChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the VariesChanged routed event.
    /// </summary>
    public static readonly RoutedEvent VariesChangedEvent = EventManager.RegisterRoutedEvent("VariesChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the Varies property.
    /// </summary>
    private void OnVariesChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.VariesChangedEvent;
      RaiseEvent(e);
    }

    /// <summary>
    /// Identifies the ChildSlotName dependency property.
    /// </summary>
    public static DependencyProperty ChildSlotNameProperty = DependencyProperty.Register("ChildSlotName", typeof(string), typeof(SubNodeControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChildSlotNameChanged));

    public string ChildSlotName
    {
      get { return (string)GetValue(ChildSlotNameProperty); }
      set { SetValue(ChildSlotNameProperty, value); }
    }

    /// <summary>
    /// ChildSlotNameProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnChildSlotNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      string oldValue = (string)e.OldValue;
      string newValue = (string)e.NewValue;
      subNodeCtrl.OnChildSlotNameChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the ChildSlotName property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<string> ChildSlotNameChanged
    {
      add { AddHandler(ChildSlotNameChangedEvent, value); }
      remove { RemoveHandler(ChildSlotNameChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the ChildSlotNameChanged routed event.
    /// </summary>
    public static readonly RoutedEvent ChildSlotNameChangedEvent = EventManager.RegisterRoutedEvent("ChildSlotNameChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the ChildSlotName property.
    /// </summary>
    private void OnChildSlotNameChanged(string oldValue, string newValue)
    {
      RoutedPropertyChangedEventArgs<string> e = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.ChildSlotNameChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetChildSlotName(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the ShowCheckBox dependency property.
    /// </summary>
    public static DependencyProperty ShowCheckBoxProperty = DependencyProperty.Register("ShowCheckBox", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShowCheckBoxChanged));

    public bool ShowCheckBox
    {
      get { return (bool)GetValue(ShowCheckBoxProperty); }
      set { SetValue(ShowCheckBoxProperty, value); }
    }

    /// <summary>
    /// ShowCheckBoxProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnShowCheckBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnShowCheckBoxChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the ShowCheckBox property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> ShowCheckBoxChanged
    {
      add { AddHandler(ShowCheckBoxChangedEvent, value); }
      remove { RemoveHandler(ShowCheckBoxChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the ShowCheckBoxChanged routed event.
    /// </summary>
    public static readonly RoutedEvent ShowCheckBoxChangedEvent = EventManager.RegisterRoutedEvent("ShowCheckBoxChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the ShowCheckBox property.
    /// </summary>
    private void OnShowCheckBoxChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.ShowCheckBoxChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowCheck(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the CheckBoxEnabled dependency property.
    /// </summary>
    public static DependencyProperty CheckBoxEnabledProperty = DependencyProperty.Register("CheckBoxEnabled", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCheckBoxEnabledChanged));

    /// <summary>
    /// If the native value differs, reading this property stores it and raises
    /// CheckBoxEnabledChanged. The change callback then calls SetCheckEnabled with the value just
    /// read.
    /// </summary>
    public bool CheckBoxEnabled
    {
      get
      {
        bool oldValue = (bool)GetValue(CheckBoxEnabledProperty);
        bool newValue = oldValue;
        if (PointerInitialized)
        {
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_CheckEnabled(m_pointer);
        }
        if (oldValue != newValue)
        {
          SetValue(CheckBoxEnabledProperty, newValue);
        }
        return (bool)GetValue(CheckBoxEnabledProperty);
      }
      set { SetValue(CheckBoxEnabledProperty, value); }
    }

    /// <summary>
    /// CheckBoxEnabledProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnCheckBoxEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnCheckBoxEnabledChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the CheckBoxEnabled property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> CheckBoxEnabledChanged
    {
      add { AddHandler(CheckBoxEnabledChangedEvent, value); }
      remove { RemoveHandler(CheckBoxEnabledChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the CheckBoxEnabledChanged routed event.
    /// </summary>
    public static readonly RoutedEvent CheckBoxEnabledChangedEvent = EventManager.RegisterRoutedEvent("CheckBoxEnabledChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the CheckBoxEnabled property.
    /// </summary>
    private void OnCheckBoxEnabledChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.CheckBoxEnabledChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheckEnabled(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the IsChecked dependency property.
    /// </summary>
    public static DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

    public bool? IsChecked
    {
      get
      {
        bool? oldValue = (bool?)GetValue(IsCheckedProperty);
        bool? newValue = oldValue;
        if (PointerInitialized)
        {
          // Any negative result is read as indeterminate (null), and any positive result as
          // checked. Only 0 reads as unchecked.
          int check = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetCheck(m_pointer);
          if (check < 0)
            newValue = null;
          else
            newValue = check > 0;
        }
        
        if (oldValue != newValue)
        {
          // Storing a value read from the native control goes through OnIsCheckedChanged, so the
          // same state is written back to the native side and IsCheckedChanged is raised from
          // inside a getter.
          SetValue(IsCheckedProperty, newValue);
        }
        
        return (bool?)GetValue(IsCheckedProperty);
      }
      set { SetValue(IsCheckedProperty, value); }
    }

    /// <summary>
    /// IsCheckedProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool? oldValue = (bool?)e.OldValue;
      bool? newValue = (bool?)e.NewValue;
      subNodeCtrl.OnIsCheckedChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the IsChecked property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool?> IsCheckedChanged
    {
      add { AddHandler(IsCheckedChangedEvent, value); }
      remove { RemoveHandler(IsCheckedChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the IsCheckedChanged routed event.
    /// </summary>
    public static readonly RoutedEvent IsCheckedChangedEvent = EventManager.RegisterRoutedEvent("IsCheckedChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool?>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the IsChecked property.
    /// </summary>
    private void OnIsCheckedChanged(bool? oldValue, bool? newValue)
    {
      RoutedPropertyChangedEventArgs<bool?> e = new RoutedPropertyChangedEventArgs<bool?>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.IsCheckedChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
      {
        // The encoding must match BuildWindowCore: null becomes -1, true becomes 1 and false
        // becomes 0.
        int value = newValue == null ? -1 : ((bool)newValue) ? 1 : 0;
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheck(m_pointer, value);
      }
    }

    /// <summary>
    /// Identifies the ShowAmountEditControl dependency property.
    /// </summary>
    public static DependencyProperty ShowAmountEditControlProperty = DependencyProperty.Register("ShowAmountEditControl", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShowAmountEditControlChanged));

    public bool ShowAmountEditControl
    {
      get { return (bool)GetValue(ShowAmountEditControlProperty); }
      set { SetValue(ShowAmountEditControlProperty, value); }
    }

    /// <summary>
    /// ShowAmountEditControlProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnShowAmountEditControlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnShowAmountEditControlChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the ShowAmountEditControl property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> ShowAmountEditControlChanged
    {
      add { AddHandler(ShowAmountEditControlChangedEvent, value); }
      remove { RemoveHandler(ShowAmountEditControlChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the ShowAmountEditControlChanged routed event.
    /// </summary>
    public static readonly RoutedEvent ShowAmountEditControlChangedEvent = EventManager.RegisterRoutedEvent("ShowAmountEditControlChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the ShowAmountEditControl property.
    /// </summary>
    private void OnShowAmountEditControlChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.ShowAmountEditControlChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowAmount(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the AmountValue dependency property.
    /// </summary>
    public static DependencyProperty AmountValueProperty = DependencyProperty.Register("AmountValue", typeof(double), typeof(SubNodeControl), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAmountValueChanged));

    public double AmountValue
    {
      get
      {
        double oldValue = (double)GetValue(AmountValueProperty);
        double newValue = oldValue;
        if (PointerInitialized)
        {
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetAmount(m_pointer);
        }
        // This is an exact double comparison. Any difference at all in the native amount is stored
        // and raises AmountValueChanged.
        if (oldValue != newValue)
        {
          SetValue(AmountValueProperty, newValue);
        }
        return (double)GetValue(AmountValueProperty);
      }
      set { SetValue(AmountValueProperty, value); }
    }

    /// <summary>
    /// AmountValueProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnAmountValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      double oldValue = (double)e.OldValue;
      double newValue = (double)e.NewValue;
      subNodeCtrl.OnAmountValueChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the AmountValue property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<double> AmountValueChanged
    {
      add { AddHandler(AmountValueChangedEvent, value); }
      remove { RemoveHandler(AmountValueChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the AmountValueChanged routed event.
    /// </summary>
    public static readonly RoutedEvent AmountValueChangedEvent = EventManager.RegisterRoutedEvent("AmountValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the AmountValue property.
    /// </summary>
    private void OnAmountValueChanged(double oldValue, double newValue)
    {
      RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.AmountValueChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmount(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the AmountValueVaries dependency property.
    /// </summary>
    public static DependencyProperty AmountValueVariesProperty = DependencyProperty.Register("AmountValueVaries", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAmountValueVariesChanged));

    public bool AmountValueVaries
    {
      get
      {
        bool oldValue = (bool)GetValue(AmountValueVariesProperty);
        bool newValue = oldValue;
        if (PointerInitialized)
        {
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_AmountVaries(m_pointer);
        }
        if (oldValue != newValue)
        {
          SetValue(AmountValueVariesProperty, newValue);
        }
        return (bool)GetValue(AmountValueVariesProperty);
      }
      set { SetValue(AmountValueVariesProperty, value); }
    }

    /// <summary>
    /// AmountValueVariesProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnAmountValueVariesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnAmountValueVariesChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the AmountValueVaries property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> AmountValueVariesChanged
    {
      add { AddHandler(AmountValueVariesChangedEvent, value); }
      remove { RemoveHandler(AmountValueVariesChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the AmountValueVariesChanged routed event.
    /// </summary>
    public static readonly RoutedEvent AmountValueVariesChangedEvent = EventManager.RegisterRoutedEvent("AmountValueVariesChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the AmountValueVaries property.
    /// </summary>
    private void OnAmountValueVariesChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.AmountValueVariesChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountVaries(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the AmountValueEnabled dependency property.
    /// </summary>
    public static DependencyProperty AmountValueEnabledProperty = DependencyProperty.Register("AmountValueEnabled", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAmountValueEnabledChanged));

    public bool AmountValueEnabled
    {
      get
      {
        bool oldValue = (bool)GetValue(AmountValueEnabledProperty);
        bool newValue = oldValue;
        if (PointerInitialized)
        {
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_AmountEnabled(m_pointer);
        }
        if (oldValue != newValue)
        {
          SetValue(AmountValueEnabledProperty, newValue);
        }
        return (bool)GetValue(AmountValueEnabledProperty);
      }
      set { SetValue(AmountValueEnabledProperty, value); }
    }

    /// <summary>
    /// AmountValueEnabledProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnAmountValueEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnAmountValueEnabledChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the AmountValueEnabled property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> AmountValueEnabledChanged
    {
      add { AddHandler(AmountValueEnabledChangedEvent, value); }
      remove { RemoveHandler(AmountValueEnabledChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the AmountValueEnabledChanged routed event.
    /// </summary>
    public static readonly RoutedEvent AmountValueEnabledChangedEvent = EventManager.RegisterRoutedEvent("AmountValueEnabledChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the AmountValueEnabled property.
    /// </summary>
    private void OnAmountValueEnabledChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.AmountValueEnabledChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountEnabled(m_pointer, newValue);
    }

    /// <summary>
    /// Identifies the IsReadOnly dependency property.
    /// </summary>
    public static DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(SubNodeControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsReadOnlyChanged));

    public bool IsReadOnly
    {
      get
      {
        bool oldValue = (bool)GetValue(IsReadOnlyProperty);
        bool newValue = oldValue;
        if (PointerInitialized)
        {
          // A first argument of 0 makes SetGetReadOnly only read the state, and any non-zero
          // result counts as read-only.
          newValue = UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetGetReadOnly(m_pointer, 0, 0) != 0;
        }
        if (oldValue != newValue)
        {
          SetValue(IsReadOnlyProperty, newValue);
        }
        return (bool)GetValue(IsReadOnlyProperty);
      }
      // The native state is written before SetValue. When the value actually changes,
      // OnIsReadOnlyChanged writes the same state again. When it does not change, this write is
      // the only one made.
      set
      {
        if (PointerInitialized)
        {
          UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetGetReadOnly(m_pointer, 1, value ? 1 : 0);
        }
        SetValue(IsReadOnlyProperty, value);
      }
    }

    /// <summary>
    /// IsReadOnlyProperty property changed handler.
    /// </summary>
    /// <param name="sender">Source.</param>
    /// <param name="e">The event data.</param>
    private static void OnIsReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is SubNodeControl subNodeCtrl))
        return;
      bool oldValue = (bool)e.OldValue;
      bool newValue = (bool)e.NewValue;
      subNodeCtrl.OnIsReadOnlyChanged(oldValue, newValue);
    }

    /// <summary>
    /// Occurs when the IsReadOnly property value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> IsReadOnlyChanged
    {
      add { AddHandler(IsReadOnlyChangedEvent, value); }
      remove { RemoveHandler(IsReadOnlyChangedEvent, value); }
    }

    /// <summary>
    /// Identifies the IsReadOnlyChanged routed event.
    /// </summary>
    public static readonly RoutedEvent IsReadOnlyChangedEvent = EventManager.RegisterRoutedEvent("IsReadOnlyChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(SubNodeControl));

    /// <summary>
    /// Handles changes to the IsReadOnly property.
    /// </summary>
    private void OnIsReadOnlyChanged(bool oldValue, bool newValue)
    {
      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      e.RoutedEvent = SubNodeControl.IsReadOnlyChangedEvent;
      RaiseEvent(e);
      if (PointerInitialized)
        UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetGetReadOnly(m_pointer, 1, newValue ? 1 : 0);
    }
  }
}
