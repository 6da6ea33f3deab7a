// Stand-in for Revit's API: points, lines, transforms and boxes, in feet and radians.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public XYZ() : this(0, 0, 0) { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(double k, XYZ a) => a.Multiply(k);

        public XYZ Multiply(double k) => new XYZ(X * k, Y * k, Z * k);
        public double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;
        public double DistanceTo(XYZ other) => Math.Sqrt((this - other).DotProduct(this - other));
        public bool IsZeroLength() => DistanceTo(new XYZ()) < 1e-9;

        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);

        public XYZ Normalize()
        {
            double length = DistanceTo(new XYZ());
            return length == 0 ? new XYZ() : Multiply(1 / length);
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.####}, {1:0.####}, {2:0.####})", X, Y, Z);
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double distance)
        {
            XYZPoint = point;
            Distance = distance;
        }

        public XYZ XYZPoint { get; }
        public double Distance { get; }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double GetEndParameter(int index);
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract IntersectionResult Project(XYZ point);
    }

    /// <summary>A bound line; its parameter runs from 0 at the start to its length at the end.</summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Only points less than 1e-9 feet apart are refused here, with ArgumentException;
            // Revit refuses any line shorter than its short-curve tolerance and throws its own
            // exception type.
            if (endpoint1.DistanceTo(endpoint2) < 1e-9)
                throw new ArgumentException("The points are too close to make a line.");
            return new Line(endpoint1, endpoint2);
        }

        public XYZ Direction => (end - start).Normalize();

        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;

        public override double GetEndParameter(int index) => index == 0 ? 0 : start.DistanceTo(end);

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = normalized ? parameter : parameter / start.DistanceTo(end);
            return start + t * (end - start);
        }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ along = end - start;
            double t = Math.Max(0, Math.Min(1, (point - start).DotProduct(along) / along.DotProduct(along)));
            XYZ nearest = start + t * along;
            return new IntersectionResult(nearest, nearest.DistanceTo(point));
        }

        internal Line Moved(XYZ translation) => new Line(start + translation, end + translation);
    }

    public class Transform
    {
        private readonly XYZ origin, basisX, basisY, basisZ;

        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            this.origin = origin;
            this.basisX = basisX;
            this.basisY = basisY;
            this.basisZ = basisZ;
        }

        internal static Transform Identity => new Transform(new XYZ(), new XYZ(1, 0, 0), new XYZ(0, 1, 0), XYZ.BasisZ);

        public XYZ OfPoint(XYZ point) => origin + point.X * basisX + point.Y * basisY + point.Z * basisZ;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;

        /// <summary>The smallest model-axis box around the given points.</summary>
        internal static BoundingBoxXYZ Around(params XYZ[] points)
        {
            var box = new BoundingBoxXYZ { Min = points[0], Max = points[0] };
            foreach (XYZ p in points)
            {
                box.Min = new XYZ(Math.Min(box.Min.X, p.X), Math.Min(box.Min.Y, p.Y), Math.Min(box.Min.Z, p.Z));
                box.Max = new XYZ(Math.Max(box.Max.X, p.X), Math.Max(box.Max.Y, p.Y), Math.Max(box.Max.Z, p.Z));
            }
            return box;
        }
    }
}
