/*
 * Lines up a section with a picked pipe or detail line by moving and rotating it in plan. The
 * active view must be a plan, drafting or section view. The user then picks an element through a
 * filter, and the code reads the element's direction angle and midpoint. AlignSectionGen supplies
 * the section element, its origin and its angle. One transaction then moves the section by the
 * horizontal offset from its origin to the midpoint, and rotates it about a vertical axis through
 * that midpoint by the angle difference.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using SELMEMEX.SelectionFilters.SelectionFiltersGen;
using Autodesk.Revit.Attributes;
using System;

namespace SELMEMEX.AlignSection
{
  [Transaction(TransactionMode.Manual)]
  class AlignSectionTool : IExternalCommand
  {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      UIApplication uiapp = commandData.Application;
      Document doc = uiapp.ActiveUIDocument.Document;
      UIDocument uidoc = uiapp.ActiveUIDocument;
      View view = doc.ActiveView;
      try
      {
        // Any other view type returns Cancelled before anything is picked.
        if (!(view is ViewPlan) && !(view is ViewDrafting) && !(view is ViewSection))
        {
          TaskDialog.Show("Error", "You can use this command only in 2D view (Plan View or Section View).");
          return Result.Cancelled;
        }
        // Pressing Escape during PickObject throws OperationCanceledException, which the catch
        // below turns into Cancelled.
        Autodesk.Revit.UI.Selection.Selection select = uidoc.Selection;
        // pick an object
        Reference re = select.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
          new PipeOrLineSelectionFilter(), "Select pipe or line for aligment");
        Element el = doc.GetElement(re);
        XYZ midlePoint = new XYZ();
        XYZ midlePointPlane = new XYZ();
        // If the pick is neither a pipe nor a detail line, the angle stays 0 and the midpoint
        // stays at the origin.
        double angle = 0;
        //align pipe
        Pipe pipe = el as Pipe;
        if (pipe != null)
        {
          LocationCurve locCurve = pipe.Location as LocationCurve;
          Line line = locCurve.Curve as Line;
          XYZ pipeDirection = line.Direction;
          // Atan2 gives the plan angle in radians, from -π to π, and ignores Z; for example,
          // direction (0,1,0) gives π/2.
          angle = Math.Atan2(pipeDirection.Y, pipeDirection.X);
          // find midle point
          midlePoint = AlignSectionGen.PipeMidlePoint(pipe);
          // Z is dropped so that the move below stays horizontal.
          midlePointPlane = new XYZ(midlePoint.X, midlePoint.Y, 0);
        }
        //align line
        DetailLine detailLine = el as DetailLine;
        if (detailLine != null)
        {
          LocationCurve locCurve = detailLine.Location as LocationCurve;
          Line line = locCurve.Curve as Line;
          XYZ lineDirection = line.Direction;
          angle = Math.Atan2(lineDirection.Y, lineDirection.X);
          // find midle point
          midlePoint = AlignSectionGen.LineMidlePoint(line);
          midlePointPlane = new XYZ(midlePoint.X, midlePoint.Y, 0);
        }
        //work plane protperties
        Element workSection = AlignSectionGen.WorkSection(doc, uidoc);
        // With no section found, nothing changes and the command still returns Succeeded.
        if(workSection != null)
        {
          XYZ sectionOrigin = AlignSectionGen.WorkSectionOrigin(doc, workSection);
          XYZ sectionPointPlane = new XYZ(sectionOrigin.X, sectionOrigin.Y, 0);

          double workPlaneAngle = AlignSectionGen.WorkSectionAngle(doc, workSection);

          // For example, an element at π/2 and a section at 0 give a counterclockwise rotation of
          // π/2.
          double angleToRot = angle - workPlaneAngle;

          // The +10 only gives the axis a vertical length; it does not change the rotation.
          XYZ upPoint = new XYZ(midlePoint.X, midlePoint.Y, midlePoint.Z + 10);

          Line rotAxis = Line.CreateBound(midlePoint, upPoint);

          using (Transaction transaction = new Transaction(doc, "Align section"))
          {
            transaction.Start();
            // The move comes first, so the section origin sits on the rotation axis and stays at
            // the midpoint in plan while it rotates.
            XYZ moveOn = midlePointPlane - sectionPointPlane;
            ElementTransformUtils.MoveElement(doc, workSection.Id, moveOn);
            workSection.Location.Rotate(rotAxis, angleToRot);
            transaction.Commit();
          }
        }
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return Result.Cancelled;
      }
      catch (Exception ex)
      {
        // Any other exception's text is passed back to Revit through message, with the result
        // Failed.
        message = ex.Message;
        return Result.Failed;
      }
      return Result.Succeeded;
    }
  }
}
