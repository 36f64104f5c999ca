/*
 * Searches a WPF visual tree for descendants of a given type, optionally filtered by element name,
 * and styles Eto context menus, panels and dialogs that arrive as plain objects. The style methods
 * cast the object and act only when the cast succeeds. Menus and panels are passed to
 * StackedDialogPageService, and dialogs get Rhino's panel background paint color.
 */
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RhinoWindows.Forms
{

    internal static class WpfExtensions
    {
        /// <summary>
        /// Returns the first match in depth-first order, or null if there is none; because the
        /// enumeration is lazy, the walk stops at that first match.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
        {
            return parent.FindVisualChildren<T>(childName).FirstOrDefault<T>();
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent != null)
            {
                var childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                    var childT = child as T;
                    // A child that is not a T is never yielded itself, but its whole subtree is
                    // still searched.
                    if (childT == null)
                    {
                        foreach (var grandchild in child.FindVisualChildren<T>(childName))
                        {
                            yield return grandchild;
                        }
                    }
                    else if (childName != null)
                    {
                        // With a name given, a T that is not a FrameworkElement or has another
                        // name is skipped and its descendants are searched; a T with a matching
                        // name is yielded without searching below it.
                        var childFE = child as FrameworkElement;
                        if (childFE != null && childFE.Name == childName)
                        {
                            yield return childT;
                        }
                        else
                        {
                            foreach (var grandchild in child.FindVisualChildren<T>(childName))
                            {
                                yield return grandchild;
                            }
                        }
                    }
                    else
                    {
                        // Without a name, every T found is yielded and its descendants are not
                        // visited, so a T nested inside another T is never returned.
                        yield return childT;
                    }
                }
            }
        }
    }

    internal class EtoStylePageService : IEtoStylePageService
    {
        public void StyleEtoContextMenu(Object eto_context_menu)
        {
            var context_menu = eto_context_menu as Eto.Forms.ContextMenu;
            if (context_menu != null)
                StackedDialogPageService.StyleContextMenu(context_menu);
        }
        /// <summary>
        /// Returns whatever the panel styling returns, or null when the object is not an Eto Panel.
        /// </summary>
        Object IEtoStylePageService.StyleEtoControls(Object eto_control)
        {
            var panel = eto_control as Eto.Forms.Panel;
            if (panel != null)
                return StackedDialogPageService.ApplyPanelColorStyles(panel);
            return null;
        }
        void IEtoStylePageService.StyleEtoDialog(Object eto_dialog)
        {
            var dialog = eto_dialog as Eto.Forms.Dialog;
            if (dialog != null)
                dialog.BackgroundColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.PanelBackground).ToEto();
        }
    }
}
