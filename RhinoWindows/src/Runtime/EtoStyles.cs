/*
 * Sets up Eto's WPF platform for the host application. Apply registers custom handlers for several
 * Eto widget interfaces, adds styles that run on every form, dialog, floating form and numeric
 * stepper, adds named styles that act only on controls carrying that style name, and hands
 * WebView2 controls a shared environment factory. SetDefaultFont separately adds a global font
 * style when the host's normal font differs from Eto's default. The only shared state is the
 * cached WebView2 environment task, which every WebView2 control receives.
 */
#pragma warning disable format

using System.Runtime.InteropServices;
using Eto;
using Eto.CodeEditor;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Drawing;
using Eto.Wpf.Forms;
using Eto.Wpf.Forms.Cells;
using Eto.Wpf.Forms.Controls;
using Ed.Eto;
using Ed.Eto.Wpf;
using Microsoft.Web.WebView2.Core;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using RhinoWindows.Controls;
using RhinoWindows.Forms.Controls;
using RhinoWindows.Interop;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Control = Eto.Forms.Control;
using DataGrid = System.Windows.Controls.DataGrid;
using Expander = Eto.Forms.Expander;
using Font = System.Drawing.Font;
using FontFamily = System.Windows.Media.FontFamily;
using Fonts = Rhino.UI.Fonts;
using Grid = Eto.Forms.Grid;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using Style = Eto.Style;
using SystemFonts = Eto.Drawing.SystemFonts;
using TextAlignment = System.Windows.TextAlignment;
using TextBox = System.Windows.Controls.TextBox;
using TextBoxCellHandler = Eto.Wpf.Forms.Cells.TextBoxCellHandler;

namespace RhinoWindows.Runtime;

internal static class EtoStyles
{
  [DllImport("user32.dll", SetLastError = true)]
  private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

  [DllImport("user32.dll")]
  private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

  public static void Apply(Platform platform)
  {
    // Each registration tells the platform which handler to build whenever a widget of that
    // interface is created.
    platform.Add<ColorPicker.IHandler>(() => new EtoColorPickerHandler());
    platform.Add<ViewportControl.IViewportControlHandler>(() => new ViewportControlHandler());
    platform.Add<EtoCollapsibleSectionHolder.SectionContainer.IHandler>(() => new CollapsibleSectionContainerHandler());
    platform.Add<RichTextArea.IHandler>(() => new EtoRichTextAreaHandler());
    platform.Add<ColorListDialog.IHandler>(() => new EtoColorListDialogHandler());
    platform.Add<Expander.IHandler>(() => new EtoExpanderHandler());
    platform.Add<CodeEditor.IHandler>(() => new CodeEditorHandler());
    platform.Add<Ed.Eto.Ed.IHandler>(() => new EdHandler());

    // A null style name makes the action run for every handler of that type; here all forms and
    // dialogs switch to display text formatting.
    Style.Add<FormHandler>(null, handler =>
    {
      TextOptions.SetTextFormattingMode(handler.Control, TextFormattingMode.Display);
    });
    Style.Add<DialogHandler>(null, handler =>
    {
      TextOptions.SetTextFormattingMode(handler.Control, TextFormattingMode.Display);
    });

    Style.Add<FloatingFormHandler>(null, SetFloatingFormStyles);
    Style.Add<NumericStepperHandler>(null, r => SetNumericStepperStyle(r));

    Style.Add<TextBoxCellHandler>("no-mouse-drag",
      handler => handler.UseMouseSelectionOnly = true);
    Style.Add<ImageTextCellHandler>("no-mouse-drag",
      handler => handler.UseMouseSelectionOnly = true);

    // While keyboard focus sits on a cell, every KeyDown is marked handled, so handlers later on
    // the route do not act on it; with focus elsewhere in the grid keys pass through.
    Style.Add<Grid>("no-keypress-editing", widget =>
      {
        (widget.ControlObject as DataGrid).KeyDown += (_, e) =>
                              {
                                if (Keyboard.FocusedElement is DataGridCell)
                                {
                                  e.Handled = true;
                                }
                              };
      }
    );

    // The inner style is added to this segmented button's own style set, so it changes only toggle
    // buttons inside it, not toggle buttons elsewhere.
    Style.Add<Eto.Forms.ThemedControls.ThemedSegmentedButtonHandler>("nofocusnoborder", h =>
    {
      h.Control.Styles.Add<ToggleButtonHandler>(null, hdlr =>
      {
        hdlr.Control.Focusable = false;
        hdlr.Control.BorderThickness = new Thickness(0);
        hdlr.Control.Background = Brushes.Transparent;

        // The new WPF style holds only this trigger, which drops a disabled button to half
        // opacity.
        var trigger = new Trigger
        {
          Property = UIElement.IsEnabledProperty,
          Value = false
        };
        trigger.Setters.Add(new Setter(UIElement.OpacityProperty, 0.5));
        var style = new System.Windows.Style();
        style.Triggers.Add(trigger);
        hdlr.Control.Style = style;
      });
    });

    // Same look as the segmented-button style above, but applied to a single toggle button and
    // leaving it focusable.
    Style.Add<ToggleButtonHandler>("noborder", h =>
    {
      h.Control.BorderThickness = new Thickness(0);
      h.Control.Background = Brushes.Transparent;

      var trigger = new Trigger
      {
        Property = UIElement.IsEnabledProperty,
        Value = false
      };
      trigger.Setters.Add(new Setter(UIElement.OpacityProperty, 0.5));
      var style = new System.Windows.Style();
      style.Triggers.Add(trigger);
      h.Control.Style = style;
    });

    FontHandler.ShowSimulatedFonts = true;

    Style.Add<RichTextAreaHandler>("wpf-RichTextArea-style", h =>
    {
      h.Control.AutoWordSelection = false;
      h.Control.IsInactiveSelectionHighlightEnabled = true;
    });

    // By default Eto will close a tooltip while it's hovered in some cases, or if it stops hovering the control when
    // the parent form/dialog loses focus. This circumvents the problem by changing the show duration to maximum.
    // https://github.com/picoe/Eto/issues/2257
    Style.Add<Control>("wpf-tooltip-keepopen", KeepTooltipOpen);
    // Stops a grid from scrolling to bring a clicked or focused cell fully into view.
    Style.Add<Grid>("wpf-no-auto-scroll", SetNoAutoScroll);

    WebView2Handler.GetCoreWebView2Environment = GetWebView2Environment;
  }

  // This is a workaround for code that creates WebView2 controls off the main thread.
  // See: https://github.com/MicrosoftEdge/WebView2Feedback/issues/2699
  // While we wait for Microsoft to address the underlying issue, we sidestep the problem by
  // returning an already awaited CoreEnvironment that was created on the main thread.
  private static Task<CoreWebView2Environment> s_webView2Environment;

  private static Task<CoreWebView2Environment> GetWebView2Environment()
  {
    // The first call makes the environment on the main thread; every call, from any thread, gets
    // that one. All WebView2 controls share one user data folder, taken from the Rhino data
    // directory.
    return Eto.Forms.Application.Instance.Invoke(() =>
      s_webView2Environment ??= CoreWebView2Environment.CreateAsync(null, Rhino.RhinoApp.GetDataDirectory(true, true), null));
  }

  /// <summary>
  /// The hook waits for Loaded because the scroll presenter is part of the grid's template and is
  /// not in the visual tree before then; only requests from cells are swallowed, so other elements
  /// can still scroll into view.
  /// </summary>
  private static void SetNoAutoScroll(Grid grid)
  {
    if (grid.ControlObject is System.Windows.Controls.DataGrid dataGrid)
    {
      dataGrid.Loaded += (_, _) =>
      {
        ScrollContentPresenter scrollContentPresenter = FindVisualChild<ScrollContentPresenter>(dataGrid);
        if (scrollContentPresenter != null)
        {
          scrollContentPresenter.RequestBringIntoView += (s, e) =>
          {
            e.Handled = e.OriginalSource is DataGridCell;
          };
        }
      };
    }
  }

  /// <summary>
  /// Only handlers exposing a WPF container element are changed; other controls keep the default
  /// tooltip duration.
  /// </summary>
  private static void KeepTooltipOpen(Control control)
  {
    // https://github.com/picoe/Eto/issues/2257
    if (control.Handler is IWpfFrameworkElement handler)
    {
      ToolTipService.SetShowDuration(handler.ContainerControl, int.MaxValue);
    }
  }

  /// <summary>
  /// Nothing is added when the host has no normal font, or when its family name and point size
  /// equal Eto's system default; otherwise every CommonControl created afterwards gets that font.
  /// Any exception ends the method without adding the style.
  /// </summary>
  internal static void SetDefaultFont()
  {
    try
    {
      var font = Fonts.NormalFont;
      if (font == null)
      {
        return;
      }

      if (SystemFonts.Default().Family.Name.Equals(font.FontFamily.Name) && SystemFonts.Default().Size == font.SizeInPoints)
      {
        return;
      }
      var theEtoFont = new Eto.Drawing.Font(font.FontFamily.Name, font.SizeInPoints);
      Style.Add<CommonControl>(null, ctl =>
      {
        ctl.Font = theEtoFont;
      });
    }
    catch (Exception ex)
    {
      Exception hit = ex;
      while (hit != null)
      {
        hit = hit.InnerException;
      }
    }
  }

  /// <summary>
  /// The hook must be added before the style change so the floating window's messages reach it. The
  /// style value is read, masked and written back: for example 0x40000000 becomes 0xC0000000 after
  /// the OR, then 0x80000000 after the AND with 0xBFFFFFFF, so the popup bit is set and the child
  /// bit cleared.
  /// </summary>
  private static void SetFloatingFormStyles(FloatingFormHandler widget)
  {
    var nativeWindow = widget.NativeHandle;
    HwndSource.FromHwnd(nativeWindow).AddHook(FloatingFormHook);
    var currentStyle = GetWindowLong(nativeWindow, -16);

    // make it a popup window instead of a child window using a mask
    currentStyle |= 0x80000000;
    const uint removeBits = uint.MaxValue - 0x40000000;

    currentStyle &= removeBits;

    SetWindowLong(nativeWindow, -16, currentStyle);
  }

  /// <summary>
  /// Invariant culture makes the stepper parse and show numbers the same way on every system
  /// locale.
  /// </summary>
  private static void SetNumericStepperStyle(NumericStepperHandler handler)
  {
    handler.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;
    handler.Control.Loaded += (sender, e) =>
    {
      // Applying the template first makes the inner TextBox exist inside Loaded; if it is still
      // missing, the stepper keeps its defaults.
      handler.Control.ApplyTemplate();
      var tb = handler.Control.TextBox;
      if (tb == null)
        return;
      // controls % text alignment
      tb.TextAlignment = UnsafeNativeMethods.CRhAdvancedSettings_GetBool(AdvancedSetting.TextPercentAsLower) ? TextAlignment.Left : TextAlignment.Right;
      tb.PreviewKeyDown += (s2, e2) =>
      {
        // The numeric keypad decimal key inserts the culture's separator in place of any selection
        // and puts the caret just after it, e.g. "12" with the caret at 2 becomes "12." with the
        // caret at 3; with zero decimal places allowed the key is left to default handling.
        if (e2.Key == Key.Decimal && handler.MaximumDecimalPlaces > 0)
        {
          int cursorPos = tb.SelectionStart;
          tb.SelectedText = handler.CultureInfo.NumberFormat.NumberDecimalSeparator;
          tb.SelectionStart = cursorPos + 1;
          tb.SelectionLength = 0;
          e2.Handled = true;
        }
      };
    };
  }

  /// <summary>
  /// Depth-first search: each child is tested, then its whole subtree, before the next sibling, so
  /// the first match in that order is returned; null input or no match gives null.
  /// </summary>
  public static T FindVisualChild<T>(DependencyObject obj)where T:DependencyObject
  {
    if (obj == null)
      return null;
    int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
    for (int i = 0; i < childrenCount; i++)
    {
      var child = VisualTreeHelper.GetChild(obj, i);
      var correctlyTyped = child as T;
      if (correctlyTyped != null)
      {
        return correctlyTyped;
      }
      correctlyTyped = FindVisualChild<T>(child);
      if (correctlyTyped != null)
      {
        return correctlyTyped;
      }
    }
    return null;
  }

  /// <summary>
  /// Only that message with bit 0x40 of wParam set is marked handled and answered with 1; every
  /// other message returns zero and stays unhandled so WPF processes it normally.
  /// </summary>
  internal static IntPtr FloatingFormHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
  {
    if (msg == 0x0375 &&  (wParam.ToInt32() & 0x40) != 0)
    {
      handled = true;
      return new IntPtr(1);
    }
    return IntPtr.Zero;
  }
}
