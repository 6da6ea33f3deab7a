/*
 * Revit command that flips pipe insulation visibility in the active view through temporary view
 * properties, so the view's own saved settings stay untouched. When the view is not in that mode,
 * the command enters it with the view itself as template and inverts the insulation category's
 * hidden state. When the mode is already on, it only turns the mode off, which restores the
 * original visibility. Running it twice therefore shows or hides insulation and then returns to
 * the saved state.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace SELMEMEX.TogleShowInsulation
{
    //TransationMode.ReadOnly to only select element without doing any modification to model,
    //TransationMode.Manual if we want to do any modification
    [Transaction(TransactionMode.Manual)]

    class TogleShowInsulationTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //get main application,document and application for easier code writing
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            View activeView = doc.ActiveView;

            try
            {
                bool isHidden = false;
                bool isTHI = false;
                // The id equals the view's own id only when temporary view properties were enabled
                // with this view as template, as this command does below, and that is taken to
                // mean an earlier run is still in effect.
                ElementId temporaryViewId = activeView.GetTemporaryViewPropertiesId();
                if (temporaryViewId == activeView.Id)
                {
                    isTHI = true;
                }
                else
                {
                    isTHI = false;
                }
                if (isTHI == false)
                {
                    BuiltInCategory category = BuiltInCategory.OST_PipeInsulations;
                    ElementId categoryId = new ElementId(category);
                    // Read before temporary mode is entered, so the value reflects the view's
                    // saved setting.
                    isHidden = activeView.GetCategoryHidden(categoryId);

                    if (isHidden == true)
                    {
                        using (Transaction trans = new Transaction(doc, "Show pipe insulation"))
                        {
                            trans.Start();
                            if (isTHI == false)
                            {
                                // Entering the mode before SetCategoryHidden makes the visibility
                                // change temporary, and disabling the mode later discards it.
                                activeView.EnableTemporaryViewPropertiesMode(activeView.Id);
                            }
                            activeView.SetCategoryHidden(categoryId, false);
                            trans.Commit();
                        }

                    }
                    else
                    {
                        using (Transaction trans = new Transaction(doc, "Hide pipe insulation"))
                        {
                            trans.Start();
                            if (isTHI == false)
                            {
                                activeView.EnableTemporaryViewPropertiesMode(activeView.Id);
                            }
                            activeView.SetCategoryHidden(categoryId, true);
                            trans.Commit();
                        }

                    }
                }
                else
                {
                    using (Transaction trans = new Transaction(doc, "Reset THI"))
                    {
                        trans.Start();
                        // Leaves temporary view properties, which brings back the category
                        // visibility from before the first run.
                        activeView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties);
                        trans.Commit();
                    }

                }


            }
            catch (System.Exception ex)
            {
                // The exception text is passed back to Revit through message, and the command
                // reports failure.
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
