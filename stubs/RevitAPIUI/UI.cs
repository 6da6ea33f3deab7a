// Stand-in for Revit's UI API: the command interfaces, the application and document, and dialogs printed to standard output.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded,
        Failed,
        Cancelled
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(Document document)
        {
            Application = new UIApplication(document);
        }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Document document)
        {
            ActiveUIDocument = new UIDocument(document);
        }

        public UIDocument ActiveUIDocument { get; }
        /// <summary>
        /// This is always zero here, where Revit gives the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
    }

    public enum TaskDialogResult
    {
        Close,
        Cancel,
        CommandLink1
    }

    public enum TaskDialogCommandLinkId
    {
        CommandLink1
    }

    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Cancel = 1
    }

    /// <summary>Prints the dialog; it answers Cancel where it has that button, else Close.</summary>
    public class TaskDialog
    {
        private readonly string title;
        private string links = "";

        public TaskDialog(string title)
        {
            this.title = title;
        }

        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        /// <summary>
        /// The id is dropped and the link is only printed, so Show never answers with a command
        /// link as Revit's dialog can.
        /// </summary>
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainInstruction) => links += Environment.NewLine + "  [" + mainInstruction + "]";

        public TaskDialogResult Show()
        {
            Console.WriteLine("[" + title + "] " + MainInstruction + Environment.NewLine + MainContent + links);
            return CommonButtons.HasFlag(TaskDialogCommonButtons.Cancel) ? TaskDialogResult.Cancel : TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) =>
            new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
    }
}
