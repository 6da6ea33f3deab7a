/*
 * Revit command that temporarily isolates, in the active view, every piping-related element that
 * shares a piping system type with pipes the user picks. First the picked pipes are reduced to a
 * list of distinct system-type names. Then all non-type elements of the listed categories in the
 * active view are compared against that list by display string, and the matching ids are isolated
 * in one transaction. The isolation is temporary view state, which UnIsolateSysByTypeTool clears.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace SELMEMEX.IsolateBySystemType
{
    //TransationMode.ReadOnly to only select element without doing any modification to model,
    //TransationMode.Manual if we want to do any modification
    [Transaction(TransactionMode.Manual)]

    class IsolateBySysTypeTool : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //get main application,document and application for easier code writing
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            View activeView = doc.ActiveView;

            //declare tupe string empty list
            List<string> sysTypeList = new List<string>();
            //list of selected pipes
            List<Pipe> selectedPipes = Selekcija.SelektovanjeCevi(uidoc, doc, "Select reference pipes");
            //provera da li fali neki system type u refernced pipes
            foreach (Pipe refPipe in selectedPipes)
            {
                // The key is the display string of the system type parameter, so the matching
                // below is by name, not by ElementId.
                string systemType = refPipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsValueString();
                // Skips names already collected, so each system type appears only once and an
                // element can match at most one entry in the inner loop below.
                bool isDuplicate = sysTypeList.Any(s => s == systemType);
                if (!isDuplicate)
                {
                    sysTypeList.Add(systemType);
                }
            }

            // Pipes, fittings, accessories, fixtures, equipment, hangers, sprinklers and
            // insulation are all candidates, but only those that carry a system type value can
            // match.
            List<BuiltInCategory> categories = new List<BuiltInCategory>
            {
                BuiltInCategory.OST_PipeCurves,
                BuiltInCategory.OST_PipeFitting,
                BuiltInCategory.OST_PipeAccessory,
                BuiltInCategory.OST_PlumbingFixtures,
                BuiltInCategory.OST_MechanicalEquipment,
                BuiltInCategory.OST_FabricationHangers,
                BuiltInCategory.OST_Sprinklers,
                BuiltInCategory.OST_PipeInsulations
            };

            ElementMulticategoryFilter filter = new ElementMulticategoryFilter(categories);

            // Passing activeView.Id limits the collector to elements in the active view, and
            // WhereElementIsNotElementType drops type definitions.
            ICollection<Element> selectedFMAColection = new FilteredElementCollector(doc, activeView.Id).WherePasses(filter).WhereElementIsNotElementType().ToElements();

            List<ElementId> elementsToIsolate = new List<ElementId>();
            foreach (Element element in selectedFMAColection)
            {
                foreach (string systemType in sysTypeList)
                {
                    // Elements without the system type parameter, or whose value has no display
                    // string, are skipped rather than compared.
                    if (element is null) continue;
                    if (element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM) is null) continue;
                    if (element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsValueString() is null) continue;
                    
                    if (element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsValueString() == systemType)
                    {
                        // For example, picking two pipes of types A and B gives the list [A, B]; a
                        // fitting of type B in the view matches only the second entry and is added
                        // once.
                        elementsToIsolate.Add(element.Id);
                    }
                }
            }
            //isolacija elemenata koji sadrze system type iz reference piplinova
            try
            {
                // Changing temporary isolation needs an open transaction, which is why the command
                // uses manual transaction mode.
                using (Transaction trans = new Transaction(doc, "Isolate by System Type"))
                {
                    trans.Start();
                    activeView.IsolateElementsTemporary(elementsToIsolate);
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // The exception text is handed back through message, and the command reports
                // failure.
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
