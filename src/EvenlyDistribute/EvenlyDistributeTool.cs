using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SELMEMEX.zajednicki;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMEMEX.EvenlyDistribute
{
    [Transaction(TransactionMode.Manual)]
    internal class EvenlyDistributeTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication app = commandData.Application;
            Document doc = app.ActiveUIDocument.Document;
            UIDocument uidoc = app.ActiveUIDocument;
            View activeView = doc.ActiveView;
            try
            {
                // Only plan, drafting and section views are accepted. The other tools use the view
                // type to pick which coordinates to flatten.
                if (!(activeView is ViewPlan) && !(activeView is ViewDrafting) && !(activeView is ViewSection))
                {
                    TaskDialog.Show("Error", "You can use this command only in 2D view (Plan View or Section View).");
                    return Result.Cancelled;
                }

                string storedValue = "0"; // If there's no stored value we use this one

                // Pick a Pipe that will be referent in distributing other pipes
                // Pipe that stays in place

                Selection sel = uidoc.Selection;
                // Cancelling this pick throws an exception, which the catch below reports as a
                // cancelled command.
                Reference pipeRef = sel.PickObject(ObjectType.Element, new SelectionFilters.SelectionFiltersGen.PipeSelectionFilter(), "Select pipe that will keep position");
                Pipe refPipe = doc.GetElement(pipeRef) as Pipe;
                // Selection of Pipes to be distributed evenly
                List<Pipe> selectedPipes = zajednicki.Selekcija.SelektovanjeCevi(uidoc, doc, "Select Pipes");
                // Window that takes the distance and moves the pipes
                EvenlyDistributeWindow window = new EvenlyDistributeWindow(app, uidoc, doc, activeView, selectedPipes, refPipe);

                // Retrieve our data from Revit document
                var schema = Schema.Lookup(zajednicki.ExtStorage.EvenlyDistDataGuid);

                // Check so there's no null return from revit
                if (schema != null)
                {
                    // Revit storage for data
                    Entity loadEntity = doc.ProjectInformation.GetEntity(schema);

                    // Load the stored value into the text box
                    if (loadEntity.IsValid())
                    {
                        // The value is stored as the raw text the user entered, not as a converted
                        // length, so it is read back exactly as it was typed.
                        storedValue = loadEntity.Get<string>("evenlyDist").ToString();
                        window.evenDistance.Text = storedValue;
                    }
                }

                // Select the whole text for ease of overwriting with a new value
                window.evenDistance.SelectAll();
                // Load the window.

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
