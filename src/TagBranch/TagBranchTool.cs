/*
 * Runs the branch tagging command. It checks that the active view is a plan or section, then asks
 * the user to pick a spot elevation and the pipes. The spot elevation's first reference gives the
 * reference pipe. It fills the tag options window with the pipe tag types and with settings stored
 * in two extensible storage entities on Project Information, then shows that window modally.
 * Cancelling a pick returns Cancelled, and any other exception returns Failed with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SELMEMEX.zajednicki;
using SELMEMEX.SelectionFilters;

namespace SELMEMEX.TagBranch
{
    /// <summary>
    /// Manual mode means the command itself starts any transactions it needs.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    class TagBranchTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //REVIT
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            UIDocument uidoc = uiApp.ActiveUIDocument;
            View view = doc.ActiveView;

            // Views that are neither ViewPlan nor ViewSection are rejected before any picking
            // starts.
            if(!(view is ViewPlan) && !(view is ViewSection))
            {
                TaskDialog.Show("Error", "You can use this command only in Plan View or Section View.");
                return Result.Cancelled;
            }

            #region Defaults for values stored in Project Information
            // These defaults are shown only when no stored settings are found.
            string tagOffsetXl = "0";
            string tagOffsetYl = "0";
            string tagOffsetXr = "0";
            string tagOffsetYr = "0";
            string verticalOffset = "0";
            bool reverse = false;
            #endregion

            string tagName = null;

            try
            {
                //Filters
                Selection sel = uidoc.Selection;
                // The filter limits the pick to spot dimensions.
                Reference spotElevRef = sel.PickObject(ObjectType.Element,
                     new SelectionFilters.SelectionFiltersGen.SpotDimensionFilter(), "Select Spot Elevation Dimension on branch");
                SpotDimension spotDimension = doc.GetElement(spotElevRef) as SpotDimension;

                List<Pipe> pipes = Selekcija.SelektovanjeCevi(uidoc, doc, "Select Pipes");

                // izabrana cev na koju je glava postavljena
                Reference spotDimensionHost = spotDimension.References[0];
                // The spot elevation's first reference is resolved to the pipe it sits on, which
                // becomes the reference for distance ranking.
                Pipe referencePipe = Selekcija.SelektovanaCev(doc, spotDimensionHost);                

                TagBranchWindow tagBranchWindow = new TagBranchWindow(uiApp, uidoc, doc, view, pipes, referencePipe, spotDimension);

                //COMBO SELECTION FOR PIPE TAG
                List<FamilySymbol> pipeTypeNames = PipeDim.PipeDimGen.ListaPipeTagFamilija(doc);
                // Fills the tag type combo box, showing each FamilySymbol's Name.
                tagBranchWindow.pipeTag.ItemsSource = pipeTypeNames;
                tagBranchWindow.pipeTag.DisplayMemberPath = "Name";

                #region Filling from extensible storage on Project Information
                Autodesk.Revit.DB.ExtensibleStorage.Schema schema =
                    Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(ExtStorage.PipeDimChemaGuid);
                if (schema != null)
                {
                    var entityLs = doc.ProjectInformation.GetEntity(schema);
                    // The stored offsets and tag name are copied to the window only when the
                    // entity exists on Project Information.
                    if (entityLs.IsValid())
                    {
                        tagOffsetXl = entityLs.Get<string>("OffsetXl");
                        tagOffsetYl = entityLs.Get<string>("OffsetYl");

                        tagOffsetXr = entityLs.Get<string>("OffsetXr");
                        tagOffsetYr= entityLs.Get<string>("OffsetYr");

                        tagName= entityLs.Get<string>("TagField");

                        tagBranchWindow.leftxoffset.Text = tagOffsetXl;
                        tagBranchWindow.leftyoffset.Text = tagOffsetYl;

                        tagBranchWindow.rightxoffset.Text = tagOffsetXr;
                        tagBranchWindow.rightyoffset.Text = tagOffsetYr;

                        if (!(tagName is null))
                        {
                            // Preselects the stored tag type by name; if no type has that name,
                            // FirstOrDefault gives null and nothing is selected.
                            var depPipeTag = pipeTypeNames.FirstOrDefault(f => f.Name == tagName);
                            tagBranchWindow.pipeTag.SelectedValue = depPipeTag;
                        }
                    }
                }

                // The second schema holds the vertical gap between tags and the reverse-order
                // flag.
                Autodesk.Revit.DB.ExtensibleStorage.Schema schema2 =
                    Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(ExtStorage.BranchTagDataGuid);
                if (schema2 != null)
                {
                    var entityLs = doc.ProjectInformation.GetEntity(schema2);
                    if (entityLs.IsValid())
                    {
                        verticalOffset = entityLs.Get<string>("VerticalOffset");
                        reverse = entityLs.Get<bool>("Reverse");

                        tagBranchWindow.verticaloffset.Text = verticalOffset;
                        tagBranchWindow.reverseOrder.IsChecked = reverse;
                    }
                }
                #endregion

                // Blocks until the user closes the window.
                tagBranchWindow.ShowDialog();

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Revit throws this when the user cancels a pick, for example by pressing Esc.
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // Any other error is reported back to Revit through message.
                message = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
