/*
 * Moves pipes so they sit at equal steps on both sides of a reference pipe that stays in place.
 * MovePipesData finds each other pipe's closest approach to samples along the reference centerline
 * and keeps both points of that approach, raw and flattened to plan or view plane, nearest pipe
 * first. ProveraOrjentacije then sorts each pipe into a right or left group with IsItRight in a
 * floor plan or IsRightOfInSection otherwise. PomeranjeCevi moves the nth pipe of each group along
 * its flattened approach line to n times the chosen distance, all in one transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SELMEMEX.zajednicki;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMEMEX.EvenlyDistribute
{
    class EvenlyDistributeGen
    {
        /// <summary>
        /// Per-pipe result of MovePipesData: closest distance, the reference-side (start) and
        /// pipe-side (end) points as measured (orig) and flattened (move), and the translation
        /// later written to finalMovePoint.
        /// </summary>
        public class PipeAndDistance
        {
            public Pipe pipe { get; set; }
            public string abbrevation { get; set; }
            public string diameter { get; set; }
            public double shortestDistance { get; set; }
            public XYZ startMovePoint { get; set; }
            public XYZ endMovePoint { get; set; }
            public XYZ origStartPoint { get; set; }
            public XYZ origEndPoint { get; set;}

            public XYZ finalMovePoint { get; set; }

            public PipeAndDistance() { }
        }
        /// <summary>
        /// One sample: distance from a point on the reference centerline to its projection on the
        /// other pipe, with both points raw and flattened.
        /// </summary>
        public class DistAndMovePoint
        {
            public double distance { get; set; }
            public XYZ startMovePoint { get; set; }
            public XYZ endMovePoint { get; set; }
            public XYZ origStartPoint { get; set; }
            public XYZ origEndPoint { get; set; }
            public DistAndMovePoint() { }
        }
        public static void EvenlyDistribute(Document doc, View view, List<Pipe> selectedPipes, Pipe referentPipe, double distance)
        {
            List<PipeAndDistance> cevi = MovePipesData(doc, view, selectedPipes, referentPipe);
            PipeAndDistance refG = cevi.Last();
            List<PipeAndDistance> grupaDesno = new List<PipeAndDistance>();
            List<PipeAndDistance> grupaLevo = new List<PipeAndDistance>();
            // Any pipe that tests false lands in the left group. That includes one within the
            // 0.001 tolerance of the reference line and, in a section, one more than 0.1 deep
            // along the view direction, so those are still moved.
            foreach (PipeAndDistance cev in cevi)
            {
                PipeAndDistance right = ProveraOrjentacije(view, cev, referentPipe);
                if (right != null)
                {
                    grupaDesno.Add(right);
                }
                else
                {
                    grupaLevo.Add(cev);
                }
            }

            // Input is already nearest first and OrderBy is stable, so order is kept; a pipe's
            // position here sets which multiple of the distance it gets.
            grupaDesno = grupaDesno.OrderBy(item => item.shortestDistance).ToList();
            grupaLevo = grupaLevo.OrderBy(item => item.shortestDistance).ToList();

            PomeranjeCevi(doc, grupaDesno, grupaLevo, distance);

        }
        public static List<PipeAndDistance> MovePipesData(Document doc, View view, List<Pipe> pipes, Pipe referencePipe)
        {
            List<PipeAndDistance> PipeList = new List<PipeAndDistance>();
            
            Curve refPipeCL = GetPipeCenterline(referencePipe);
            foreach (Pipe pipe in pipes)
            {
                // The reference is skipped even when it was also selected, so it never moves.
                if (pipe.Id != referencePipe.Id)
                {
                    PipeAndDistance cev = new PipeAndDistance();
                    List <DistAndMovePoint> DistAndMovePoints = new List <DistAndMovePoint>();
                    // Only the FloorPlan type flattens by dropping Z; every other view type,
                    // including other plans and drafting views, takes the projection branch.
                    if (view.ViewType == ViewType.FloorPlan)
                    {
                        // Adding 0.1 in doubles leaves i at about 0.9999999999999999 after ten
                        // steps, so the loop takes 11 normalized samples, the last almost at the
                        // reference's end.
                        for (double i = 0; i < 1; i += 0.1)
                        {
                            DistAndMovePoint pointDist = new DistAndMovePoint();
                            XYZ point1 = refPipeCL.Evaluate(i, true);
                            Curve cevCL = GetPipeCenterline(pipe);
                            // Project returns the nearest point on the other centerline and its 3D
                            // distance, so height differences count toward the ranking though the
                            // move points drop Z.
                            IntersectionResult intRes = cevCL.Project(point1);
                            double shortestDistance = intRes.Distance;
                            XYZ point1Flat = new XYZ(point1.X, point1.Y, 0);
                            XYZ point2 = intRes.XYZPoint;
                            XYZ point2Flat = new XYZ(point2.X, point2.Y, 0);
                            pointDist.distance = shortestDistance;
                            pointDist.startMovePoint = point1Flat;
                            pointDist.endMovePoint = point2Flat;

                            pointDist.origStartPoint = point1;
                            pointDist.origEndPoint = point2;
                            DistAndMovePoints.Add(pointDist);
                        }
                    }
                    else
                    {
                        for (double i = 0; i < 1; i += 0.1)
                        {
                            DistAndMovePoint pointDist = new DistAndMovePoint();
                            XYZ point1 = refPipeCL.Evaluate(i, true);
                            Curve cevCL = GetPipeCenterline(pipe);
                            IntersectionResult intRes = cevCL.Project(point1);
                            double shortestDistance = intRes.Distance;
                            // In a section both points are projected onto the view plane, so the
                            // move stays in that plane, across or up the view.
                            XYZ point1Flat = point1 - point1.DotProduct(view.ViewDirection) * view.ViewDirection;
                            XYZ point2 = intRes.XYZPoint;
                            XYZ point2Flat = point2 - point2.DotProduct(view.ViewDirection) * view.ViewDirection;
                            pointDist.distance = shortestDistance;
                            pointDist.startMovePoint = point1Flat;
                            pointDist.endMovePoint = point2Flat;

                            pointDist.origStartPoint = point1;
                            pointDist.origEndPoint = point2;
                            DistAndMovePoints.Add(pointDist);
                        }
                    }
                    // The smallest distance wins; on ties the earlier sample is kept because
                    // OrderBy is stable.
                    DistAndMovePoint closest = DistAndMovePoints.OrderBy(item => item.distance).First<DistAndMovePoint>();

                    cev.pipe = pipe;
                    cev.shortestDistance = closest.distance;
                    cev.startMovePoint = closest.startMovePoint;
                    cev.endMovePoint = closest.endMovePoint;
                    cev.origStartPoint = closest.origStartPoint;
                    cev.origEndPoint = closest.origEndPoint;
                    // Zero vector until PomeranjeCevi assigns the real translation.
                    cev.finalMovePoint = new XYZ();
                    PipeList.Add(cev);

                }
            }
            return PipeList.OrderBy(item => item.shortestDistance).ToList();
        }
        public static PipeAndDistance ProveraOrjentacije(View view, PipeAndDistance cev, Pipe refPipe)
        {
            if (view.ViewType == ViewType.FloorPlan)
            {
                // Side is judged from the reference-side point toward the pipe-side point, with a
                // tolerance of 1/1000 ft.
                bool check = IsItRight(cev.origStartPoint, cev.origEndPoint, refPipe, 1.0/1000.0);
                if (check)
                {
                    return cev;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Same test in the view plane; points more than 0.1 ft apart along the view
                // direction count as not right.
                bool checkSec = IsRightOfInSection(view, refPipe, cev.origStartPoint, cev.origEndPoint, 1.0/1000.0, 0.1);
                if (checkSec)
                {
                    return cev;
                }
                else
                {
                    return null;
                }
            }
        }
        public static Curve GetPipeCenterline(Pipe pipe)
        {
            // Get the Location property
            Location location = pipe.Location;

            // Ensure it is a LocationCurve (for pipes it always is)
            LocationCurve locationCurve = location as LocationCurve;
            // Any element whose location is not a curve makes this throw.
            if (locationCurve == null)
            {
                throw new InvalidOperationException("Pipe does not have a location curve.");
            }

            // Get the centerline of the pipe
            Curve centerlineCurve = locationCurve.Curve;

            // Return the curve representing the center of the pipe
            return centerlineCurve;
        }
        /// <summary>
        /// Returns the vector that slides endPoint along the start-to-end line until it is
        /// newLength from startPoint. Points 0.3 apart with newLength 0.5 give a 0.2 step away from
        /// the reference; points 0.8 apart give a 0.3 step toward it.
        /// </summary>
        private static XYZ Translation(XYZ startPoint, XYZ endPoint, double newLength)
        {
            // Step 1: Calculate the direction vector of the pipe.
            XYZ direction = (endPoint - startPoint).Normalize();

            // Step 2: Scale the direction vector by the difference between the new and the current distance.
            double currentLength = startPoint.DistanceTo(endPoint);
            // A negative difference reverses the vector. currentLength is the flattened distance,
            // which can differ from the 3D distance used for sorting.
            double lenghter = newLength - currentLength;
            XYZ translationVector = direction.Multiply(lenghter);

            // Output the translation vector.
            return translationVector;
        }
        /// <summary>
        /// Tests the side in plan. The side vector is Z crossed with the reference pipe's
        /// direction, and a negative dot product counts as right. Points within tol of the line
        /// return false.
        /// </summary>
        public static bool IsItRight (XYZ pRef, XYZ pTarget, Pipe referentPipe, double tol = 0.001)
        {
            // Only the reference's start-to-end direction counts, so drawing it the other way
            // swaps sides. With the reference from (0,0,0) to (10,0,0), rightDir is (0,1,0); pRef
            // (5,0,0) and pTarget (5,-2,0) give side -2, so right. Height differences drop out
            // because rightDir has no Z.
            Curve refLocation = GetPipeCenterline(referentPipe);
            XYZ targetDirection = pTarget - pRef;
            XYZ refDirection = (refLocation.GetEndPoint(1) - refLocation.GetEndPoint(0)).Normalize();
            XYZ rightDir = XYZ.BasisZ.CrossProduct(refDirection).Normalize();
            double side = targetDirection.DotProduct(rightDir);

            if (Math.Abs(side) < tol) return false;
            return side < 0;
            
        }
        public static bool IsRightOfInSection(View view, Pipe referentPipe, XYZ pRef, XYZ pTarget, double tol = 0.001, double depthTol= 0.1)
        {
            // referentPipe ...... reference element in section view
            // pRef, pTarget ..... points to check
            // Camera View Direction = plane normal
            Curve refCurve = GetPipeCenterline(referentPipe);
            XYZ viewNormal = view.ViewDirection.Normalize();

            // In-plane direction of the reference curve
            XYZ refCurveDir = refCurve.GetEndPoint(1) - refCurve.GetEndPoint(0);
            // Removing the normal component leaves the reference direction as drawn in the view.
            refCurveDir -= refCurveDir.DotProduct(viewNormal) * viewNormal;

            // A reference running along the view direction, seen end-on, has no in-plane
            // direction, so every pipe tests false and goes left.
            if (refCurveDir.IsZeroLength()) return false;

            refCurveDir = refCurveDir.Normalize();

            // Vector from a reference element to dot
            XYZ vec = pTarget - pRef;

            // Distance to the dot along the view direction
            double depth = vec.DotProduct(viewNormal);

            // With the default depthTol, a depth of 0.25 returns false.
            if (Math.Abs(depth) > depthTol) return false;

            // Get the in-plane vector and its component across the reference curve
            XYZ vecSketch = vec - (depth * viewNormal);
            // With normal (0,0,1) and reference (1,0,0) this is (0,1,0), the same side vector
            // IsItRight uses, so a negative component again means right.
            XYZ dipSketch = viewNormal.CrossProduct(refCurveDir).Normalize();
            double sketchX = vecSketch.DotProduct(dipSketch);

            if (Math.Abs(sketchX) < tol) return false;

            return sketchX < 0;

        }
        /// <summary>
        /// All translations are computed before the transaction starts, so only the moves run
        /// inside it and commit together as one undo step.
        /// </summary>
        public static void PomeranjeCevi (Document doc, List<PipeAndDistance> grupaDesno, List<PipeAndDistance> grupaLevo, double pomeranje)
        {
            using (Transaction t = new Transaction(doc, "Pipe distribution"))
            {
                // Each side counts on its own: with pomeranje 0.5 the right group ends at 0.5,
                // 1.0, 1.5 from the reference, and the left group likewise.
                double pomDesno = pomeranje;
                double pomLevo = pomeranje;

                foreach (PipeAndDistance cev in grupaDesno)
                {
                    cev.finalMovePoint = Translation(cev.startMovePoint, cev.endMovePoint, pomDesno);
                    pomDesno += pomeranje;
                }
                foreach (PipeAndDistance cev in grupaLevo)
                {
                    cev.finalMovePoint = Translation(cev.startMovePoint, cev.endMovePoint, pomLevo);
                    pomLevo += pomeranje;
                }

                t.Start();
                    foreach (PipeAndDistance cev in grupaDesno)
                    {
                        // MoveElement shifts the whole pipe by the translation, keeping its
                        // direction.
                        ElementTransformUtils.MoveElement(doc, cev.pipe.Id, cev.finalMovePoint);
                    }
                    foreach (PipeAndDistance cev in grupaLevo)
                    {
                        ElementTransformUtils.MoveElement(doc, cev.pipe.Id, cev.finalMovePoint);
                    }
                t.Commit();
            }
        }
    }
}
