// Stand-in for Revit's API: views, their directions, crop, temporary modes and category visibility.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        FloorPlan,
        Section,
        DraftingView,
        ThreeD
    }

    public enum TemporaryViewMode
    {
        TemporaryHideIsolate,
        TemporaryViewProperties
    }

    public enum PlanViewPlane
    {
        CutPlane,
        BottomClipPlane
    }

    public class View : Element
    {
        private HashSet<ElementId> isolated;
        private HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        private HashSet<ElementId> rememberedHiddenCategories;
        private ElementId temporaryViewPropertiesId = ElementId.InvalidElementId;
        private bool cropBoxActive;
        private bool cropBoxVisible;

        internal View(Document document, ViewType viewType, XYZ rightDirection, XYZ upDirection) : base(document, BuiltInCategory.OST_Views)
        {
            ViewType = viewType;
            RightDirection = rightDirection.Normalize();
            UpDirection = upDirection.Normalize();
        }

        public ViewType ViewType { get; }
        public int Scale { get; set; } = 100;
        public XYZ RightDirection { get; internal set; }
        public XYZ UpDirection { get; }
        /// <summary>Towards the viewer: right crossed with up.</summary>
        public XYZ ViewDirection => RightDirection.CrossProduct(UpDirection);

        public bool CropBoxActive
        {
            get => cropBoxActive;
            set { Document.Modifying(); cropBoxActive = value; }
        }

        public bool CropBoxVisible
        {
            get => cropBoxVisible;
            set { Document.Modifying(); cropBoxVisible = value; }
        }

        internal virtual bool InCrop(XYZ point) => true;

        public TemporaryViewModes TemporaryViewModes => new TemporaryViewModes(this);

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            Document.Modifying();
            isolated = new HashSet<ElementId>(elementIds);
        }

        public bool IsElementVisibleInTemporaryViewMode(TemporaryViewMode mode, ElementId elementId) =>
            mode != TemporaryViewMode.TemporaryHideIsolate || isolated == null || isolated.Contains(elementId);

        internal bool IsModeActive(TemporaryViewMode mode) =>
            mode == TemporaryViewMode.TemporaryHideIsolate ? isolated != null : temporaryViewPropertiesId != ElementId.InvalidElementId;

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            Document.Modifying();
            if (hide) hiddenCategories.Add(categoryId);
            else hiddenCategories.Remove(categoryId);
        }

        /// <summary>Remembers the view's hidden categories, to be put back when the mode ends.</summary>
        public bool EnableTemporaryViewPropertiesMode(ElementId templateId)
        {
            Document.Modifying();
            rememberedHiddenCategories = new HashSet<ElementId>(hiddenCategories);
            temporaryViewPropertiesId = templateId;
            return true;
        }

        public ElementId GetTemporaryViewPropertiesId() => temporaryViewPropertiesId;

        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            Document.Modifying();
            if (mode == TemporaryViewMode.TemporaryHideIsolate)
            {
                isolated = null;
            }
            else if (temporaryViewPropertiesId != ElementId.InvalidElementId)
            {
                hiddenCategories = rememberedHiddenCategories;
                temporaryViewPropertiesId = ElementId.InvalidElementId;
            }
        }
    }

    public class TemporaryViewModes
    {
        private readonly View view;

        internal TemporaryViewModes(View view)
        {
            this.view = view;
        }

        public bool IsModeActive(TemporaryViewMode mode) => view.IsModeActive(mode);

        public void DeactivateMode(TemporaryViewMode mode) => view.DisableTemporaryViewMode(mode);
    }

    public class PlanViewRange
    {
        private readonly ElementId levelId;

        internal PlanViewRange(ElementId levelId)
        {
            this.levelId = levelId;
        }

        /// <summary>
        /// This gives the plan's level for every plane, where in Revit each plane of the range can
        /// have its own level; the offsets below are fixed here instead of being read from the
        /// view.
        /// </summary>
        public ElementId GetLevelId(PlanViewPlane plane) => levelId;

        /// <summary>The cut plane lies four feet above the level, the bottom of the range on it.</summary>
        public double GetOffset(PlanViewPlane plane) => plane == PlanViewPlane.CutPlane ? 4.0 : 0.0;
    }

    public class ViewPlan : View
    {
        private readonly Level level;

        /// <summary>
        /// Revit makes plans only through ViewPlan.Create with a view family type; here the plan is
        /// built directly on a level.
        /// </summary>
        public ViewPlan(Document document, Level level) : base(document, ViewType.FloorPlan, new XYZ(1, 0, 0), new XYZ(0, 1, 0))
        {
            this.level = level;
        }

        public PlanViewRange GetViewRange() => new PlanViewRange(level.Id);
    }

    public class ViewDrafting : View
    {
        public ViewDrafting(Document document) : base(document, ViewType.DraftingView, new XYZ(1, 0, 0), new XYZ(0, 1, 0)) { }
    }

    public class View3D : View
    {
        public View3D(Document document) : base(document, ViewType.ThreeD, new XYZ(1, -1, 0), XYZ.BasisZ) { }
    }

    /// <summary>A vertical section; its marker (category OST_Viewers) is made with it, and the view depends on the marker.</summary>
    public class ViewSection : View
    {
        private const double HalfSize = 10;

        /// <summary>
        /// Revit makes sections through ViewSection.CreateSection from a section box; here only an
        /// origin and a right direction are given, and up is always vertical.
        /// </summary>
        public ViewSection(Document document, XYZ origin, XYZ rightDirection) : base(document, ViewType.Section, rightDirection, XYZ.BasisZ)
        {
            Origin = origin;
            HostId = new SectionMarker(document, this).Id;
        }

        public XYZ Origin { get; internal set; }

        /// <summary>In view coordinates: twenty feet wide and high about the origin, ten deep behind it.</summary>
        public BoundingBoxXYZ CropBox => new BoundingBoxXYZ
        {
            Min = new XYZ(-HalfSize, -HalfSize, -HalfSize),
            Max = new XYZ(HalfSize, HalfSize, 0),
            Transform = new Transform(Origin, RightDirection, UpDirection, ViewDirection)
        };

        internal override bool InCrop(XYZ point)
        {
            XYZ local = point - Origin;
            return !CropBoxActive ||
                   (Math.Abs(local.DotProduct(RightDirection)) <= HalfSize && Math.Abs(local.DotProduct(UpDirection)) <= HalfSize);
        }
    }

    /// <summary>The marker of a section in other views: moving or turning it moves or turns the section.</summary>
    internal class SectionMarker : Element
    {
        private readonly ViewSection section;
        private readonly Location location;

        internal SectionMarker(Document document, ViewSection section) : base(document, BuiltInCategory.OST_Viewers)
        {
            this.section = section;
            location = new Location(this);
        }

        public override Location Location => location;

        internal override void MoveBy(XYZ translation) => section.Origin += translation;

        /// <summary>Turns the section's origin and directions about the vertical axis.</summary>
        internal override bool RotateBy(Line axis, double angle)
        {
            // Only the axis's first end point is read and its direction is ignored, where Revit
            // turns about the line as given.
            XYZ centre = axis.GetEndPoint(0);
            XYZ offset = section.Origin - centre;
            section.Origin = centre + Turned(new XYZ(offset.X, offset.Y, 0), angle) + new XYZ(0, 0, offset.Z);
            section.RightDirection = Turned(section.RightDirection, angle);
            return true;
        }

        private static XYZ Turned(XYZ v, double angle) =>
            new XYZ(v.X * Math.Cos(angle) - v.Y * Math.Sin(angle), v.X * Math.Sin(angle) + v.Y * Math.Cos(angle), v.Z);
    }
}
