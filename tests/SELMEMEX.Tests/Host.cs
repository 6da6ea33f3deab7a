using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Xunit;

// Picks are read from standard input, which the tests set, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELMEMEX.Tests
{
    /// <summary>Does Revit's part for the tests: a plan on a level, pipes and tag types, picks on standard input.</summary>
    internal class Host
    {
        public const double Mm = 1 / 304.8;

        public readonly Document Doc = new Document();
        public readonly Level Level;
        public readonly ViewPlan Plan;
        private StringWriter printed = new StringWriter();

        public Host()
        {
            Level = new Level(Doc, "Level 1", 0);
            Plan = new ViewPlan(Doc, Level) { Scale = 50 };
            Doc.ActiveView = Plan;
        }

        public string Printed => printed.ToString();

        public Pipe Pipe(double x0, double y0, double x1, double y1, double z = 9, double diameterMm = 50, string system = "CW", Level level = null) =>
            new Pipe(Doc, level ?? Level, Line.CreateBound(new XYZ(x0, y0, z), new XYZ(x1, y1, z)), diameterMm * Mm, system, system);

        /// <summary>A tag family and its one type, whose text is the given size on paper.</summary>
        public FamilySymbol TagType(string name, double width = 0.02, double height = 0.008)
        {
            var family = new Family(Doc, name + " family");
            new TextElement(Doc.EditFamily(family), width, height);
            return new FamilySymbol(Doc, family, name);
        }

        /// <summary>The lines the user will type at the picks; what is printed from now on is kept.</summary>
        public void Type(params object[] picks)
        {
            Console.SetIn(new StringReader(string.Join("\n", picks.Select(p => p is Element e ? e.Id.ToString() : p.ToString())) + "\n"));
            printed = new StringWriter();
            Console.SetOut(printed);
        }

        public Result Run(IExternalCommand command, out string message, params object[] picks)
        {
            Type(picks);
            message = "";
            return command.Execute(new ExternalCommandData(Doc), ref message, new ElementSet());
        }

        public static XYZ Start(Element curveElement) => ((LocationCurve)curveElement.Location).Curve.GetEndPoint(0);

        public static IndependentTag[] Tags(Pipe pipe) =>
            pipe.GetDependentElements(new ElementClassFilter(typeof(IndependentTag))).Select(id => (IndependentTag)pipe.Document.GetElement(id)).ToArray();
    }
}
