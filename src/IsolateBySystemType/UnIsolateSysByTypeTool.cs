/*
 * Revit command that ends temporary hide/isolate mode in the active view, the state
 * IsolateBySysTypeTool creates, or tells the user that nothing is isolated.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace SELMEMEX.IsolateBySystemType
{
    //TransationMode.ReadOnly to only select element without doing any modification to model,
    //TransationMode.Manual if we want to do any modification
    [Transaction(TransactionMode.Manual)]
    class UnIsolateSysByTypeTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //get main application,document and application for easier code writing
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            View activeView = doc.ActiveView;

            //unisolacija svih elemenata
            try
            {
                using (Transaction trans = new Transaction(doc, "Unisolate by System Type"))
                {
                    // The check covers any temporary hide or isolate in the view, not only one
                    // made by system type, and deactivating the mode clears all of them.
                    if (activeView.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryHideIsolate))
                    {
                        trans.Start();
                        activeView.TemporaryViewModes.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
                        trans.Commit();
                    }
                    else
                    {
                        // The transaction is never started on this path, so leaving the using
                        // block changes nothing; Cancelled marks that no work was done.
                        TaskDialog.Show("Info", "Isolate by System is not active.");
                        return Result.Cancelled;
                    }

                }
            }
            catch (System.Exception ex)
            {
                // The exception text is passed back to Revit through message.
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
