/*
 * Runs Tag Branch and Pipe Size Tag through the generator methods their dialogs call and checks
 * where each pipe's single tag head lands. Offsets are stored in and read back from extensible
 * storage, as the tools read them. Each expected position is worked out from the spot elevation's
 * points, the offsets, the tag's size and, in a stack, its row.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.PipeDim;
using SELMEMEX.TagBranch;
using SELMEMEX.zajednicki;
using Xunit;

namespace SELMEMEX.Tests
{
    /// <summary>Tag Branch and Pipe Size Tag, through what their dialogs call, with the offsets read back as the tools read them.</summary>
    public class TagTests
    {
        // The chosen type's text is 0.02 by 0.008 feet on paper: a tag 1 wide and 0.4 high at 1:50.
        private const double TagWidth = 1.0, TagHeight = 0.4;

        private readonly Host host = new Host();
        private readonly FamilySymbol tagType;

        public TagTests()
        {
            // This decoy type has another size and is made first, so picking the first or the
            // wrong type either fails OnlyTag or moves the head.
            host.TagType("Other tag", 0.05, 0.05);
            tagType = host.TagType("Pipe Size Tag");
        }

        private double StoredOffset(string field) =>
            Konverzija.KrajnjaVrednost(host.Doc, host.Doc.ProjectInformation.GetEntity(Schema.Lookup(ExtStorage.PipeDimChemaGuid)).Get<string>(field));

        private IndependentTag OnlyTag(Pipe pipe)
        {
            // This fails on no tag or on several, which the rerun test relies on.
            IndependentTag tag = Assert.Single(Host.Tags(pipe));
            Assert.Equal(tagType.Name, tag.Name);
            return tag;
        }

        [Fact]
        public void TagBranch_StacksTheBranchTagsAboveTheSpotElevationAlignedToItsRightEdge()
        {
            // The pipes are created out of order, so the stack must follow distance from main and
            // not creation or list order.
            var main = host.Pipe(0, 0, 30, 0);
            var second = host.Pipe(0, 2, 30, 2);
            var first = host.Pipe(0, 1, 30, 1);
            // The third point (17, 1) is the right edge the tags align to. The asserts put the
            // stack's Y base at 0, which is main's line.
            var spot = new SpotDimension(host.Doc, host.Plan, main, new XYZ(15, 0, 9), new XYZ(14, 1, 9), new XYZ(17, 1, 9));

            ExtStorage.SavePipeTagOffset(host.Doc, "0", "0", "100", "200", tagType.Name);
            // The gap between stacked tags is 50, and the order is not reversed.
            ExtStorage.SaveGroupTagData(host.Doc, "50", false);
            Entity group = host.Doc.ProjectInformation.GetEntity(Schema.Lookup(ExtStorage.BranchTagDataGuid));
            double vertical = Konverzija.KrajnjaVrednost(host.Doc, group.Get<string>("VerticalOffset"));

            var pipes = TagBranchGen.PipesTagData(host.Doc, host.Plan, new List<Pipe> { second, main, first }, main);
            TagBranchGen.BranchTagGenerator(host.Doc, new UIApplication(host.Doc), host.Plan, pipes, spot, tagType,
                StoredOffset("OffsetXr"), StoredOffset("OffsetYr"), StoredOffset("OffsetXl"), StoredOffset("OffsetYl"),
                group.Get<bool>("Reverse"), vertical);

            Pipe[] inOrder = { main, first, second };
            for (int row = 0; row < 3; row++)
            {
                XYZ head = OnlyTag(inOrder[row]).TagHeadPosition;
                // The head X is the tag's centre: 17 + 100 * Host.Mm, minus half of the 1-wide
                // tag.
                Assert.Equal(17 + 100 * Host.Mm - TagWidth / 2, head.X, 9);
                // For second, in row 2, this gives 200 * Host.Mm + 0.4 + 2 × (0.4 + 50 * Host.Mm).
                Assert.Equal(200 * Host.Mm + TagHeight + row * (TagHeight + 50 * Host.Mm), head.Y, 9);
            }
        }

        [Fact]
        public void BranchTags_LeftOfTheSpotElevation_StackInReverseAlignedToItsText()
        {
            var main = host.Pipe(0, 0, 30, 0);
            var branch = host.Pipe(0, 1, 30, 1);
            // The third point at x 13 lies left of the first point at 15, so the tags go on the
            // left.
            var spot = new SpotDimension(host.Doc, host.Plan, main, new XYZ(15, 0, 9), new XYZ(16, 1, 9), new XYZ(13, 1, 9));

            var pipes = TagBranchGen.PipesTagData(host.Doc, host.Plan, new List<Pipe> { main, branch }, main);
            // No gap argument is passed, and the asserts show the rows touching, with reverse on.
            TagBranchGen.BranchTagGenerator(host.Doc, new UIApplication(host.Doc), host.Plan, pipes, spot, tagType, 0, 0, 0.5, 0.2, true);

            // On the left the offset is subtracted: 13 - 0.5 - 0.5 puts the head at 12.
            Assert.Equal(13 - 0.5 - TagWidth / 2, OnlyTag(branch).TagHeadPosition.X, 9);
            Assert.Equal(0.2 + TagHeight, OnlyTag(branch).TagHeadPosition.Y, 9);
            // Reverse puts branch in row 0 and main in row 1, at 0.2 + 0.8.
            Assert.Equal(0.2 + 2 * TagHeight, OnlyTag(main).TagHeadPosition.Y, 9);
        }

        [Fact]
        public void BranchTags_OutsideTheCropOfASection_OneTagAPipeAlignedToTheSpotElevation()
        {
            // Scale 50 matches the 1:50 that TagWidth and TagHeight assume.
            var section = new ViewSection(host.Doc, new XYZ(0, -5, 5), new XYZ(1, 0, 0)) { Scale = 50 };
            using (var t = new Transaction(host.Doc, "Crop"))
            {
                t.Start();
                // The crop is active before the run, and the last assert requires it to still be
                // active afterwards.
                section.CropBoxActive = true;
                t.Commit();
            }
            // Both pipes cross this section, at x 0 and x 1.
            var main = host.Pipe(0, -10, 0, 10);
            var branch = host.Pipe(1, -10, 1, 10);
            var spot = new SpotDimension(host.Doc, section, main, new XYZ(12, 0, 9), new XYZ(11, 0, 10), new XYZ(14, 0, 10));

            var pipes = TagBranchGen.PipesTagData(host.Doc, section, new List<Pipe> { main, branch }, main);
            TagBranchGen.BranchTagGenerator(host.Doc, new UIApplication(host.Doc), section, pipes, spot, tagType, 0, 0, 0, 0, false);

            // Each pipe gets one tag, and both heads sit at 14 minus half a tag width.
            Assert.Equal(14 - TagWidth / 2, OnlyTag(main).TagHeadPosition.X, 9);
            Assert.Equal(14 - TagWidth / 2, OnlyTag(branch).TagHeadPosition.X, 9);
            Assert.True(section.CropBoxActive);
        }

        [Fact]
        public void PipeSizeTag_TagsThePipeOfEachSpotElevationOnce_EvenWhenRunAgain()
        {
            var a = host.Pipe(0, 0, 30, 0);
            var b = host.Pipe(0, 5, 30, 5);
            var spots = new List<SpotDimension>
            {
                new SpotDimension(host.Doc, host.Plan, a, new XYZ(10, 0, 9), new XYZ(9, 1, 9), new XYZ(12, 1, 9)),
                new SpotDimension(host.Doc, host.Plan, b, new XYZ(20, 5, 9), new XYZ(19, 6, 9), new XYZ(22, 6, 9))
            };
            ExtStorage.SavePipeTagOffset(host.Doc, "0", "0", "100", "200", tagType.Name);
            // The type is looked up by the name stored in TagField, and Single needs exactly one
            // match in ListaPipeTagFamilija.
            FamilySymbol stored = PipeDimGen.ListaPipeTagFamilija(host.Doc).Single(t =>
                t.Name == host.Doc.ProjectInformation.GetEntity(Schema.Lookup(ExtStorage.PipeDimChemaGuid)).Get<string>("TagField"));

            // The generator runs twice over the same spots, and OnlyTag then proves that the
            // second run added nothing.
            for (int run = 0; run < 2; run++)
                PipeDimGen.PipeDimTagGenerator(host.Doc, new UIApplication(host.Doc), host.Plan, spots, stored,
                    StoredOffset("OffsetXr"), StoredOffset("OffsetYr"), StoredOffset("OffsetXl"), StoredOffset("OffsetYl"));

            Assert.Equal(12 + 100 * Host.Mm - TagWidth / 2, OnlyTag(a).TagHeadPosition.X, 9);
            Assert.Equal(200 * Host.Mm + TagHeight, OnlyTag(a).TagHeadPosition.Y, 9);
            Assert.Equal(22 + 100 * Host.Mm - TagWidth / 2, OnlyTag(b).TagHeadPosition.X, 9);
            // b's head starts from its own y of 5, so each tag follows its own spot.
            Assert.Equal(5 + 200 * Host.Mm + TagHeight, OnlyTag(b).TagHeadPosition.Y, 9);
        }
    }
}
