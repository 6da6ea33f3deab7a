/*
 * Revit command that shows a fixed disclaimer and a support link in a task dialog and always
 * reports success, without reading or changing the model.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SELMEMEX.Help
{
    [Transaction(TransactionMode.Manual)]
    class Help : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TaskDialog taskDialog = new TaskDialog("Help");
            taskDialog.MainInstruction = "Disclaimer\r\n" +
                                "\r\n" +
                                "This software add-in is provided by BIM-IT as a productivity tool for Autodesk Revit.\r\n" +
                                "While every effort has been made to ensure reliable and accurate behavior, users are responsible for reviewing and validating the results produced by the application before using them in production projects.\r\n" +
                                "\r\n"
                                + "BIM-IT is committed to providing user support and ongoing improvements for this application.\r\n" +
                                "For support, licensing inquiries, instructions, and downloads, please visit:";
            // The link goes in MainContent as an HTML anchor, kept separate from the disclaimer
            // text in MainInstruction.
            taskDialog.MainContent = "<a href=\"https://bim-it.example\">www.bim-it.example</a>";
            taskDialog.Show();
            // Returned however the dialog is closed, because the result of Show is ignored.
            return Result.Succeeded;
        }
        
    }
}
