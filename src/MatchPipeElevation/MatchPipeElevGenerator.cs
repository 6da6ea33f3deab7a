/*
 * Helpers that move user-picked pipes to a given level and height, differing only in which
 * elevation parameter they set: the offset for the centerline, the bottom elevation, or the top
 * elevation. Each method prompts for the pipes itself, so the caller must supply the target height
 * and level before selection starts. The edits run in one transaction inside a transaction group
 * that is assimilated, which leaves a single undo entry under the group's name. Heights are
 * written with Parameter.Set(double), so they are in Revit internal units.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System.Collections.Generic;

namespace SELMEMEX.MatchPipeElevation
{
    class MatchPipeElevGenerator
    {
        public static void AlignCenterline(UIDocument uidoc, Document doc, double centerEl, ElementId levelId)
        {
            //selektovanje cevi za promenu visine
            List<Pipe> pipesToChangeHeight = Selekcija.SelektovanjeCevi(uidoc, doc, "Select Pipes");

            //for each seleced pipe change centerline elevation
            TransactionGroup transGroup = new TransactionGroup(doc, "Align pipe tops");
            // The group is assimilated after the inner transaction commits, merging it into one
            // undo step that carries the group's name.
            transGroup.Start();
            using (Transaction trans = new Transaction(doc, "Change pipe height"))
            {
                trans.Start();

                // The level is written before the elevation so that the new value is measured from
                // levelId rather than from the pipe's old level.
                foreach (Pipe pipe in pipesToChangeHeight)
                {
                    //setevanje reference levela
                    pipe.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).Set(levelId);
                    //setovanje krajnjeg levela ako postoji
                    if (pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM) != null)
                    {
                        pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM).Set(levelId);
                    }
                    //setovanje elevacije cevi
                    pipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).Set(centerEl);
                }

                // One commit covers all pipes, so if any Set throws, the using block disposes the
                // uncommitted transaction and the pending edits are rolled back.
                trans.Commit();
            }
            transGroup.Assimilate();
        }
        /// <summary>
        /// Same flow as AlignCenterline, but bop is written to the bottom elevation. Pipes of
        /// different sizes end up with aligned bottoms and different centerlines: with a bottom of
        /// 3.0, a pipe 0.5 across gets its center at 3.25 and one 0.25 across at 3.125.
        /// </summary>
        public static void AlignBOP(UIDocument uidoc, Document doc, double bop, ElementId levelId)
        {
            //selektovanje cevi za promenu visine
            List<Pipe> pipesToChangeHeight = Selekcija.SelektovanjeCevi(uidoc, doc, "Select Pipes");

            //for each seleced pipe change centerline elevation   
            TransactionGroup transGroup = new TransactionGroup(doc, "Align pipe bottoms");
            transGroup.Start();
            using (Transaction trans = new Transaction(doc, "Change pipe height"))
            {
                trans.Start();
                foreach (Pipe pipe in pipesToChangeHeight)
                {
                    //setevanje reference levela
                    pipe.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).Set(levelId);
                    //setovanje krajnjeg levela ako postoji
                    if (pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM) != null)
                    {
                        pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM).Set(levelId);
                    }
                    //setovanje elevacije cevi
                    pipe.get_Parameter(BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION).Set(bop);
                }

                trans.Commit();
            }

            transGroup.Assimilate();
        }
        /// <summary>
        /// Same flow again using the top elevation, so pipes of different sizes share a top face: a
        /// top of 3.0 puts the center of a pipe 0.5 across at 2.75.
        /// </summary>
        public static void AlignTOP(UIDocument uidoc, Document doc, double top, ElementId levelId)
        {
            //selektovanje cevi za promenu visine
            List<Pipe> pipesToChangeHeight = Selekcija.SelektovanjeCevi(uidoc, doc, "Select Pipes");

            //for each seleced pipe change centerline elevation   
            TransactionGroup transGroup = new TransactionGroup(doc, "Align pipe tops");
            transGroup.Start();
            using (Transaction trans = new Transaction(doc, "Change pipe height"))
            {
                trans.Start();
                foreach (Pipe pipe in pipesToChangeHeight)
                {
                    //setevanje reference levela
                    pipe.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).Set(levelId);
                    //setovanje krajnjeg levela ako postoji
                    if (pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM) != null)
                    {
                        pipe.get_Parameter(BuiltInParameter.RBS_END_LEVEL_PARAM).Set(levelId);
                    }
                    //setovanje elevacije cevi
                    pipe.get_Parameter(BuiltInParameter.RBS_PIPE_TOP_ELEVATION).Set(top);
                }

                trans.Commit();
            }
            transGroup.Assimilate();
        }



    }

}
