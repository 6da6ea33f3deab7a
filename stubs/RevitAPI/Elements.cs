// Stand-in for Revit's API: elements, their ids, categories, parameters and locations.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_ProjectInformation = -2000100,
        OST_Levels,
        OST_Views,
        OST_Viewers,
        OST_Lines,
        OST_SpotElevations,
        OST_PipeCurves,
        OST_PipeFitting,
        OST_PipeAccessory,
        OST_PipeInsulations,
        OST_PlumbingFixtures,
        OST_MechanicalEquipment,
        OST_FabricationHangers,
        OST_Sprinklers,
        OST_PipeTags
    }

    public enum BuiltInParameter
    {
        RBS_PIPING_SYSTEM_TYPE_PARAM,
        ALL_MODEL_DESCRIPTION,
        RBS_PIPE_DIAMETER_PARAM,
        RBS_OFFSET_PARAM,
        RBS_PIPE_TOP_ELEVATION,
        RBS_PIPE_BOTTOM_ELEVATION,
        RBS_START_LEVEL_PARAM,
        RBS_END_LEVEL_PARAM
    }

    public class ElementId : IEquatable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1L);

        internal ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory category) : this((long)category) { }

        internal long Value { get; }

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            BuiltInCategory = category;
        }

        public BuiltInCategory BuiltInCategory { get; }
    }

    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }
    }

    public class ReferenceArray
    {
        private readonly List<Reference> references;

        internal ReferenceArray(params Reference[] references)
        {
            this.references = references.ToList();
        }

        public Reference this[int index] => references[index];
    }

    /// <summary>A value of an element, read and written through its owner.</summary>
    public class Parameter
    {
        private readonly Element owner;
        private readonly Func<object> read;
        private readonly Action<object> write;

        internal Parameter(Element owner, Func<object> read, Action<object> write = null)
        {
            this.owner = owner;
            this.read = read;
            this.write = write;
        }

        public double AsDouble() => read() is double value ? value : 0;

        public ElementId AsElementId() => read() as ElementId ?? ElementId.InvalidElementId;

        /// <summary>Text as shown: lengths in the document's unit, ids as the element's name.</summary>
        public string AsValueString()
        {
            object value = read();
            if (value is double length) return Units.FormatLength(length);
            if (value is ElementId id) return owner.Document.GetElement(id)?.Name;
            return value as string;
        }

        public bool Set(double value) => Write(value);
        public bool Set(ElementId value) => Write(value);

        private bool Write(object value)
        {
            if (write == null) return false;
            owner.Document.Modifying();
            write(value);
            return true;
        }
    }

    public class Location
    {
        internal Location(Element owner)
        {
            Owner = owner;
        }

        internal Element Owner { get; }

        public bool Rotate(Line axis, double angle)
        {
            Owner.Document.Modifying();
            return Owner.RotateBy(axis, angle);
        }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Element owner, Curve curve) : base(owner)
        {
            Curve = curve;
        }

        public Curve Curve { get; internal set; }
    }

    public class Element
    {
        private readonly BuiltInCategory category;
        private readonly string systemTypeName;
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        internal Element(Document document, BuiltInCategory category)
        {
            Document = document;
            this.category = category;
            Id = document.Add(this);
        }

        /// <summary>A plain model element of a category, carrying a piping system type (a fitting, an accessory, insulation).</summary>
        public Element(Document document, BuiltInCategory category, string systemTypeName) : this(document, category)
        {
            this.systemTypeName = systemTypeName;
        }

        public Document Document { get; }
        public ElementId Id { get; }
        public virtual string Name { get; internal set; } = "";
        public Category Category => category == BuiltInCategory.INVALID ? null : new Category(category);
        public virtual Location Location => null;

        /// <summary>The view that owns this element, or invalid for a model element.</summary>
        internal ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The element that this one depends on, and is deleted with.</summary>
        internal ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public virtual Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM && systemTypeName != null
                ? new Parameter(this, () => systemTypeName)
                : null;

        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e.HostId == Id && (filter == null || filter.Passes(e))).Select(e => e.Id).ToList();

        /// <summary>
        /// Elements without an override give null here, while Revit gives a box for model elements
        /// that have geometry.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view) => null;

        public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out Entity entity) ? entity : new Entity();

        public void SetEntity(Entity entity)
        {
            Document.Modifying();
            entities[entity.Schema.GUID] = entity;
        }

        internal virtual void MoveBy(XYZ translation) =>
            throw new InvalidOperationException("This element cannot be moved.");

        internal virtual bool RotateBy(Line axis, double angle) => false;
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, BuiltInCategory category, string name) : base(document, category)
        {
            Name = name;
        }
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, BuiltInCategory.OST_ProjectInformation) { }
    }

    public class Level : Element
    {
        public Level(Document document, string name, double elevation) : base(document, BuiltInCategory.OST_Levels)
        {
            Name = name;
            Elevation = elevation;
        }

        public double Elevation { get; }
    }

    public class DetailLine : Element
    {
        private readonly LocationCurve location;

        public DetailLine(Document document, View view, Line line) : base(document, BuiltInCategory.OST_Lines)
        {
            OwnerViewId = view.Id;
            location = new LocationCurve(this, line);
        }

        public override Location Location => location;

        internal override void MoveBy(XYZ translation) => location.Curve = ((Line)location.Curve).Moved(translation);
    }

    public class SpotDimension : Element
    {
        public SpotDimension(Document document, View view, Element host, XYZ leaderEnd, XYZ leaderShoulder, XYZ textPosition)
            : base(document, BuiltInCategory.OST_SpotElevations)
        {
            OwnerViewId = view.Id;
            References = new ReferenceArray(new Reference(host));
            LeaderEndPosition = leaderEnd;
            LeaderShoulderPosition = leaderShoulder;
            TextPosition = textPosition;
        }

        public ReferenceArray References { get; }
        public XYZ LeaderEndPosition { get; }
        public XYZ LeaderShoulderPosition { get; }
        public XYZ TextPosition { get; }

        public override BoundingBoxXYZ get_BoundingBox(View view) => BoundingBoxXYZ.Around(LeaderEndPosition, TextPosition);
    }

    /// <summary>A loadable family; its family document holds the family's text.</summary>
    public class Family : Element
    {
        public Family(Document document, string name) : base(document, BuiltInCategory.INVALID)
        {
            Name = name;
        }

        internal Document FamilyDocument { get; } = new Document();
    }

    public class FamilySymbol : ElementType
    {
        /// <summary>A pipe tag type of the family.</summary>
        public FamilySymbol(Document document, Family family, string name) : base(document, BuiltInCategory.OST_PipeTags, name)
        {
            Family = family;
        }

        public Family Family { get; }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            Document.Modifying();
            IsActive = true;
        }
    }

    /// <summary>Text in a family document; its size is in feet on paper.</summary>
    public class TextElement : Element
    {
        public TextElement(Document familyDocument, double width, double height) : base(familyDocument, BuiltInCategory.INVALID)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public enum TagMode
    {
        TM_ADDBY_CATEGORY
    }

    public enum TagOrientation
    {
        Horizontal
    }

    public class IndependentTag : Element
    {
        private FamilySymbol tagType;

        private IndependentTag(Document document, ElementId viewId, Element tagged, FamilySymbol tagType, XYZ head)
            : base(document, BuiltInCategory.OST_PipeTags)
        {
            OwnerViewId = viewId;
            HostId = tagged.Id;
            this.tagType = tagType;
            TagHeadPosition = head;
        }

        /// <summary>Tags the element with the first loaded type of its tag category.</summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader,
                                            TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            document.Modifying();
            Element tagged = document.GetElement(referenceToTag);
            if (tagged.Category?.BuiltInCategory != BuiltInCategory.OST_PipeCurves)
                throw new ArgumentException("The element has no tag category.");
            FamilySymbol firstType = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_PipeTags).Cast<FamilySymbol>().FirstOrDefault()
                ?? throw new InvalidOperationException("No tag type of the element's tag category is loaded.");
            return new IndependentTag(document, ownerDBViewId, tagged, firstType, pnt);
        }

        public override string Name => tagType.Name;
        public XYZ TagHeadPosition { get; private set; }

        public ISet<ElementId> GetTaggedLocalElementIds() => new HashSet<ElementId> { HostId };

        public ElementId ChangeTypeId(ElementId typeId)
        {
            Document.Modifying();
            tagType = (FamilySymbol)Document.GetElement(typeId);
            return typeId;
        }

        /// <summary>Centred on the head, as wide and high as the family's largest text at the view's scale; none outside an active crop.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (!view.InCrop(TagHeadPosition)) return null;
            var texts = new FilteredElementCollector(tagType.Family.FamilyDocument).OfClass(typeof(TextElement)).Cast<TextElement>().ToList();
            XYZ halfWidth = view.RightDirection.Multiply(texts.Max(t => t.Width) * view.Scale / 2);
            XYZ halfHeight = view.UpDirection.Multiply(texts.Max(t => t.Height) * view.Scale / 2);
            return BoundingBoxXYZ.Around(TagHeadPosition - halfWidth - halfHeight, TagHeadPosition + halfWidth + halfHeight);
        }

        internal override void MoveBy(XYZ translation) => TagHeadPosition += translation;
    }
}
