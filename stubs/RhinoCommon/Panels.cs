// Stand-in for the host application's SDK: dockable panels. The host keeps which registered
// panels are open; no Eto platform is served here, so no panel control is created or shown.
using System;
using System.Collections.Generic;

using Rhino.PlugIns;

namespace Rhino.UI
{
    public enum PanelType
    {
        PerDoc,
        System
    }

    public enum ShowPanelReason
    {
        Show,
        ShowOnDeactivate
    }

    public interface IPanel
    {
        void PanelShown(uint documentSerialNumber, ShowPanelReason reason);

        void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);

        void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
    }

    public static class Panels
    {
        static readonly Dictionary<Type, bool> s_visible = new Dictionary<Type, bool>();

        public static void RegisterPanel(PlugIn plugIn, Type panelType, string caption, System.Drawing.Icon icon, string iconResourceId, PanelType type)
        {
            s_visible[panelType] = false;
        }

        /// <summary>
        /// Shows a registered panel; an unregistered one is reported and stays closed.
        /// </summary>
        public static void OpenPanel(Type panelType) => SetVisible(panelType, true);

        public static void ClosePanel(Type panelType) => SetVisible(panelType, false);

        public static bool IsPanelVisible(Type panelType, bool isSelectedTab) => s_visible.TryGetValue(panelType, out var visible) && visible;

        /// <summary>
        /// The panel's control for doc: none is ever made here.
        /// </summary>
        public static T GetPanel<T>(RhinoDoc doc) where T : class => null;

        static void SetVisible(Type panelType, bool visible)
        {
            if (!s_visible.ContainsKey(panelType))
            {
                RhinoApp.WriteLine($"Panel {panelType.Name} is not registered");
                return;
            }
            s_visible[panelType] = visible;
        }
    }
}
