using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace SELMEMEX.SelectionFilters.SelectionFiltersGen
{
    // filteri za selekciju: propustaju samo elemente koje alat obradjuje, reference se ne biraju

    /// <summary>
    /// Pipes only.
    /// </summary>
    public class PipeSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Pipe;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Pipes and detail lines, the two kinds AlignSectionTool aligns a section to.
    /// </summary>
    public class PipeOrLineSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Pipe || elem is DetailLine;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Section markers; AlignSectionGen reads the section view that depends on the marker.
    /// </summary>
    public class SectionSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem.Category != null && elem.Category.BuiltInCategory == BuiltInCategory.OST_Viewers;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Spot elevations.
    /// </summary>
    public class SpotDimensionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is SpotDimension && elem.Category.BuiltInCategory == BuiltInCategory.OST_SpotElevations;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
