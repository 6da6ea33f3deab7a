/*
 * Gathers the geometry for lining a section up with a plan: the user picks a section element, and
 * the helpers read the dependent view's origin and horizontal angle, turn the section crop box and
 * the active plan's view range into heights, and find pipe or line midpoints. The methods are
 * static and share no state. WorkSectionOrigin and WorkSectionAngle take the picked element and
 * reach its view through its dependents. SectionELevations instead expects the ViewSection itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;

namespace SELMEMEX.AlignSection
{
    class AlignSectionGen
    {
        /// <summary>
        /// Heights of the active plan's cut plane (TopElevation) and bottom clip plane
        /// (BottomElevation), as filled by LevelElev.
        /// </summary>
        public class LevelElevations
        {
            public double TopElevation { get; set; }
            public double BottomElevation { get; set; }
        }
        /// <summary>
        /// Model Z of the bottom and top of a section's crop box, as filled by SectionELevations.
        /// </summary>
        public class SectionElev
        {
            public double Top { get; set; }
            public double Bottom { get; set;}
        }
        public static Element WorkSection (Document doc, UIDocument uidoc)
        {
            Selection selection = uidoc.Selection;
            // Pressing Esc during the pick throws the Revit OperationCanceledException, which
            // reaches the caller.
            Reference sectionToChange = selection.PickObject(ObjectType.Element, new SelectionFilters.SelectionFiltersGen.SectionSelectionFilter(), "Select section to align.");
            return doc.GetElement(sectionToChange);
        }
        public static XYZ PipeMidlePoint(Pipe pipe)
        {
            LocationCurve curve = pipe.Location as LocationCurve;
            XYZ centerPoint = new XYZ();
            if (curve != null)
            {
                // Get the geometry curve of the LocationCurve
                Curve geomCurve = curve.Curve;

                // Get the midpoint of the curve
                double midParameter = (geomCurve.GetEndParameter(0) + geomCurve.GetEndParameter(1)) / 2;
                // Averaging the raw end parameters and evaluating with normalized false gives the
                // parameter midpoint, which on a straight pipe is its geometric midpoint. A pipe
                // without a LocationCurve returns (0,0,0).
                centerPoint = geomCurve.Evaluate(midParameter, false);
            }
            return centerPoint;
        }
        public static XYZ LineMidlePoint(Autodesk.Revit.DB.Line line)
        {
            XYZ centerPoint = new XYZ();
            // A null line yields (0,0,0) rather than throwing.
            if (line != null)
            {
                // Get the midpoint of the curve
                double midParameter = (line.GetEndParameter(0) + line.GetEndParameter(1)) / 2;
                centerPoint = line.Evaluate(midParameter, false);
            }
            return centerPoint;
        }
        public static XYZ WorkSectionOrigin (Document doc, Element sectionElem)
        {
            ElementCategoryFilter viewFilter = new ElementCategoryFilter(BuiltInCategory.OST_Views);
            // The first Views-category dependent is taken as the section's view; First throws if
            // there is none.
            ElementId viewId = sectionElem.GetDependentElements(viewFilter).First<ElementId>();
            ViewSection sectionView = doc.GetElement(viewId) as ViewSection;
            return sectionView.Origin;
        }
        public static double WorkSectionAngle(Document doc, Element sectionElem)
        {
            ElementCategoryFilter viewFilter = new ElementCategoryFilter(BuiltInCategory.OST_Views);
            ElementId viewId = sectionElem.GetDependentElements(viewFilter).First<ElementId>();
            ViewSection sectionView = doc.GetElement(viewId) as ViewSection;
           
            XYZ viewDirection = sectionView.ViewDirection;
            XYZ upDirection = sectionView.UpDirection; 

            // Cross product of the view and up directions gives the direction along the section
            XYZ sectionDirection = viewDirection.CrossProduct(upDirection).Normalize();

            // Project this normalized vector onto the XY plane to get the "east" direction
            // This effectively removes the Z component and normalizes the result

            XYZ flatVec = new XYZ(sectionDirection.X, sectionDirection.Y, 0).Normalize();

            // Calculate the angle to "east" (positive X-axis in Revit) from the X-axis
            // Atan2 will give us the angle in radians, where 0 is to the East

            double angleToX = Math.Atan2(flatVec.Y, flatVec.X);

            // The result lies between -π and π: a flattened vector (0,1,0) gives π/2 and (-1,0,0)
            // gives π.
            return angleToX;
        }
        public static LevelElevations LevelElev(Document doc)
        {
            // The active view must be a plan, or the cast is null and GetViewRange throws.
            ViewPlan viewPlan = doc.ActiveView as ViewPlan;
            PlanViewRange range = viewPlan.GetViewRange();

            // Each plane is measured from its own associated level, so top and bottom may come
            // from different levels.
            double topElevation = GetAbsoluteZ(range, PlanViewPlane.CutPlane, doc);
            double bottomElevation = GetAbsoluteZ(range, PlanViewPlane.BottomClipPlane, doc);

            LevelElevations levelElev = new LevelElevations();
            levelElev.TopElevation = topElevation;
            levelElev.BottomElevation = bottomElevation;
            return levelElev;
        }
        public static double GetAbsoluteZ(PlanViewRange range, PlanViewPlane plane, Document d)
        {
            ElementId levelId = range.GetLevelId(plane);
            Level level = d.GetElement(levelId) as Level;
            // Level elevation plus the plane's offset, in Revit internal feet; a level at 10.0
            // with offset 4.0 gives 14.0.
            return level.Elevation + range.GetOffset(plane);
        }
        public static SectionElev SectionELevations (Element item)
        {
            ViewSection view = item as ViewSection;
            BoundingBoxXYZ bb = view.CropBox;
            Transform transform = bb.Transform;
            // Only the crop box's local Y is kept, with X and Z zeroed, then mapped to model
            // space. With a transform origin at Z 3.0 and Y basis (0,0,1), Min.Y -1.0 and Max.Y
            // 5.0 give 2.0 and 8.0.
            XYZ min = transform.OfPoint(new XYZ(0, bb.Min.Y, 0));
            XYZ max = transform.OfPoint(new XYZ(0, bb.Max.Y, 0));

            double minZ = min.Z;
            double maxZ = max.Z;
            SectionElev secElev = new SectionElev();
            secElev.Top = maxZ;
            secElev.Bottom = minZ;
            return secElev;
        }
    }
}
