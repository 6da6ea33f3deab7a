using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.TagBranch;
using System.Collections.Generic;
using System.Linq;

namespace SELMEMEX.PipeDim
{
    class PipeDimGen
    {
        /// <summary>
        /// The pipe tag types loaded in the project.
        /// </summary>
        public static List<FamilySymbol> ListaPipeTagFamilija(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_PipeTags)
                .Cast<FamilySymbol>()
                .ToList();
        }

        /// <summary>
        /// Tags the host pipe of each spot elevation above it, as the first tag of a branch is placed.
        /// A tag of the same type already on that pipe is deleted first, so each pipe keeps one.
        /// </summary>
        public static void PipeDimTagGenerator(Document doc,
                                               UIApplication uiapp,
                                               View view,
                                               List<SpotDimension> spotDimensions,
                                               FamilySymbol pipeTag,
                                               double offsetXr,
                                               double offsetYr,
                                               double offsetXl,
                                               double offsetYl)
        {
            TransactionGroup transGroup = new TransactionGroup(doc, "Pipe size tags");
            transGroup.Start();
            foreach (SpotDimension spotDimension in spotDimensions)
            {
                //cev na koju je kota postavljena
                Pipe pipe = doc.GetElement(spotDimension.References[0]) as Pipe;
                if (pipe == null) continue;

                TagBranchGen.deleteTag(doc, TagBranchGen.imaLiTag(doc, view, pipe, pipeTag));

                List<TagBranchGen.PipeTagDataDistance> pipeList = TagBranchGen.PipesTagData(doc, view, new List<Pipe> { pipe }, pipe);
                TagBranchGen.BranchTagGenerator(doc, uiapp, view, pipeList, spotDimension, pipeTag,
                                                offsetXr, offsetYr, offsetXl, offsetYl, false);
            }
            transGroup.Assimilate();
        }
    }
}
