/*
 * Opens the pipe tag dialog for the active view. It rejects views other than plan and section
 * views, gathers the view's spot elevations, fills the tag type list, and prefills the offsets and
 * the tag choice from values stored on the project information by earlier runs. The window's own
 * button does the tagging; this command returns Failed with the exception text only when the setup
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;

namespace SELMEMEX.PipeDim
{
    [Transaction(TransactionMode.Manual)]
    class PipeDimTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //REVIT
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            UIDocument uidoc = uiApp.ActiveUIDocument;
            View view = doc.ActiveView;

            // Tag placement uses the view's crop and right direction, so only plan and section
            // views are accepted.
            if (!(view is ViewPlan) && !(view is ViewSection))
            {
                // The error is shown here, and the command ends as Cancelled without opening the
                // window.
                TaskDialog.Show("Error", "You can use this command only in Plan View or Section View.");
                return Result.Cancelled;
            }

            try
            {
                // sve kote visine u aktivnom pogledu
                List<SpotDimension> spotDimensions = new FilteredElementCollector(doc, view.Id)
                    .OfCategory(BuiltInCategory.OST_SpotElevations)
                    .WhereElementIsNotElementType()
                    .Cast<SpotDimension>()
                    .ToList();

                PipeDimWindow pipeDimWindow = new PipeDimWindow(uiApp, uidoc, doc, view, spotDimensions);

                //COMBO SELECTION FOR PIPE TAG
                List<FamilySymbol> pipeTypeNames = PipeDimGen.ListaPipeTagFamilija(doc);
                pipeDimWindow.pipeTag.ItemsSource = pipeTypeNames;
                pipeDimWindow.pipeTag.DisplayMemberPath = "Name";

                #region Filling from extensible storage on Project Information
                Autodesk.Revit.DB.ExtensibleStorage.Schema schema =
                    Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(ExtStorage.PipeDimChemaGuid);
                // Lookup gives null when no schema with that GUID exists, as before the first
                // save, and the fields then stay empty.
                if (schema != null)
                {
                    var entityLs = doc.ProjectInformation.GetEntity(schema);
                    // An invalid entity means the project information holds no stored values, so
                    // the fields stay empty here too.
                    if (entityLs.IsValid())
                    {
                        pipeDimWindow.leftxoffset.Text = entityLs.Get<string>("OffsetXl");
                        pipeDimWindow.leftyoffset.Text = entityLs.Get<string>("OffsetYl");
                        pipeDimWindow.rightxoffset.Text = entityLs.Get<string>("OffsetXr");
                        pipeDimWindow.rightyoffset.Text = entityLs.Get<string>("OffsetYr");

                        string tagName = entityLs.Get<string>("TagField");
                        // With no SelectedValuePath, SelectedValue is the item itself, so the
                        // matching FamilySymbol is selected; a stored name with no loaded type
                        // gives null and leaves nothing selected.
                        pipeDimWindow.pipeTag.SelectedValue = pipeTypeNames.FirstOrDefault(f => f.Name == tagName);
                    }
                }
                #endregion

                pipeDimWindow.ShowDialog();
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
