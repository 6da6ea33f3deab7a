/*
 * Matches the height of chosen pipes to a reference pipe. The user picks one pipe, its start level
 * is read, and a dialog is opened with the pipe and the level; the choice of top, centerline or
 * bottom and the rest of the work happen in that dialog. A cancelled pick returns Cancelled, and
 * any other exception returns Failed with its text as the message.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SELMEMEX.SelectionFilters.SelectionFiltersGen;
using SELMEMEX.zajednicki;

namespace SELMEMEX.MatchPipeElevation
{
    [Transaction(TransactionMode.Manual)]
    class MachPipeElevTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            View view = doc.ActiveView;
            try
            {
                // referentna cev: njena visina i nivo se prenose na ostale cevi
                Reference pipeRef = uidoc.Selection.PickObject(ObjectType.Element, new PipeSelectionFilter(), "Select reference pipe");
                Pipe referencePipe = Selekcija.SelektovanaCev(doc, pipeRef);
                // The level id is passed through the window to the alignment methods together with
                // the chosen height.
                ElementId levelId = referencePipe.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();

                // The dialog picks the pipes to change once the user chooses top, centerline or bottom.
                MatchPipeElWindow window = new MatchPipeElWindow(uiapp, uidoc, doc, view, referencePipe, levelId);
                window.ShowDialog();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
