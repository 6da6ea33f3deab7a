// Stand-in for Revit's UI API: picks are read from standard input as element ids; an empty line or the end of input cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Element
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>One id; an id the filter refuses is asked for again.</summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                IList<Reference> picked = PickObjects(objectType, selectionFilter, statusPrompt);
                if (picked.Count == 1) return picked[0];
            }
        }

        /// <summary>Ids separated by spaces on one line; ids the filter refuses are left out.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Console.WriteLine(statusPrompt + ":");
            string line = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(line))
                throw new Exceptions.OperationCanceledException("The user cancelled the pick.");
            return line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(text => long.TryParse(text, out long id) ? document.GetElement(new ElementId(id)) : null)
                .Where(element => element != null && selectionFilter.AllowElement(element))
                .Select(element => new Reference(element))
                .ToList();
        }
    }
}
