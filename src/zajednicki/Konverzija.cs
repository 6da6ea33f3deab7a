using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SELMEMEX.zajednicki
{
    // klasa koja konvertuje/proverava unos korisnika u Revit mm DN (+verovatno sledece)
    class Konverzija
    {
        //omogucava unos u mm, konvertuje nazad u interne jedinice
        public static double ParseInputInFt(string input, Document doc)
        {
            // Parses the text in the document's length units and returns Revit internal feet. For
            // example, with millimetre units, "304.8" gives 1.0.
            double value;
            if (UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, input, out value))
                return value;
            else
                TaskDialog.Show("Error", "Wrong data format, try again.");
            // Invalid input shows an error and returns 0, so callers cannot tell bad input from a
            // true zero.
            return 0.0;
        }

        //mozda je dobar workaround za problemy sa txt na formularu, draft zanemari...
        public static string CuvajKaoTekst(string input, Document doc)
        {
            // Returns the original text when it parses, so saved values keep the user's
            // formatting; bad input becomes "0".
            double value;
            if (UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, input, out value))
                return input;
            else
                return "0";
        }

        /// <summary>
        /// Validates input only, with the same parse rules as ParseInputInFt.
        /// </summary>
        public static bool UnosDobar(string input, Document doc)
        {
            double value;
            if (UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, input, out value))
                return true;
            else
                    return false;
        }

        /// <summary>
        /// Thin wrapper with reversed argument order; it shows the same error dialog and returns 0
        /// on bad input.
        /// </summary>
        public static double KrajnjaVrednost(Document doc, string vrednost)             //Ovde se otpakuje i poziva funkcija ParseInput neka...
        {
            return Konverzija.ParseInputInFt(vrednost, doc);
        }
    }
}
