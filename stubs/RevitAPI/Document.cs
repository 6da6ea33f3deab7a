// Stand-in for Revit's API: the document, its transactions, collectors, filters and length units.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private long nextId = 1;

        public Document()
        {
            ProjectInformation = new ProjectInfo(this);
        }

        public ProjectInfo ProjectInformation { get; }
        public View ActiveView { get; set; }

        internal IEnumerable<Element> Elements => elements;
        internal Transaction OpenTransaction { get; set; }

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(nextId++);
        }

        /// <summary>As in Revit, the model changes only inside an open transaction.</summary>
        internal void Modifying()
        {
            if (OpenTransaction == null)
                throw new InvalidOperationException("Modifying the document is forbidden: no transaction is open.");
        }

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id == id);
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        public Units GetUnits() => new Units();

        /// <summary>Removes the element and, in turn, every element that depends on it.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Modifying();
            var deleted = new List<ElementId>();
            Element element = GetElement(elementId);
            if (element == null)
                throw new ArgumentException("The element does not exist in the document.");
            foreach (ElementId dependent in element.GetDependentElements(null))
                deleted.AddRange(Delete(dependent));
            elements.Remove(element);
            deleted.Add(elementId);
            return deleted;
        }

        /// <summary>
        /// Returns the family's single stored document and allows an open transaction, unlike
        /// Revit, which opens a family document for editing and throws while the document is being
        /// modified.
        /// </summary>
        public Document EditFamily(Family family) => family.FamilyDocument;

        /// <summary>
        /// Does nothing and always returns true, unlike Revit, which closes the document.
        /// </summary>
        public bool Close(bool saveModified) => true;
    }

    public class ElementSet
    {
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            if (document.OpenTransaction != null)
                throw new InvalidOperationException("Another transaction is already open on this document.");
            document.OpenTransaction = this;
        }

        public void Commit()
        {
            if (document.OpenTransaction != this)
                throw new InvalidOperationException("The transaction has not been started.");
            document.OpenTransaction = null;
        }

        /// <summary>
        /// Disposing without Commit only closes the transaction here and keeps every change, unlike
        /// Revit, which rolls the changes back.
        /// </summary>
        public void Dispose()
        {
            if (document.OpenTransaction == this)
                document.OpenTransaction = null;
        }
    }

    /// <summary>Groups transactions under one name; there is no undo here, so it only checks its order.</summary>
    public class TransactionGroup
    {
        private readonly Document document;

        public TransactionGroup(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            if (document.OpenTransaction != null)
                throw new InvalidOperationException("A transaction group cannot start inside a transaction.");
        }

        /// <summary>
        /// Does nothing here, while Revit merges the group's transactions into one undo step.
        /// </summary>
        public void Assimilate()
        {
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            document.Modifying();
            document.GetElement(elementToMove).MoveBy(translation);
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            this.category = category;
        }

        internal override bool Passes(Element element) => element.Category?.BuiltInCategory == category;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly ICollection<BuiltInCategory> categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            this.categories = categories;
        }

        internal override bool Passes(Element element) =>
            element.Category != null && categories.Contains(element.Category.BuiltInCategory);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type;
        }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        /// <summary>
        /// Iterating a collector with no filter works here, unlike Revit, which throws until a
        /// filter is applied.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            elements = document.Elements.ToList();
        }

        /// <summary>The model elements and the elements that the view owns.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            elements = document.Elements
                .Where(e => e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId)
                .ToList();
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.Passes).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            elements = elements.Where(e => !(e is ElementType)).ToList();
            return this;
        }

        public IList<Element> ToElements() => elements.ToList();

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's units: lengths are shown and typed in millimetres.</summary>
    public class Units
    {
        internal const double MillimetresPerFoot = 304.8;

        internal Units()
        {
        }

        internal static string FormatLength(double feet) =>
            (feet * MillimetresPerFoot).ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class ForgeTypeId
    {
        internal ForgeTypeId()
        {
        }
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId();
    }

    public static class UnitFormatUtils
    {
        /// <summary>A plain decimal number in the document's length unit gives feet; other text gives false.</summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            const NumberStyles plain = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                                       NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            bool parsed = double.TryParse(stringToParse, plain, CultureInfo.InvariantCulture, out value);
            value = parsed ? value / Units.MillimetresPerFoot : 0;
            return parsed;
        }
    }
}
