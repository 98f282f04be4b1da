// Stand-in for AutoCAD: its ribbon classes. This host has no ribbon, so they only compile.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Always null in this stub, so InitMe never adds the ribbon; in AutoCAD it is the ribbon
        /// control once the ribbon exists.
        /// </summary>
        public static RibbonControl Ribbon { get; }
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new();

        public RibbonTab FindTab(string id) => null;

        public RibbonPanel FindPanel(string id, bool highlight) => null;
    }

    public class RibbonTab
    {
        public string Title, Id;
        public Collection<RibbonPanel> Panels { get; } = new();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source;
    }

    public class RibbonPanelSource
    {
        public string Title, Id;
        public Collection<RibbonItem> Items { get; } = new();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public class RibbonItem
    {
        public string Text, Description;
        public bool ShowText, ShowImage;
        public ImageSource Image, LargeImage;
        public RibbonItemSize Size;
    }

    public class RibbonButton : RibbonItem
    {
        public Orientation Orientation;
        public object CommandParameter;
        public ICommand CommandHandler;
    }

    public class RibbonRowPanel : RibbonItem
    {
        public bool IsTopJustified;
        public Collection<RibbonItem> Items { get; } = new();
    }

    public class RibbonRowBreak : RibbonItem
    {
    }
}
