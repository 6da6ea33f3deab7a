/*
 * Drives Evenly Distribute and Align Pipe Elevation through the generator methods their dialogs
 * call, then reads pipe start points and parameters back. Distribution is checked across pipes in
 * a plan and vertically in a section. Alignment is checked against a reference pipe's top, centre
 * and bottom and its level. A stored dialog value is first written to and read back from
 * extensible storage, so its conversion is exercised too.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.EvenlyDistribute;
using SELMEMEX.MatchPipeElevation;
using SELMEMEX.zajednicki;
using Xunit;

namespace SELMEMEX.Tests
{
    /// <summary>Evenly Distribute and Align Pipe Elevation, through what their dialogs call.</summary>
    public class PipeJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Host and its own
        /// pipes.
        /// </summary>
        private readonly Host host = new Host();

        [Fact]
        public void EvenlyDistribute_SpacesThePipesOnEachSideOfTheReferenceByTheStoredDistance()
        {
            // The pipes run along X, so spacing in plan acts on Y: the reference is at 0, near at
            // 1.2, far at 3 and otherSide at -2.
            var reference = host.Pipe(0, 0, 30, 0);
            var near = host.Pipe(0, 1.2, 30, 1.2);
            var far = host.Pipe(0, 3, 30, 3);
            var otherSide = host.Pipe(0, -2, 30, -2);

            ExtStorage.SaveEvenlyDistData(host.Doc, "500");
            string stored = host.Doc.ProjectInformation.GetEntity(Schema.Lookup(ExtStorage.EvenlyDistDataGuid)).Get<string>("evenlyDist");
            double distance = Konverzija.KrajnjaVrednost(host.Doc, stored);

            // The list is shuffled and holds the reference, so order must come from position: near
            // ends one step (500 * Host.Mm) out, far two steps out, and otherSide one step on the
            // negative side.
            EvenlyDistributeGen.EvenlyDistribute(host.Doc, host.Plan, new List<Pipe> { far, reference, otherSide, near }, reference, distance);

            Assert.Equal(0, Host.Start(reference).Y, 9);
            Assert.Equal(500 * Host.Mm, Host.Start(near).Y, 9);
            Assert.Equal(1000 * Host.Mm, Host.Start(far).Y, 9);
            Assert.Equal(-500 * Host.Mm, Host.Start(otherSide).Y, 9);
            // 9 is the height Host.Pipe gives when no z is passed, and spacing in plan keeps it.
            Assert.Equal(9, Host.Start(far).Z, 9);
        }

        [Fact]
        public void EvenlyDistribute_InASection_SpacesStackedPipesInTheViewPlane()
        {
            // The three pipes share one plan line at heights 9, 10.2 and 7, so in this section the
            // spacing must act on Z.
            var section = new ViewSection(host.Doc, new XYZ(0, 0, 0), new XYZ(1, 0, 0));
            var reference = host.Pipe(0, 0, 30, 0);
            var above = host.Pipe(0, 0, 30, 0, z: 10.2);
            var below = host.Pipe(0, 0, 30, 0, z: 7);

            EvenlyDistributeGen.EvenlyDistribute(host.Doc, section, new List<Pipe> { reference, above, below }, reference, 500 * Host.Mm);

            Assert.Equal(9, Host.Start(reference).Z, 9);
            Assert.Equal(9 + 500 * Host.Mm, Host.Start(above).Z, 9);
            Assert.Equal(9 - 500 * Host.Mm, Host.Start(below).Z, 9);
            Assert.Equal(0, Host.Start(below).Y, 9);
        }

        [Fact]
        public void AlignPipeElevation_PickedPipesTakeTheReferenceTopCentreOrBottomAndLevel()
        {
            // The reference sits on a level at 10 with a 100 diameter, and the others start at z 3
            // on another level, so both height and level must change.
            var upper = new Level(host.Doc, "Level 2", 10);
            var reference = host.Pipe(0, 0, 30, 0, z: 12.5, diameterMm: 100, level: upper);
            var top = host.Pipe(0, 1, 30, 1, z: 3);
            var centre = host.Pipe(0, 2, 30, 2, z: 3);
            var bottom = host.Pipe(0, 3, 30, 3, z: 3);
            var uidoc = new UIDocument(host.Doc);
            ElementId levelId = reference.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();
            double Of(Pipe pipe, BuiltInParameter p) => pipe.get_Parameter(p).AsDouble();

            host.Type(top);
            MatchPipeElevGenerator.AlignTOP(uidoc, host.Doc, Of(reference, BuiltInParameter.RBS_PIPE_TOP_ELEVATION), levelId);
            host.Type(centre);
            MatchPipeElevGenerator.AlignCenterline(uidoc, host.Doc, Of(reference, BuiltInParameter.RBS_OFFSET_PARAM), levelId);
            host.Type(bottom);
            MatchPipeElevGenerator.AlignBOP(uidoc, host.Doc, Of(reference, BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION), levelId);

            foreach (Pipe pipe in new[] { top, centre, bottom })
                Assert.Equal(upper.Id, pipe.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId());
            // The reference top is 12.5 + 50 * Host.Mm, half of its 100 diameter. Top's centre
            // ends 25 * Host.Mm lower, half of its own diameter, so the two tops meet.
            Assert.Equal(12.5 + 50 * Host.Mm, Host.Start(top).Z + 25 * Host.Mm, 9);
            Assert.Equal(12.5, Host.Start(centre).Z, 9);
            Assert.Equal(12.5 - 50 * Host.Mm, Host.Start(bottom).Z - 25 * Host.Mm, 9);
        }
    }
}
