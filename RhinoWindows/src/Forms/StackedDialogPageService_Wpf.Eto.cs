/*
 * Connects dialog and properties pages to native window handles, and themes Eto controls with
 * Rhino's paint colors on WPF. GetNativePageWindow takes a page control that is WinForms, WPF or
 * Eto and returns an HWND. WPF and Eto controls are wrapped in element hosts whose visibility is
 * mirrored onto the hosted control. When panel styling is requested, ApplyPanelColorStyles wraps
 * an Eto panel in a HostPanel and registers per-type styles. Those styles draw colors from
 * AppearanceSettings through ApplyStyleToControl, or from a set of cached WPF brushes shared by
 * every styled control.
 */
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.ApplicationSettings;
using Rhino.UI;
using Rhino.UI.Controls;
using RhinoWindows.Controls;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WinForms = System.Windows.Forms;
using Size = System.Drawing.Size;
using SizeF = System.Drawing.SizeF;
using Image = System.Drawing.Image;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using Control = Eto.Forms.Control;
using WpfControl = System.Windows.Controls.Control;
using ComboBox = System.Windows.Controls.ComboBox;
using SystemColors = System.Windows.SystemColors;

namespace RhinoWindows.Forms
{
	/// <summary>
	/// Implements the page service for Windows: icon handles for page images, native handles for
	/// page controls, redraw requests and minimum-size queries.
	/// </summary>
	internal class StackedDialogPageService : IStackedDialogPageService
    {
        /// <summary>
        /// A non-Bitmap or null image yields a zero handle. When canBeNull is false, a zero handle
        /// is replaced by an icon made from the embedded plug-in resource image, and zero is
        /// returned only if that resource cannot be loaded. Both paths use Bitmap.GetHicon, which
        /// creates a new icon handle on every call.
        /// </summary>
        public IntPtr GetImageHandle(Image image, bool canBeNull)
        {
            IntPtr hIcon = (image as Bitmap)?.GetHicon() ?? IntPtr.Zero;
            if (canBeNull || hIcon != IntPtr.Zero)
                return hIcon;

            Bitmap defaultImage = DrawingUtilities.ImageFromResource("RhinoWindows.Resources.plug-in@3x.png") as Bitmap;
            if (defaultImage == null)
                return IntPtr.Zero;

            return defaultImage.GetHicon();
        }

        /// <summary>
        /// Returns the icon's own handle when it has one. Otherwise the null-image call below
        /// supplies the fallback.
        /// </summary>
        public IntPtr GetImageHandle(System.Drawing.Icon icon, bool canBeNull)
        {
            IntPtr hImage = icon?.Handle ?? IntPtr.Zero;
            if (canBeNull || hImage != IntPtr.Zero)
                return hImage;

            // This is reached only when canBeNull is false and no handle exists. Passing a null
            // image therefore always leads to the embedded default image path of the Image
            // overload.
            return GetImageHandle((Image)null, canBeNull);
        }

        // Cached Media brushes used by control styling.

        static SolidColorBrush _highlightBrush;
        /// <summary>
        /// Each field backs one of the brush properties below and is refilled by ToMediaSolidBrush
        /// when the theme color changes.
        /// </summary>
        static SolidColorBrush _mouseOverControlEndBrush;
        static SolidColorBrush _textEnabledBrush;
        static SolidColorBrush _textDisabledBrush;
        static SolidColorBrush _editBoxBackgroundBrush;
        static SolidColorBrush _gridLinesBrush;
        static SolidColorBrush _panelBackgroundBrush;

        /// <summary>
        /// Copies the four ARGB channels unchanged. For example, a System.Drawing color with A=255,
        /// R=30, G=30, B=30 becomes the same WPF Media color.
        /// </summary>
        static Color ToMediaColor(System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);
        static Color ToMediaColor(PaintColor paintColor) => ToMediaColor(AppearanceSettings.GetPaintColor(paintColor));
        /// <summary>
        /// Reads the current theme color on every access. The cached brush is reused only while its
        /// color still matches. When the theme color changes, a new brush replaces the cache, but
        /// controls styled earlier keep the brush object they were given and do not update.
        /// </summary>
        static SolidColorBrush ToMediaSolidBrush(PaintColor paintColor, ref SolidColorBrush cachedBrush)
        {
            Color color = ToMediaColor(paintColor);
            if (cachedBrush != null && cachedBrush.Color != color)
                cachedBrush = null;
            return cachedBrush ?? (cachedBrush = new SolidColorBrush(color));
        }

        static SolidColorBrush HighlightBrush => ToMediaSolidBrush(PaintColor.PressedEnd, ref _highlightBrush);
        static SolidColorBrush MouseOverControlEndBrush => ToMediaSolidBrush(PaintColor.MouseOverControlEnd, ref _mouseOverControlEndBrush);
        static SolidColorBrush TextEnabledBrush => ToMediaSolidBrush(PaintColor.TextEnabled, ref _textEnabledBrush);
        static SolidColorBrush TextDisabledBrush => ToMediaSolidBrush(PaintColor.TextDisabled, ref _textDisabledBrush);
        static SolidColorBrush EditBoxBackgroundBrush => ToMediaSolidBrush(PaintColor.EditBoxBackground, ref _editBoxBackgroundBrush);
        static SolidColorBrush GridLinesBrush => ToMediaSolidBrush(PaintColor.GridLinesVertical, ref _gridLinesBrush);
        static SolidColorBrush PanelBackgroundBrush => ToMediaSolidBrush(PaintColor.PanelBackground, ref _panelBackgroundBrush);

        /// <summary>
        /// Expects the handler's native control to be a WPF ComboBox. The brushes are read once
        /// here, so later theme changes are not picked up by an already styled drop-down.
        /// </summary>
        internal static void StyleDropDown(DropDown handler)
        {
            ComboBox drop_down = handler.ControlObject as ComboBox;

            drop_down.Background = PanelBackgroundBrush;
            drop_down.Foreground = TextEnabledBrush;

            // The named template parts exist only after the control template has been applied, so
            // they are looked up on Loaded. A template without a part named "Arrow" or
            // "templateRoot" simply skips that step.
            drop_down.Loaded += (s, e) =>
            {
                Path arrow = drop_down.FindChild<Path>("Arrow");
                if (arrow != null)
                    arrow.Stroke = TextEnabledBrush;

                Border border = drop_down.FindChild<Border>("templateRoot");
                if (border != null)
                    border.Background = EditBoxBackgroundBrush;
            };

            drop_down.Style = new Style
            {
                TargetType = typeof(ComboBox),
                Setters =
                {
                    new Setter(WpfControl.BackgroundProperty, EditBoxBackgroundBrush),
                    new Setter(WpfControl.ForegroundProperty, TextEnabledBrush),
                }
            };

            drop_down.ItemContainerStyle = new Style
            {
                TargetType = typeof(ComboBoxItem),
                Setters =
                {
                    new Setter(WpfControl.BackgroundProperty, EditBoxBackgroundBrush),
                    new Setter(WpfControl.ForegroundProperty, TextEnabledBrush)
                }
            };

            // These SystemColors keys are overridden only in this control's resource scope. The
            // selected-item highlight, including when focus is elsewhere, and the popup window
            // background then use theme brushes instead of the system colors.
            drop_down.Resources[SystemColors.HighlightBrushKey] = HighlightBrush;
            drop_down.Resources[SystemColors.HighlightTextBrushKey] = TextEnabledBrush;
            drop_down.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = HighlightBrush;
            drop_down.Resources[SystemColors.InactiveSelectionHighlightTextBrushKey] = TextEnabledBrush;
            drop_down.Resources[SystemColors.WindowBrushKey] = PanelBackgroundBrush;
        }

        /// <summary>
        /// The gradients run from the top-left corner to the button's bottom-right corner as
        /// measured at styling time. If the button is resized later, the gradient extent stays
        /// fixed.
        /// </summary>
        static void StyleImageButton(HostPanel host, ImageButton handler)
        {
            var hover_brush = new Eto.Drawing.LinearGradientBrush(AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlStart).ToEto(), AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlEnd).ToEto(), Eto.Drawing.PointF.Empty, handler.Bounds.BottomRight);
            var pressed_brush = new Eto.Drawing.LinearGradientBrush(AppearanceSettings.GetPaintColor(PaintColor.PressedStart).ToEto(), AppearanceSettings.GetPaintColor(PaintColor.PressedEnd).ToEto(), Eto.Drawing.PointF.Empty, handler.Bounds.BottomRight);

            handler.HoverBrush = hover_brush;
            handler.HoverBorderPen = new Eto.Drawing.Pen(AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlBorder).ToEto(), 1f);
            handler.HighlightBorderPen = new Eto.Drawing.Pen(AppearanceSettings.GetPaintColor(PaintColor.PressedBorder).ToEto(), 1f);
            handler.HighlightBrush = pressed_brush;
        }

        /// <summary>
        /// Expects the Eto grid's native control to be a WPF DataGrid. Also used directly as a
        /// style handler at the end of ApplyPanelColorStyles.
        /// </summary>
        internal static void StyleGrid(Eto.Forms.Grid handler)
        {
            DataGrid data_grid = handler.ControlObject as DataGrid;

            // Suppress key presses while a cell has the keyboard focus
            data_grid.KeyDown += (sender, e) =>
            {
                // KeyDown bubbles, so marking it handled here keeps the key from reaching ancestor
                // handlers, such as the dialog, while a cell is being edited.
                if (System.Windows.Input.Keyboard.FocusedElement is DataGridCell)
                    e.Handled = true;
            };

            // The Eto border is turned off and the WPF border thickness is set to zero, so the
            // grid draws no outer frame of either kind.
            data_grid.Foreground = TextEnabledBrush;
            data_grid.Background = EditBoxBackgroundBrush;
            handler.Border = BorderType.None;
            data_grid.BorderThickness = new Thickness(0);

            // Header borders are drawn only on the top and right edges, 0.75 units thick. Adjacent
            // headers therefore show single separator lines rather than doubled ones.
            data_grid.ColumnHeaderStyle = new Style
            {
                TargetType = typeof(DataGridColumnHeader),
                Setters =
                    {
                        new Setter(WpfControl.BackgroundProperty, EditBoxBackgroundBrush),
                        new Setter(WpfControl.BorderThicknessProperty, new Thickness(0, 0.75, 0.75, 0)),
                        new Setter(WpfControl.BorderBrushProperty, GridLinesBrush),
                        new Setter(FrameworkElement.HeightProperty, 24d),
                        new Setter(WpfControl.PaddingProperty, new Thickness(5, 1, 1, 1))
                    },
                Triggers =
                    {
                        new Trigger
                        {
                            // While the pointer is over a header, the trigger's background
                            // overrides the setter above. The normal background returns when the
                            // pointer leaves.
                            Property = UIElement.IsMouseOverProperty,
                            Value = true,
                            Setters =
                            {
                                new Setter(WpfControl.BackgroundProperty, MouseOverControlEndBrush)
                            }
                        }
                    }
            };

            data_grid.RowStyle = new Style
            {
                TargetType = typeof(DataGridRow),
                Setters =
                    {
                        new Setter(WpfControl.BackgroundProperty, EditBoxBackgroundBrush)
                    },
                Triggers =
                    {
                        new Trigger
                        {
                            Property = UIElement.IsMouseOverProperty,
                            Value = true,
                            Setters =
                            {
                                new Setter(WpfControl.BackgroundProperty, MouseOverControlEndBrush)
                            }
                        }
                    }
            };

            // Same scoped overrides as in StyleDropDown, but the window background uses the
            // edit-box color to match the grid rows.
            data_grid.Resources[SystemColors.HighlightBrushKey] = HighlightBrush;
            data_grid.Resources[SystemColors.HighlightTextBrushKey] = TextEnabledBrush;
            data_grid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = HighlightBrush;
            data_grid.Resources[SystemColors.InactiveSelectionHighlightTextBrushKey] = TextEnabledBrush;
            data_grid.Resources[SystemColors.WindowBrushKey] = EditBoxBackgroundBrush;
        }

        public static void StyleContextMenu(Eto.Forms.ContextMenu handler)
        {
            System.Windows.Controls.ContextMenu menu = handler.ControlObject as System.Windows.Controls.ContextMenu;

            menu.Background = PanelBackgroundBrush;
            menu.Foreground = TextEnabledBrush;
        }

        /// <summary>
        /// Only Eto panels are styled. Any other control, or a panel whose DisablePanelColorStyling
        /// setting is All, is returned as given. Otherwise the caller receives a new HostPanel
        /// wrapping the control rather than the control itself.
        /// </summary>
        public static Control ApplyPanelColorStyles(Control control)
        {
            if (!(control is Eto.Forms.Panel panel))
                return control;

            if (RhinoLayout.TryGetDisablePanelColorStyling(panel, out var setting) && setting == RhinoLayout.DisablePanelColorStylingProperty.All)
                return control;

            HostPanel host = new HostPanel(panel)
            {
                Padding = Padding.Empty,
                Content = control,
            };

            if (host == null)
            {
                AppearanceSettings.GetPaintColor(PaintColor.GridLinesVertical).ToEto();
            }
            else
            {
                host.GetPaintColor(PaintColor.GridLinesVertical);
            }

            // Each registration has no style name and is keyed by control type. The handlers
            // capture the host so colors come from host.GetPaintColor.
            host.Styles.Add<Eto.Forms.Label>(null, c =>
            {
                c.VerticalAlignment = Eto.Forms.VerticalAlignment.Center;
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<CommonControl>(null, c =>
            {
                Eto.Drawing.Font oldFont = Eto.Drawing.SystemFonts.Default();
                Eto.Drawing.Font currentFont = c.Font;
                // Only a font still equal to the system default in both family name and size is
                // replaced, so fonts set explicitly on a control are kept. A null font makes the
                // name comparison false, and the size check is then skipped.
                if (oldFont.Family.Name.Equals(currentFont?.Family?.Name) && oldFont.Size == currentFont.Size)
                    c.Font = Rhino.Resources.EtoFonts.NormalFont;
            });

            host.Styles.Add<Eto.Forms.TextBox>(null, c =>
            {
                if (c.ControlObject is WpfControl tbControl)
                    tbControl.BorderBrush = GridLinesBrush;

                ApplyStyleToControl(host, c, PaintColor.EditBoxBackground);
            });

            // Parts of this spinner are styled through the WPF tree rather than Eto properties, so
            // the increase and decrease arrow paths are found by their template part names.
            host.Styles.Add<NumericUpDownWithUnitParsing>(null, c =>
            {
                if (c.ControlObject is EtoButtonSpinner spinner)
                {
                    // The spinner's template parts exist only once it has loaded. On Loaded, the
                    // arrows are drawn with the enabled text brush.
                    spinner.Loaded += (s, e) =>
                    {
                        foreach (string displayedChild in new[] { "PART_DecreaseButton", "PART_IncreaseButton" })
                        {
                            Path path = spinner.FindChild<ButtonBase>(displayedChild)?.FindChild<Path>();
                            if (path != null)
                                path.Stroke = TextEnabledBrush;
                        }
                    };
                }

                // Keeps the text color and the arrow strokes in step with the enabled state. A
                // disabled spinner shows the disabled text color and disabled brush, and
                // re-enabling restores the enabled ones.
                c.EnabledChanged += (s, e) =>
                {
                    c.TextColor = c.Enabled ? host.GetPaintColor(PaintColor.TextEnabled) : host.GetPaintColor(PaintColor.TextDisabled);

                    if (c.ControlObject is EtoButtonSpinner buttonSpinner)
                    {
                        foreach (string displayedChild in new[] { "PART_DecreaseButton", "PART_IncreaseButton" })
                        {
                            Path path = buttonSpinner.FindChild<ButtonBase>(displayedChild)?.FindChild<Path>();
                            if (path != null)
                            {
                                path.Stroke = c.Enabled ? TextEnabledBrush : TextDisabledBrush;
                            }
                        }
                    }
                };

                c.BackgroundColor = host.GetPaintColor(PaintColor.EditBoxBackground);
                c.TextColor = host.GetPaintColor(PaintColor.TextEnabled);
                c.NumericTextColor = host.GetPaintColor(PaintColor.TextEnabled);
                // Stores the disabled text color in the control's property bag under a string key,
                // for whatever code reads that key when painting disabled text.
                OverrideDisabledTextColor(c, host.GetPaintColor(PaintColor.TextDisabled));
            });

            host.Styles.Add<Eto.Forms.Button>(null, c =>
            {
                StyleEtoButton(host, c);
            });
            host.Styles.Add<Eto.Forms.RadioButton>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<Eto.Forms.CheckBox>(null, c =>
            {
                // Sets the initial color for the current enabled state. The handler below covers
                // later changes.
                c.TextColor = c.Enabled ? host.GetPaintColor(PaintColor.TextEnabled) : host.GetPaintColor(PaintColor.TextDisabled);

                c.EnabledChanged += (s, e) => c.TextColor = c.Enabled ? host.GetPaintColor(PaintColor.TextEnabled) : host.GetPaintColor(PaintColor.TextDisabled);
            });

            host.Styles.Add<TextArea>(null, c =>
            {
                if (c.ControlObject is WpfControl tbControl)
                    tbControl.BorderBrush = GridLinesBrush;

                ApplyStyleToControl(host, c, PaintColor.EditBoxBackground);
            });

            host.Styles.Add<Divider>(null, c =>
            {
                c.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground);
                c.Color = host.GetPaintColor(PaintColor.GridLinesVertical);
            });


            host.Styles.Add<LabelSeparator>(null, c =>
            {
                c.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground);
                c.Color = host.GetPaintColor(PaintColor.GridLinesVertical);
            });

            host.Styles.Add<CollapsibleSectionContainerHandler>(null, c =>
            {
                c.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground);

                if (c.Header is Eto.Forms.Label label)
                {
                    ApplyStyleToControl(host, label, PaintColor.PanelBackground);
                }
            });

            host.Styles.Add<EtoCollapsibleSection>(null, c =>
            {
                c.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground);
            });

            host.Styles.Add<EtoCollapsibleSectionHolder>(null, c =>
            {
                c.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground);
                // The holder also exposes a System.Drawing background color through the interface,
                // so both color properties are set to the same panel color.
                if (c is ICollapsibleSectionHolder holder)
                {
                    holder.BackgroundColor = host.GetPaintColor(PaintColor.PanelBackground).ToSystemDrawing();
                }
            });

            host.Styles.Add<ListControl>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.EditBoxBackground);
            });

            host.Styles.Add<DropDown>(null, c =>
            {
                StyleDropDown(c);
            });

            host.Styles.Add<EtoExpanderHandler>(null, c =>
            {
                c.Divider.Color = host.GetPaintColor(PaintColor.GridLinesVertical);
            });

            host.Styles.Add<ExpanderHeader>(null, c =>
            {
                c.Divider.Color = host.GetPaintColor(PaintColor.GridLinesVertical);
            });

            host.Styles.Add<DynamicLabel>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<GroupBoxBorder>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<Eto.Forms.GroupBox>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<HyperLink>(null, c =>
            {
                ApplyStyleToControl(host, c, PaintColor.PanelBackground);
            });

            host.Styles.Add<ImageButton>(null, c =>
            {
                StyleImageButton(host, c);
            });

            // StyleGrid matches the handler signature, so it is passed as a method group and reads
            // its brushes from the static cache rather than from the host.
            host.Styles.Add<Eto.Forms.Grid>(null, StyleGrid);

            return host;
        }

        /// <summary>
        /// TextColor is not declared on the base Control type, so its public setter is found by
        /// reflection. If there is none, only the background and enabled-state styling from
        /// ApplyStyleToControl apply.
        /// </summary>
        static void StyleEtoButton(HostPanel host, Control control)
        {
            ApplyStyleToControl(host, control, PaintColor.PanelBackground);

            MethodInfo method = control.GetType().GetProperty("TextColor")?.GetSetMethod();
            if (method != null)
            {
                // Hovering switches the text to the system control-text color, and leaving
                // restores the theme's enabled text color. A disabled button whose pointer leaves
                // ends up showing the enabled color.
                control.MouseEnter += (s, e) => method.Invoke(control, new object[] { Eto.Drawing.SystemColors.ControlText });
                control.MouseLeave += (s, e) => method.Invoke(control, new object[] { host.GetPaintColor(PaintColor.TextEnabled) });
            }
        }

        /// <summary>
        /// Returns whether a DisablePanelColorStyling setting exists on the control and splits it
        /// into foreground and background flags. For example, a setting of only ForeColor gives
        /// foreground true and background false, and the method returns true. With no setting, both
        /// flags are false.
        /// </summary>
        static bool ColorsOverridden(Control control, out bool foreground, out bool background)
        {
            RhinoLayout.DisablePanelColorStylingProperty setting = 0;
            var hasSetting = RhinoLayout.TryGetDisablePanelColorStyling(control, out setting);
            (foreground, background) = hasSetting ? ((setting & RhinoLayout.DisablePanelColorStylingProperty.ForeColor) != 0, (setting & RhinoLayout.DisablePanelColorStylingProperty.BackColor) != 0) : (false, false);
            return hasSetting;
        }

        /// <summary>
        /// The background is applied unless the control opts out of background styling. Text color
        /// is applied unless it opts out of foreground styling. Each call adds another
        /// EnabledChanged handler, so styling the same control twice attaches two handlers.
        /// </summary>
        static void ApplyStyleToControl(HostPanel host, Control control, PaintColor backgroundColor = PaintColor.PanelBackground)
        {

            bool colorOverrided = ColorsOverridden(control, out bool foregroundOverrided, out bool backgroundOverrided);
            if (!colorOverrided || !backgroundOverrided)
                control.BackgroundColor = host.GetPaintColor(backgroundColor);

            // A null setter both marks a foreground override and covers controls without a public
            // TextColor setter. In either case the text color is left alone.
            MethodInfo method = colorOverrided && foregroundOverrided ? null : control.GetType().GetProperty("TextColor")?.GetSetMethod();

            if (method != null)
            {
                method.Invoke(control, new object[] { control.Enabled ? host.GetPaintColor(PaintColor.TextEnabled) : host.GetPaintColor(PaintColor.TextDisabled) });
                control.EnabledChanged += (s, e) => method.Invoke(control, new object[] { control.Enabled ? host.GetPaintColor(PaintColor.TextEnabled) : host.GetPaintColor(PaintColor.TextDisabled) });
            }
        }

        static void OverrideDisabledTextColor(Control control, Eto.Drawing.Color color)
        {
            control?.Properties.Set("OverrideDisabledTextColor", color);
        }
        /// <summary>
        /// Checks are made in this order: null, WinForms Control, any other IWin32Window, WPF
        /// FrameworkElement, then Eto Control. The out host is null for null input and for the
        /// WinForms branches, and the element host otherwise.
        /// </summary>
        public IntPtr GetNativePageWindow(object nativeObject, bool isRhinoPanel, bool applyPanelStyles, out object host)
        {
            host = null;
            if (nativeObject == null)
                return IntPtr.Zero;

            if (nativeObject is System.Windows.Forms.Control control)
            {
                // A WinForms Control also implements IWin32Window, so it must be checked first to
                // receive the Rhino font. Reading Handle creates the window handle if it does not
                // exist yet.
                control.Font = Rhino.UI.Fonts.NormalFont;
                return control.Handle;
            }

            if (nativeObject is WinForms.IWin32Window winformsWindow)
            {
                return winformsWindow.Handle;
            }

            if (nativeObject is FrameworkElement wpf_control)
            {
                WpfElementHost wpfhost = new WpfElementHost(wpf_control);
                host = wpfhost;

                wpfhost.VisibleChanged += (sender, args) =>
                {
                    // Hidden is used rather than Collapsed, so the WPF element keeps its layout
                    // size while the host is invisible.
                    Visibility value = wpfhost.Visible ? Visibility.Visible : Visibility.Hidden;
                    if (wpf_control.Visibility != value)
                    {
                        wpf_control.Visibility = value;
                    }
                };
                return wpfhost.Handle;
            }

            if (!(nativeObject is Control eto_control))
            {
                // Anything that is not WinForms, WPF or Eto ends here with an exception rather
                // than a zero handle.
                throw new Exception("Page control must either implement IWin32Window or be derived from either System.Windows.FrameworkElement or Eto.Forms.Control");
            }

            // When styling applies, the host may wrap a HostPanel rather than eto_control.
            // HostObject still records the original control passed in.
            EtoElementHost etohost = new EtoElementHost(applyPanelStyles ? ApplyPanelColorStyles(eto_control) : eto_control) { HostObject = nativeObject };
            host = etohost;
            // Visibility is copied from the host to the original Eto control, not to any HostPanel
            // wrapper, and only when the two values differ.
            etohost.VisibleChanged += (sender, args) =>
            {
                if (eto_control.Visible != etohost.Visible)
                {
                    eto_control.Visible = etohost.Visible;
                }
            };
            return etohost.Handle;
        }

        /// <summary>
        /// The page control comes from a StackedDialogPage or an ObjectPropertiesPage. Any other
        /// page object gives a null control, which returns a zero handle and a null host.
        /// </summary>
        public IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, bool applyPanelStyles, out object nativeObject, out object host)
        {
            nativeObject = (pageObject as Rhino.UI.StackedDialogPage)?.PageControl ?? (pageObject as Rhino.UI.ObjectPropertiesPage)?.PageControl;

            IntPtr handle = GetNativePageWindow(nativeObject, isRhinoPanel, applyPanelStyles, out host);
            // Replaces the HostObject set by the other overload with the page itself, so the host
            // refers to the page rather than its control.
            if (host is WpfElementHostBase wpfhost)
                wpfhost.HostObject = pageObject;

            return handle;
        }

        /// <summary>
        /// Page controls of any other type are ignored without error.
        /// </summary>
        public void RedrawPageControl(object pageControl)
        {
            if (pageControl is System.Windows.Forms.Control winformsControl)
            {
                winformsControl.Refresh();
            }
            else if (pageControl is FrameworkElement element)
            {
                RedrawFrameworkElement(element);
            }
            else if (pageControl is Eto.Forms.Control etoControl)
            {
                // False limits the invalidation to this control, without also invalidating its
                // children.
                etoControl.Invalidate(false);
            }
        }


        /// <summary>
        /// The layout pass runs first. The measure is then invalidated, so the element is measured
        /// again on the next layout pass.
        /// </summary>
        private void RedrawFrameworkElement(UIElement element)
        {
            element?.UpdateLayout();
            element?.InvalidateMeasure();
        }

        /// <summary>
        /// Only Eto panels are handled on the Eto side, so other Eto controls return false. A WPF
        /// element with no minimum set reports its default MinWidth and MinHeight of zero. For
        /// example, MinWidth 200 and MinHeight 0 give a size of 200 by 0 and true.
        /// </summary>
        public bool TryGetControlMinimumSize(object controlObject, out SizeF size)
        {
            if (controlObject is Eto.Forms.Panel panel)
            {
                size = new SizeF(panel.MinimumSize.Width, panel.MinimumSize.Height);
                return true;
            }

            if (controlObject is System.Windows.Forms.Control control)
            {
                size = new SizeF(control.MinimumSize.Width, control.MinimumSize.Height);
                return true;
            }

            if (controlObject is FrameworkElement element)
            {
                size = new SizeF((float)element.MinWidth, (float)element.MinHeight);
                return true;
            }
            size = SizeF.Empty;
            return false;
        }
	}

	
}
