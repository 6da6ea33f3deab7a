/*
 * Builds a stacked column of pipe tags beside a spot elevation. PipesTagData ranks the picked
 * pipes by how close each comes to a reference pipe, sampling points along the reference
 * centerline, and puts the reference pipe first. BranchTagGenerator then works inside one
 * transaction. FirstTagPosition places the first tag from the spot elevation's leader, and each
 * later tag is stacked one scaled text height plus a gap above it. tagMoveDataGen measures every
 * tag along the view's right direction, and all tags are shifted so their right edges meet the
 * value from MaxRightCoordFromElev. imaLiTag finds an existing tag of a given type on a pipe, and
 * deleteTag removes it in its own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using SELMEMEX.EvenlyDistribute;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMEMEX.TagBranch
{
    class TagBranchGen
    {
        /// <summary>
        /// Ranking record for one pipe: its tag text values, its distance to the reference pipe,
        /// and its farthest endpoint coordinate.
        /// </summary>
        public class PipeTagDataDistance
        {
            public Pipe Pipe { get; set; }
            /// <summary>
            /// Holds the larger endpoint X in floor plans and the larger endpoint Y in other views,
            /// as chosen in PipesTagData.
            /// </summary>
            public double PipeMaxXorY { get; set; }
            public string Abbrevation { get; set; }
            public string Diameter { get; set; }
            /// <summary>
            /// Smallest sampled distance from the reference pipe's centerline to this pipe; the
            /// reference pipe itself gets 0.
            /// </summary>
            public double ShortestDistance { get; set; }
        }

        /// <summary>
        /// One sample taken at one parameter along the reference curve; PipesTagData keeps only the
        /// sample with the smallest Distance for each pipe.
        /// </summary>
        public class DistAndTagDataPoint
        {
            public double Distance { get; set; }
            public double PipeMaxXorY { get; set; }
            public string Abbrevation { get; set; }
            public string Diameter { get; set; }
            public double ShortestDistance { get; set; }
        }

        /// <summary>
        /// Result of imaLiTag: HasTag is true only when a matching tag was found, and TagElement is
        /// then that tag, otherwise null.
        /// </summary>
        public class ImaTag
        {
            public bool HasTag { get; set; }

            public Element TagElement { get; set; }
        }
        /// <summary>
        /// Largest text height and width found in a tag family, in the family's own units;
        /// BranchTagGenerator multiplies them by the view scale.
        /// </summary>
        public class TagTextDim
        {
            public double Height { get; set; }
            public double Width { get; set; }
        }

        /// <summary>
        /// Extent of a placed tag projected onto the view's right direction: RightDirection from
        /// the bounding box maximum, LeftDirection from its minimum.
        /// </summary>
        public class TagMoveData
        {
            public IndependentTag Tag { get; set; }
            public double RightDirection { get; set; }
            public double LeftDirection { get; set; }
        }

        /// <summary>
        /// Returns the reference pipe followed by every other pipe, sorted by ascending
        /// ShortestDistance. Because LINQ OrderBy is stable and the reference entry is added first
        /// with distance 0, it stays at index 0 even when another pipe also measures 0.
        /// </summary>
        public static List<PipeTagDataDistance> PipesTagData(Document doc,
                                                             View view,
                                                             List<Pipe> pipes,
                                                             Pipe referencePipe)
        {
            List<PipeTagDataDistance> pipeTagDataDistances = new List<PipeTagDataDistance>();

            PipeTagDataDistance refPipeTag = new PipeTagDataDistance
            {
                Diameter = referencePipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)
                                        .AsValueString(),
                Abbrevation = referencePipe.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsValueString(),
                ShortestDistance = 0,
                Pipe = referencePipe,
                PipeMaxXorY = MaxPipeX(referencePipe)
            };
            // The reference pipe is stored without any sampling because its distance is defined as
            // 0.
            pipeTagDataDistances.Add(refPipeTag);

            //reference pipe
            Curve referenceCurve = EvenlyDistributeGen.GetPipeCenterline(referencePipe);
            bool cropBoxActive = view.CropBoxActive;

            foreach (Pipe pipe in pipes)
            {
                // Skips the reference pipe if it also appears in the picked list, so it is not
                // ranked twice.
                if (pipe.Id != referencePipe.Id)
                {
                    //main pipes

                    PipeTagDataDistance pipeTagData = new PipeTagDataDistance();
                    List<DistAndTagDataPoint> distPoint = new List<DistAndTagDataPoint>();

                    string pipeDiameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsValueString();
                    string description = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsValueString();

                    // Floor plans keep the description and diameter and rank pipes by X extent;
                    // other views such as sections use the Y extent and leave both text fields
                    // null.
                    if (view.ViewType == ViewType.FloorPlan)
                    {
                        // Samples the reference centerline at normalized parameters 0, 0.1, 0.2
                        // and so on, up to just under 1, so the far endpoint itself is not
                        // sampled.
                        for (double t = 0; t < 1; t = t + 0.1)
                        {
                            DistAndTagDataPoint distandTagPoint = new DistAndTagDataPoint();
                            var mainPipePoint = referenceCurve.Evaluate(t, true);

                            var branchCurve = EvenlyDistributeGen.GetPipeCenterline(pipe);
                            // Projects the sample point onto the branch centerline; Distance is
                            // how far the point lies from its projection on that curve.
                            var result = branchCurve.Project(mainPipePoint);
                            var distanceToBranchPipe = result.Distance;

                            distandTagPoint.Distance = distanceToBranchPipe;
                            distandTagPoint.Abbrevation = description;
                            distandTagPoint.Diameter = pipeDiameter;
                            distandTagPoint.PipeMaxXorY = MaxPipeX(pipe);

                            distPoint.Add(distandTagPoint);
                        }
                    }
                    else
                    {
                        for (double t = 0; t < 1; t = t + 0.1)
                        {
                            DistAndTagDataPoint distandTagPoint = new DistAndTagDataPoint();
                            var mainPipePoint = referenceCurve.Evaluate(t, true);

                            var branchCurve = EvenlyDistributeGen.GetPipeCenterline(pipe);
                            var result = branchCurve.Project(mainPipePoint);
                            var distanceToBranchPipe = result.Distance;

                            distandTagPoint.Distance = distanceToBranchPipe;
                            distandTagPoint.PipeMaxXorY = MaxPipeY(pipe);

                            distPoint.Add(distandTagPoint);
                        }
                    }
                    // For example, if samples give 2.4, 1.1 and 3.0, the pipe's ShortestDistance
                    // becomes 1.1.
                    var distanceAndTag = distPoint.OrderBy(item => item.Distance)
                                                  .First(); //The closest point with its diameter and description

                    pipeTagData.Pipe = pipe;
                    pipeTagData.ShortestDistance = distanceAndTag.Distance;
                    pipeTagData.Diameter = distanceAndTag.Diameter;
                    pipeTagData.Abbrevation = distanceAndTag.Abbrevation;
                    pipeTagData.PipeMaxXorY = distanceAndTag.PipeMaxXorY;
                    pipeTagDataDistances.Add(pipeTagData);
                }
            }
            // Sorting by distance decides stacking order: the nearest pipe is tagged first, unless
            // BranchTagGenerator reverses the list.
            return pipeTagDataDistances
                .OrderBy(item => item.ShortestDistance)
                .ToList();
        }

        /// <summary>
        /// Looks through the IndependentTag elements that depend on the pipe. It reports a tag
        /// whose Name equals the given tag type's name; if several match, the last one found is
        /// kept.
        /// </summary>
        public static ImaTag imaLiTag(Document doc,
                                      View view,
                                      Pipe pipe,
                                      FamilySymbol pipeTag)
        {
            //Pronalazenje da li ima Tagova oblika i pravca                   

            var pipeDependentElementIds = pipe.GetDependentElements(new ElementClassFilter(typeof(IndependentTag)));

            ImaTag imaTagInfo = new ImaTag();
            imaTagInfo.HasTag = false;
            imaTagInfo.TagElement = null;

            // With no dependent tags the default result, HasTag false and TagElement null, is
            // returned.
            if (pipeDependentElementIds.Count != 0)
            {
                foreach (ElementId id in pipeDependentElementIds)
                {
                    IndependentTag independentTag = doc.GetElement(id) as IndependentTag;

                    if (independentTag.Name == pipeTag.Name)
                    {
                        imaTagInfo.HasTag = true;
                        imaTagInfo.TagElement = independentTag;
                    }
                }
            }
            return imaTagInfo;
        }

        /// <summary>
        /// Opens its own transaction, so it must be called while no other transaction is open on
        /// the document; it does nothing when HasTag is false.
        /// </summary>
        public static void deleteTag(Document doc, ImaTag tagInfo)
        {
            if (tagInfo.HasTag)
            {
                using (Transaction t = new Transaction(doc, "Delete existing tag"))
                {
                    t.Start();
                    doc.Delete(tagInfo.TagElement.Id);
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Computes where the first tag of the column goes. Any element that is not a spot
        /// elevation gets the origin (0,0,0), and Z is always 0.
        /// </summary>
        public static XYZ FirstTagPosition(SpotDimension spotDim,
                                           List<PipeTagDataDistance> pipeList,
                                           double offsetXr,
                                           double offsetYr,
                                           double offsetXl,
                                           double offsetYl)
        {
            // Largest PipeMaxXorY over all listed pipes; it is only used when the leader points
            // left.
            double maxPipeX = pipeList.Select(l => l.PipeMaxXorY).Max(); //Max X koordinata

            XYZ posTag = new XYZ();

            //Dobijanje SpotDimension Last Pipe Tag Pozicije
            if (spotDim.Category.BuiltInCategory == BuiltInCategory.OST_SpotElevations)
            {
                //Leader za X position
                XYZ leaderEndPosition = spotDim.LeaderEndPosition;
                XYZ leaderShoulderPosition = spotDim.LeaderShoulderPosition;

                double xEnd = leaderEndPosition.X;
                double yEnd = leaderEndPosition.Y;

                //leader position ili drugaciji vektor provjere lijevo desno.
                if (xEnd > leaderShoulderPosition.X)
                {
                    // Leader end to the right of the shoulder: the tag is placed at the leader
                    // end, moved by the right-hand offsets.
                    posTag = new XYZ(xEnd + offsetXr, yEnd + offsetYr, 0);
                }
                else
                {
                    // Otherwise X is one unit past the farthest pipe extent, and Y is the leader
                    // end Y plus the left offset.
                    posTag = new XYZ(maxPipeX + 1, yEnd + offsetYl, 0);
                }
            }
            return posTag;
        }

        /// <summary>
        /// Must run inside an open transaction. It creates a horizontal tag without a leader,
        /// tagging by category, then switches it to the requested type only when it tags an element
        /// and is in the pipe tag category.
        /// </summary>
        public static IndependentTag TagGen(Document doc,
                                            View view,
                                            Pipe pipe,
                                            XYZ pozicija,
                                            FamilySymbol pipeTag)
        {
            Reference refPipe = new Reference(pipe);

            IndependentTag iTag = IndependentTag
                .Create(doc, view.Id, refPipe, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, pozicija);

            if (iTag.GetTaggedLocalElementIds().Count > 0)
            {
                if (iTag.Category.BuiltInCategory == BuiltInCategory.OST_PipeTags)
                {
                    iTag.ChangeTypeId(pipeTag.Id);
                }
            }
            return iTag;
        }

        /// <summary>
        /// Places, measures and aligns the whole column in one transaction, so the caller must not
        /// have one open. The caller's pipeList is changed in place: it is reversed when reverse is
        /// true, and its first entry is removed after that pipe is tagged.
        /// </summary>
        public static void BranchTagGenerator(Document doc,
                                              UIApplication uiapp,
                                              View view,
                                              List<PipeTagDataDistance> pipeList,
                                              SpotDimension spotDimension,
                                              FamilySymbol pipeTag,
                                              double offsetXr,
                                              double offsetYr,
                                              double offsetXl,
                                              double offsetYl,
                                              bool reverse,
                                              double offsetIzmedjuTagova=0)
        {
            List<TagMoveData> tagMoveData = new List<TagMoveData>();

            double maxRightDirectionValue = 0;

            string tagFamily = pipeTag.Family.Name;
            // Text size is read from the tag family and scaled by the view, so tag spacing follows
            // how large the text prints. For example, a height of 0.008 at scale 100 gives 0.8
            // model units.
            TagTextDim tagTextDim = TextSizeFromFamily(uiapp, tagFamily);
            int globalScale = view.Scale;
            double tagTextHeightWScale = tagTextDim.Height * globalScale;
            double tagTextWidthWScale = tagTextDim.Width * globalScale;

            using (Transaction t = new Transaction(doc, "Generate Branch Tags"))
            {
                t.Start();

                //font olny tag actavation
                if (pipeTag.IsActive == false)
                {
                    // A family symbol has to be active before tags of that type are created.
                    pipeTag.Activate();
                }

                double spaceBetweenTags = 0;
                /////podaci za stvaranje taga. prva pozicija i ostale pozicije + lista cija je promjena odgovarajuca

                //Reverse order
                if (reverse == true)
                {
                    pipeList.Reverse();
                }

                // Raises both vertical offsets by one scaled text height before computing the
                // first position.
                double ofYrr = offsetYr + tagTextHeightWScale;
                double ofYll = offsetYl + tagTextHeightWScale;

                Pipe firstPipe = pipeList.First().Pipe;
                XYZ firstPipeTagPosition = FirstTagPosition(spotDimension, pipeList, offsetXr, ofYrr, offsetXl, ofYll);
                IndependentTag firstPipeTag = TagGen(doc, view, firstPipe, firstPipeTagPosition, pipeTag); //Generisi novi o null kao i bounding box

                TagMoveData firstTagMove = tagMoveDataGen(view, firstPipeTag); //inf za sortiranje prvi null check

                // A null result means the tag's bounding box could not be read in this view.
                if (firstTagMove == null) //SECTION
                {
                    // The tag created first is deleted, so the pipe keeps only the new one.
                    doc.Delete(firstPipeTag.Id);
                    firstPipeTag = null;


                    //Obezbijedi da se tag generise zbog pomjeranja u odnosu na ostali tag elemente, bez obzira ulazi li ili ne ulazi. Tu je cropserija potencijalna greska
                    bool viewCrop = view.CropBoxActive;

                    bool cropVisible = false;
                    if (viewCrop)
                    {
                        cropVisible = view.CropBoxVisible;
                    }
                    {
                        // The crop box is turned off only for the time needed to recreate and
                        // measure the tag; its active and visible flags are restored right after.
                        if (viewCrop) view.CropBoxActive = false;

                        firstPipeTag = TagGen(doc, view, firstPipe, firstPipeTagPosition, pipeTag);
                        firstTagMove = tagMoveDataGen(view, firstPipeTag); //inf za sortiranje
                    }
                    if (viewCrop)
                    {
                        view.CropBoxActive = true;
                        view.CropBoxVisible = cropVisible;
                    }
                }


                tagMoveData.Add(firstTagMove);

                // Each later tag sits a fixed step above the first. For example, a scaled text
                // height of 0.8 and offsetIzmedjuTagova of 0.2 give a step of 1.0, so the third
                // tag (size 2) goes at the first tag's Y plus 2.0 and keeps the same X.
                spaceBetweenTags = tagTextHeightWScale + offsetIzmedjuTagova;
                int size = 1;
                // The first pipe is already tagged, so it is dropped before the loop to keep size
                // counting from 1.
                pipeList.RemoveAt(0);

                foreach (PipeTagDataDistance ptDist in pipeList)
                {
                    //RAzmak n*1
                    double spaceBetweenTagsY = spaceBetweenTags * size;

                    //y zbir x ostaje isti
                    double y = firstPipeTagPosition.Y + spaceBetweenTagsY;
                    XYZ pozicija = new XYZ(firstPipeTagPosition.X, y, 0);

                    IndependentTag generatedTag = TagGen(doc, view, ptDist.Pipe, pozicija, pipeTag);                    

                    TagMoveData genTagMove = tagMoveDataGen(view, generatedTag); //inf za sortiranje
                    // A later tag outside the active crop is measured with the crop turned off, as
                    // the first one is, and the crop state is then restored.
                    if (genTagMove == null && view.CropBoxActive)
                    {
                        bool cropVisible = view.CropBoxVisible;
                        view.CropBoxActive = false;
                        genTagMove = tagMoveDataGen(view, generatedTag);
                        view.CropBoxActive = true;
                        view.CropBoxVisible = cropVisible;
                    }

                    tagMoveData.Add(genTagMove);
                    size++;
                }

                //vrati se dimenziji i nadji max desno i sve postavi na to mjesto
                maxRightDirectionValue = MaxRightCoordFromElev(view, spotDimension, offsetXr, offsetXl);

                // Moves each tag along the view's right direction by the gap between the target
                // and its own right extent, so all right edges line up. For example, a target of
                // 10 and a tag reaching 7.5 move that tag 2.5.
                foreach (TagMoveData tagMove in tagMoveData)
                {
                    double howMuchSpotDim = maxRightDirectionValue - tagMove.RightDirection;
                    var direction = view.RightDirection.Multiply(howMuchSpotDim);

                    ElementTransformUtils.MoveElement(doc, tagMove.Tag.Id, direction);
                }

                t.Commit();
            }

        }
        /// <summary>
        /// Returns null instead of throwing when the bounding box cannot be read or projected.
        /// Callers use that null as the signal to retry with the crop box off.
        /// </summary>
        public static TagMoveData tagMoveDataGen(View view, IndependentTag tag)
        {
            TagMoveData tagdat = new TagMoveData();
            try
            {
                BoundingBoxXYZ tagBox = tag.get_BoundingBox(view);
                double maxRightDirection = tagBox.Max.DotProduct(view.RightDirection);
                double minRightDirection = tagBox.Min.DotProduct(view.RightDirection);

                tagdat.Tag = tag;
                tagdat.RightDirection = maxRightDirection;
                tagdat.LeftDirection = minRightDirection;
            }
            catch
            {
                tagdat = null;
            }

            return tagdat;
        }

        /// <summary>
        /// Finds the right-direction coordinate that the tag column should end at. It returns 0
        /// when the element is not a spot elevation.
        /// </summary>
        public static double MaxRightCoordFromElev(View view,
                                                   SpotDimension spotDimension,
                                                   double offsetXr,
                                                   double offsetXl)
        {
            double maxDirectionValue = 0;
            if (spotDimension.Category.BuiltInCategory == BuiltInCategory.OST_SpotElevations)
            {                

                //Leader za X position
                XYZ spotDimTextPosition = spotDimension.TextPosition;
                XYZ spotDimLeaderPosition = spotDimension.LeaderEndPosition;

                // Text to the right of the leader end: the target is the spot's bounding box
                // maximum, pushed right by offsetXr in world X.
                if (spotDimTextPosition.X > spotDimLeaderPosition.X)
                {
                    //Max X desno i pomjeri
                    BoundingBoxXYZ spotDimBoundRct = spotDimension.get_BoundingBox(view);
                    XYZ maxBoundPoint = spotDimBoundRct.Max;

                    XYZ translatedMaxPoint = new XYZ(maxBoundPoint.X + offsetXr, maxBoundPoint.Y, maxBoundPoint.Z);
                    maxDirectionValue = translatedMaxPoint.DotProduct(view.RightDirection);
                }
                else
                {
                    // Otherwise the target is the text position, pulled left by offsetXl in world
                    // X.
                    XYZ translatedMaxPoint = new XYZ(spotDimTextPosition.X - offsetXl, spotDimTextPosition.Y, spotDimTextPosition.Z);
                    maxDirectionValue = translatedMaxPoint.DotProduct(view.RightDirection);
                }
            }
            return maxDirectionValue;
        }

        /// <summary>
        /// Opens the named family for editing and returns the largest text height and width among
        /// its TextElements. Both stay 0 when no family with that name exists.
        /// </summary>
        public static TagTextDim TextSizeFromFamily(UIApplication uiapp, string familyName)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            TagTextDim tgDim = new TagTextDim();
            double maxTextHeigth = 0;
            double maxTextWidth = 0;

            var selectedFamily = new FilteredElementCollector(doc)
            .OfClass(typeof(Family))
            .Cast<Family>()
            .FirstOrDefault(f => f.Name.Equals(familyName));

            //Start new document with target family
            if (selectedFamily?.Name != null)
            {
                Document famDoc = doc.EditFamily(selectedFamily);
                try
                {
                    var textElems = new FilteredElementCollector(famDoc)
                .OfClass(typeof(TextElement))
                .Cast<TextElement>();
                    // Max throws on an empty sequence, so a family with no text elements ends the
                    // call with an exception after the family document is closed.
                    maxTextHeigth = textElems.Select(l => l.Height).Max();
                    maxTextWidth = textElems.Select(l => l.Width).Max();
                }
                finally
                {
                    // The family document is closed even when reading the text sizes throws.
                    famDoc.Close(false);
                }
            }

            tgDim.Height = maxTextHeigth;
            tgDim.Width = maxTextWidth;

            return tgDim;
        }

        #region Helper functions
        /// <summary>
        /// Returns the larger X of the pipe's two centerline endpoints; the pipe's location must be
        /// a LocationCurve.
        /// </summary>
        public static double MaxPipeX(Pipe pipe)
        {
            double maximumPipeX = 0;
            LocationCurve pipeCurve = pipe.Location as LocationCurve;
            Curve curve = pipeCurve.Curve;

            double start = curve.GetEndPoint(0).X;
            double end = curve.GetEndPoint(1).X;

            if(start>end)
            {
                maximumPipeX = start;
            }
            else
            {
                maximumPipeX = end;
            }
            return maximumPipeX;
        }

        /// <summary>
        /// Same as MaxPipeX but for Y; PipesTagData uses it outside floor plans.
        /// </summary>
        public static double MaxPipeY(Pipe pipe)
        {
            double maximumPipeY = 0;
            LocationCurve pipeCurve = pipe.Location as LocationCurve;
            Curve curve = pipeCurve.Curve;

            double start = curve.GetEndPoint(0).Y;
            double end = curve.GetEndPoint(1).Y;

            if (start > end)
            {
                maximumPipeY = start;
            }
            else
            {
                maximumPipeY = end;
            }
            return maximumPipeY;
        }
        #endregion
    }
}
