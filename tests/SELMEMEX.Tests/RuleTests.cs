/*
 * Tests the rules behind the jobs: Konverzija's millimetre input and EvenlyDistributeGen's side
 * tests in plan and in section. xUnit builds a new instance, and so a new Host and document, for
 * each test, so tests share no elements. Bad input is reported through the error dialog, whose
 * text the tests read from captured output.
 */
using Autodesk.Revit.DB;
using SELMEMEX.EvenlyDistribute;
using SELMEMEX.zajednicki;
using Xunit;

namespace SELMEMEX.Tests
{
    /// <summary>The rules the jobs rest on: length input, and which side of the reference a pipe lies.</summary>
    public class RuleTests
    {
        private readonly Host host = new Host();

        [Fact]
        public void Konverzija_ReadsMillimetresAsFeet_AndRefusesOtherTextWithTheErrorDialog()
        {
            // 304.8 mm is exactly one foot, checked to 12 decimal places.
            Assert.Equal(1.0, Konverzija.ParseInputInFt("304.8", host.Doc), 12);
            Assert.True(Konverzija.UnosDobar("-25", host.Doc));

            // No picks are typed; this only starts capturing output so the dialog text can be
            // checked below.
            host.Type();
            Assert.False(Konverzija.UnosDobar("25 mm", host.Doc));
            Assert.Equal(0, Konverzija.KrajnjaVrednost(host.Doc, "abc"));
            Assert.Contains("Wrong data format, try again.", host.Printed);
        }

        [Fact]
        public void IsItRight_InPlan_RightOfTheReferenceDirection_NotWithinTolerance()
        {
            var reference = host.Pipe(0, 0, 30, 0);
            var onReference = new XYZ(5, 0, 9);

            // The reference runs along +x, so a point at y = -1 lies to the right of its
            // direction.
            Assert.True(EvenlyDistributeGen.IsItRight(onReference, new XYZ(5, -1, 9), reference));
            Assert.False(EvenlyDistributeGen.IsItRight(onReference, new XYZ(5, 1, 9), reference));
            // 0.0005 ft off the reference is within the tolerance, so it does not count as right.
            Assert.False(EvenlyDistributeGen.IsItRight(onReference, new XYZ(5, -0.0005, 9), reference));
            // The nearest point can be the reference's own end, as for pipes converging towards it.
            Assert.True(EvenlyDistributeGen.IsItRight(new XYZ(30, 0, 9), new XYZ(30, -1, 9), reference));
        }

        [Fact]
        public void IsRightOfInSection_BelowTheReferenceInTheViewPlane_NotBehindItOrAlongTheView()
        {
            // Looking north: right is east, up is up, so the view direction points south.
            var section = new ViewSection(host.Doc, new XYZ(0, 0, 0), new XYZ(1, 0, 0));
            var across = host.Pipe(0, 0, 30, 0);
            var along = host.Pipe(5, 0, 5, 30);
            var onReference = new XYZ(5, 0, 9);

            Assert.True(EvenlyDistributeGen.IsRightOfInSection(section, across, onReference, new XYZ(8, 0, 8)));
            Assert.False(EvenlyDistributeGen.IsRightOfInSection(section, across, onReference, new XYZ(8, 0, 10)));
            Assert.True(EvenlyDistributeGen.IsRightOfInSection(section, across, new XYZ(30, 0, 9), new XYZ(30, 0, 8)));
            // Being 0.5 ft off the reference along the view direction (y) makes this false, even
            // though it is also below.
            Assert.False(EvenlyDistributeGen.IsRightOfInSection(section, across, onReference, new XYZ(8, 0.5, 8)));
            // A reference running north lies along the view direction, so no point counts as right
            // of it.
            Assert.False(EvenlyDistributeGen.IsRightOfInSection(section, along, onReference, new XYZ(8, 0, 8)));
        }
    }
}
