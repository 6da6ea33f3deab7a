using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SELMEMEX.SelectionFilters.SelectionFiltersGen;

namespace SELMEMEX.zajednicki                                             //ime projekta je bitan deo imena - mora biti odraz strukture foldera
{
    /// <summary>
    /// Pipe picking helpers shared by the tools.
    /// </summary>
    public class Selekcija
    {
        //selektuje jednu cev i vraca je u odgovarajucem formatu - tip
        public static Pipe SelektovanaCev(Document doc, Reference selektovanaCev)
        {
            // Returns null when the referenced element is not a Pipe.
            return doc.GetElement(selektovanaCev) as Pipe;
        }

        /// <summary>
        /// Lets the user pick several elements through PipeSelectionFilter. Pressing Esc raises the
        /// Revit cancel exception to the caller.
        /// </summary>
        public static List<Pipe> SelektovanjeCevi(UIDocument uidoc, Document doc, string selectionText = "Select Pipes")
        {
            List<Pipe> cevi = new List<Pipe>();
            // The order of the returned references decides list order, which the tools treat as
            // the first and following pipes.
            var selektovanjeCevi = uidoc.Selection.PickObjects(ObjectType.Element, new PipeSelectionFilter(), selectionText);

            foreach (Reference r in selektovanjeCevi)
            {
                Pipe cev = SelektovanaCev(doc, r);
                cevi.Add(cev);
            }
            return cevi;
        }
    }
}
