// Stand-in for Revit's API: a straight pipe whose parameters are read from and written to its centreline.
using System;

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Element
    {
        private readonly LocationCurve location;
        private readonly string description;
        private Level level;

        /// <summary>
        /// Revit makes pipes through Pipe.Create; this constructor takes the line, diameter and
        /// system type name directly.
        /// </summary>
        public Pipe(Document document, Level level, Line line, double diameter, string systemTypeName, string description)
            : base(document, BuiltInCategory.OST_PipeCurves, systemTypeName)
        {
            this.level = level;
            this.description = description;
            location = new LocationCurve(this, line);
            Diameter = diameter;
            Name = "Pipe";
        }

        public double Diameter { get; }
        public override Location Location => location;

        /// <summary>The centreline's middle elevation above the reference level.</summary>
        private double Offset
        {
            get => (location.Curve.GetEndPoint(0).Z + location.Curve.GetEndPoint(1).Z) / 2 - level.Elevation;
            set => MoveBy(new XYZ(0, 0, value - Offset));
        }

        public override Parameter get_Parameter(BuiltInParameter parameterId)
        {
            switch (parameterId)
            {
                case BuiltInParameter.RBS_OFFSET_PARAM:
                    return new Parameter(this, () => Offset, v => Offset = (double)v);
                case BuiltInParameter.RBS_PIPE_TOP_ELEVATION:
                    return new Parameter(this, () => Offset + Diameter / 2, v => Offset = (double)v - Diameter / 2);
                case BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION:
                    return new Parameter(this, () => Offset - Diameter / 2, v => Offset = (double)v + Diameter / 2);
                case BuiltInParameter.RBS_START_LEVEL_PARAM:
                    // A new reference level keeps the pipe where it is; only its offset changes.
                    return new Parameter(this, () => level.Id, v => level = Document.GetElement((ElementId)v) as Level
                                                                        ?? throw new ArgumentException("The id is not a level."));
                // This parameter is read-only here, while Revit lets the diameter parameter be
                // set.
                case BuiltInParameter.RBS_PIPE_DIAMETER_PARAM:
                    return new Parameter(this, () => Diameter);
                case BuiltInParameter.ALL_MODEL_DESCRIPTION:
                    return new Parameter(this, () => description);
                default:
                    return base.get_Parameter(parameterId);
            }
        }

        internal override void MoveBy(XYZ translation) => location.Curve = ((Line)location.Curve).Moved(translation);
    }
}
