// The start here: does Revit's part for one command of the add-in on a small model in the Revit stand-in.
// Usage: mono RevitHost.exe <full command class name>; picks are typed on standard input as element ids,
// an empty line cancels (as Esc does in Revit).
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Exactly one argument, the full name of the command class, is accepted; anything else
            // prints the usage and exits with code 2, as does a class that cannot be found.
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: RevitHost <command class>, e.g. SELMEMEX.IsolateBySystemType.IsolateBySysTypeTool");
                return 2;
            }
            // The model is built and printed before the command runs, so the before and after
            // listings can be compared element by element.
            Document doc = BuildModel();
            Print(doc, "before");

            // As Revit does for a button: the class is created from the add-in's assembly by its full name.
            var command = Assembly.Load("SELMEMEX").CreateInstance(args[0]) as IExternalCommand;
            // CreateInstance gives null when the assembly has no type of that name, and the as
            // cast gives null when the type is not an IExternalCommand, so both cases end here.
            if (command == null)
            {
                Console.WriteLine("No command class " + args[0] + " in SELMEMEX.");
                return 2;
            }
            try
            {
                string message = "";
                // The command gets an empty element set and an empty message, and the message is
                // printed only if the command wrote one, as the commands do with an exception's
                // text before returning Failed.
                Result result = command.Execute(new ExternalCommandData(doc), ref message, new ElementSet());
                Console.WriteLine("Result: " + result + (message == "" ? "" : ", message: " + message));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // As in Revit, a pick cancelled inside a command that does not catch it cancels the command.
                Console.WriteLine("Result: Cancelled");
            }
            catch (Exception ex)
            {
                // A command that opens a WPF dialog cannot run under Mono, which has no WPF.
                Console.WriteLine("The command could not run here: " + ex.GetType().Name + ": " + ex.Message);
            }
            // The model is printed again even after a cancel or an exception, so any changes a
            // command made before it stopped still show.
            Print(doc, "after");
            return 0;
        }

        /// <summary>
        /// Builds the model in feet: a level, a 1:50 plan as active view, three pipes on two
        /// systems, a fitting and an insulation element per system, a detail line owned by the
        /// plan, a section, a spot elevation on the first pipe and a pipe tag family.
        /// </summary>
        static Document BuildModel()
        {
            // Converts millimetres to feet, the internal length unit: 80 * mm is 80 / 304.8, about
            // 0.2625 feet.
            const double mm = 1 / 304.8;
            var doc = new Document();
            var level = new Level(doc, "Level 1", 0);
            // Tag boxes grow with this scale: the family text below, 0.02 by 0.008 feet on paper,
            // covers 1 by 0.4 feet of the model at 1:50.
            doc.ActiveView = new ViewPlan(doc, level) { Scale = 50 };
            new Pipe(doc, level, Line.CreateBound(new XYZ(0, 0, 9), new XYZ(30, 0, 9)), 80 * mm, "CW", "CW");
            new Pipe(doc, level, Line.CreateBound(new XYZ(0, 3, 10), new XYZ(30, 3, 10)), 50 * mm, "HW", "HW");
            new Pipe(doc, level, Line.CreateBound(new XYZ(0, 6, 9.5), new XYZ(20, 16, 9.5)), 40 * mm, "HW", "HW");
            new Element(doc, BuiltInCategory.OST_PipeFitting, "CW");
            new Element(doc, BuiltInCategory.OST_PipeFitting, "HW");
            new Element(doc, BuiltInCategory.OST_PipeInsulations, "CW");
            new Element(doc, BuiltInCategory.OST_PipeInsulations, "HW");
            new DetailLine(doc, doc.ActiveView, Line.CreateBound(new XYZ(0, -5, 0), new XYZ(10, -10, 0)));
            new ViewSection(doc, new XYZ(15, -8, 8), new XYZ(1, 0, 0));
            // The collector keeps creation order, so First gives the CW pipe, and the spot
            // elevation references it.
            Element cw = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).First();
            new SpotDimension(doc, doc.ActiveView, cw, new XYZ(15, 0, 9), new XYZ(16, 1, 9), new XYZ(18, 1, 9));
            var family = new Family(doc, "Pipe Size Tag");
            // The text goes into the family's own document, which EditFamily returns, and tag
            // boxes are sized from it.
            new TextElement(doc.EditFamily(family), 0.02, 0.008);
            // This is the only pipe tag type in the model, so every tag a command creates starts
            // with it.
            new FamilySymbol(doc, family, "Pipe Size Tag");
            return doc;
        }

        static void Print(Document doc, string when)
        {
            Console.WriteLine("--- model " + when + " ---");
            foreach (Element e in new FilteredElementCollector(doc))
            {
                string line = e.Id + " " + e.GetType().Name + " " + e.Category?.BuiltInCategory + " " + e.Name;
                // Only elements created with a system type name return this parameter; all others
                // give null and add nothing.
                Parameter system = e.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                if (system != null) line += ", system " + system.AsValueString();
                if (e is Pipe || e is DetailLine)
                {
                    Curve curve = ((LocationCurve)e.Location).Curve;
                    line += ", from " + curve.GetEndPoint(0) + " to " + curve.GetEndPoint(1);
                }
                // Heights are printed through AsValueString, so they appear in millimetres, and
                // the level appears by its name.
                if (e is Pipe)
                    line += ", level " + e.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsValueString() +
                            ", offset " + e.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsValueString() +
                            " mm, top " + e.get_Parameter(BuiltInParameter.RBS_PIPE_TOP_ELEVATION).AsValueString() +
                            " mm, bottom " + e.get_Parameter(BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION).AsValueString() + " mm";
                if (e is ViewSection section)
                    line += ", origin " + section.Origin + ", right direction " + section.RightDirection;
                if (e is IndependentTag tag)
                    line += ", head " + tag.TagHeadPosition + ", on " + string.Join(" ", tag.GetTaggedLocalElementIds());
                Console.WriteLine(line);
            }

            View view = doc.ActiveView;
            // The isolated elements are listed only while the temporary hide/isolate mode is
            // active; otherwise the line reads none.
            bool isolating = view.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryHideIsolate);
            Console.WriteLine("active view " + view.Id + ": isolated " + (isolating
                ? string.Join(" ", new FilteredElementCollector(doc).Where(e => view.IsElementVisibleInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate, e.Id)).Select(e => e.Id))
                : "none"));
            // Every BuiltInCategory value is turned into a category id and checked against the
            // view, so only hidden categories are listed.
            Console.WriteLine("  hidden categories: " + string.Join(" ", Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>()
                .Where(c => view.GetCategoryHidden(new ElementId(c)))) +
                "; temporary view properties: " + view.GetTemporaryViewPropertiesId());
        }
    }
}
