// Stand-in for Revit's UI API: ribbon types that only keep what they are given.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        internal UIControlledApplication()
        {
        }

        public void CreateRibbonTab(string tabName)
        {
        }

        /// <summary>
        /// Both names are ignored and each call gives a new, unattached panel, where Revit adds the
        /// panel under the named tab.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => new RibbonPanel();
    }

    public class RibbonPanel
    {
        internal RibbonPanel()
        {
        }

        public RibbonItem AddItem(PushButtonData itemData) => new PushButton(itemData);
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public ImageSource LargeImage { get; set; }
        public ImageSource ToolTipImage { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    public class RibbonItem
    {
        internal RibbonItem()
        {
        }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data)
        {
            Data = data;
        }

        internal PushButtonData Data { get; }
        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;
    }

    public enum ContextualHelpType
    {
        Url
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }
}
