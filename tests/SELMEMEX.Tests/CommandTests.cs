/*
 * Runs the section-alignment, system-isolation, insulation-toggle and help commands through
 * Execute against a small model built for each test. Each test checks the returned Result together
 * with the model's state or the printed dialog text. Picks are handed to host.Run after the
 * command, either as elements or as a string of ids separated by spaces, in the order the command
 * asks for them. An empty string is a cancelled pick.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SELMEMEX.AlignSection;
using SELMEMEX.IsolateBySystemType;
using SELMEMEX.TogleShowInsulation;
using Xunit;

namespace SELMEMEX.Tests
{
    /// <summary>The jobs whose commands run here, through Execute as Revit calls it.</summary>
    public class CommandTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from a fresh Host and
        /// model.
        /// </summary>
        private readonly Host host = new Host();

        [Fact]
        public void AlignSection_MovesTheSectionOntoThePickedPipeOrLineAndTurnsItAlong()
        {
            // The pipe runs from (0, 6) to (20, 16) at height 9.5, and the section starts at (15,
            // -8, 8) facing along X.
            var pipe = host.Pipe(0, 6, 20, 16, z: 9.5);
            var line = new DetailLine(host.Doc, host.Plan, Line.CreateBound(new XYZ(0, -5, 0), new XYZ(10, -10, 0)));
            var section = new ViewSection(host.Doc, new XYZ(15, -8, 8), new XYZ(1, 0, 0));
            // The ViewSection constructor makes its marker, and it is the only OST_Viewers element
            // here, so First finds it.
            Element marker = new FilteredElementCollector(host.Doc).OfCategory(BuiltInCategory.OST_Viewers).First();

            // The view itself is refused at the section pick, its marker is taken.
            Assert.Equal(Result.Succeeded, host.Run(new AlignSectionTool(), out _, pipe, section, marker));
            // The new origin (10, 11) is the pipe's midpoint in plan, and the height stays at the
            // section's 8, not the pipe's 9.5.
            Assert.Equal(10, section.Origin.X, 6);
            Assert.Equal(11, section.Origin.Y, 6);
            Assert.Equal(8, section.Origin.Z, 6);
            // A zero cross product means the right direction is parallel to (2, 1, 0), which is
            // the pipe's run of (20, 10) halved, in either sense.
            Assert.True(section.RightDirection.CrossProduct(new XYZ(2, 1, 0)).IsZeroLength());

            Assert.Equal(Result.Succeeded, host.Run(new AlignSectionTool(), out _, line, marker));
            // A detail line works the same way: its end points (0, -5) and (10, -10) give the
            // midpoint (5, -7.5) and a run of (10, -5), parallel to (2, -1).
            Assert.Equal(5, section.Origin.X, 6);
            Assert.Equal(-7.5, section.Origin.Y, 6);
            Assert.True(section.RightDirection.CrossProduct(new XYZ(2, -1, 0)).IsZeroLength());
        }

        [Fact]
        public void AlignSection_RefusesA3DViewAndEndsQuietlyOnACancelledPick()
        {
            var pipe = host.Pipe(0, 0, 10, 0);
            var section = new ViewSection(host.Doc, new XYZ(5, -5, 8), new XYZ(1, 0, 0));

            // With a 3D view active the command is refused with a printed note, and X staying at 5
            // shows that the section was not moved.
            host.Doc.ActiveView = new View3D(host.Doc);
            Assert.Equal(Result.Cancelled, host.Run(new AlignSectionTool(), out _, pipe, section));
            Assert.Contains("only in 2D view", host.Printed);
            Assert.Equal(5, section.Origin.X);

            host.Doc.ActiveView = host.Plan;
            // An empty pick ends the command as Cancelled without filling the message.
            Assert.Equal(Result.Cancelled, host.Run(new AlignSectionTool(), out string message, ""));
            Assert.Equal("", message);
        }

        [Fact]
        public void IsolateBySystemType_IsolatesThePipingOfThePickedPipesSystems()
        {
            var cw = host.Pipe(0, 0, 30, 0, system: "CW");
            var hw = host.Pipe(0, 3, 30, 3, system: "HW");
            var cwFitting = new Element(host.Doc, BuiltInCategory.OST_PipeFitting, "CW");
            var hwFitting = new Element(host.Doc, BuiltInCategory.OST_PipeFitting, "HW");
            var cwInsulation = new Element(host.Doc, BuiltInCategory.OST_PipeInsulations, "CW");
            // This element carries the CW name but is not piping, so the last assert checks that
            // the name alone does not isolate it.
            var cwOther = new Element(host.Doc, BuiltInCategory.OST_Lines, "CW");

            // The fitting is no pipe, so the pick leaves it out and HW is not isolated.
            Assert.Equal(Result.Succeeded, host.Run(new IsolateBySysTypeTool(), out _, hwFitting.Id + " " + cw.Id));

            // The query is lazy, so each Select below reruns it against the plan's current
            // isolation.
            var isolated = new FilteredElementCollector(host.Doc)
                .Where(e => host.Plan.IsElementVisibleInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate, e.Id));
            // Only the CW pipe, its fitting and its insulation stay visible, and the expected
            // sequence also fixes their order.
            Assert.Equal(new[] { cw.Id, cwFitting.Id, cwInsulation.Id }, isolated.Select(e => e.Id));
            Assert.DoesNotContain(hw.Id, isolated.Select(e => e.Id));
            Assert.DoesNotContain(cwOther.Id, isolated.Select(e => e.Id));
        }

        [Fact]
        public void ResetPipeIsolation_EndsTheIsolationOrSaysItIsNotActive()
        {
            var cw = host.Pipe(0, 0, 30, 0);
            // Isolation is set up first, and its result is not checked here.
            host.Run(new IsolateBySysTypeTool(), out _, cw);

            Assert.Equal(Result.Succeeded, host.Run(new UnIsolateSysByTypeTool(), out _));
            Assert.False(host.Plan.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryHideIsolate));

            // A second reset finds no isolation and cancels with a printed note.
            Assert.Equal(Result.Cancelled, host.Run(new UnIsolateSysByTypeTool(), out _));
            Assert.Contains("Isolate by System is not active.", host.Printed);
        }

        [Fact]
        public void ToggleInsulation_TogglesItInTemporaryViewProperties_ThenResetsThem()
        {
            // This is the insulation category's id, as GetCategoryHidden takes it.
            var insulation = new ElementId(BuiltInCategory.OST_PipeInsulations);

            // The first run enters temporary view properties with the plan's own id and hides
            // insulation there.
            Assert.Equal(Result.Succeeded, host.Run(new TogleShowInsulationTool(), out _));
            Assert.True(host.Plan.GetCategoryHidden(insulation));
            Assert.Equal(host.Plan.Id, host.Plan.GetTemporaryViewPropertiesId());

            // The second run leaves the mode, which brings back the hidden categories remembered
            // on entry, so insulation shows again.
            Assert.Equal(Result.Succeeded, host.Run(new TogleShowInsulationTool(), out _));
            Assert.False(host.Plan.GetCategoryHidden(insulation));
            Assert.Equal(ElementId.InvalidElementId, host.Plan.GetTemporaryViewPropertiesId());

            // Insulation that the view hides is shown for the while, and hidden again on reset.
            using (var t = new Transaction(host.Doc, "hide"))
            {
                t.Start();
                host.Plan.SetCategoryHidden(insulation, true);
                t.Commit();
            }
            host.Run(new TogleShowInsulationTool(), out _);
            Assert.False(host.Plan.GetCategoryHidden(insulation));
            host.Run(new TogleShowInsulationTool(), out _);
            Assert.True(host.Plan.GetCategoryHidden(insulation));
        }

        [Fact]
        public void About_ShowsTheDisclaimerAndTheSupportLink()
        {
            // TaskDialog prints instead of showing, so the dialog text is checked through
            // host.Printed.
            Assert.Equal(Result.Succeeded, host.Run(new Help.Help(), out _));
            Assert.Contains("Disclaimer", host.Printed);
            Assert.Contains("https://bim-it.example", host.Printed);
        }
    }
}
