// Stand-in for Revit's API: attributes, the application object, exceptions, and namespaces the add-in only imports.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal Application()
        {
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown when the user cancels a pick.</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.Structure
{
    internal static class NamespacePlaceholder
    {
    }
}
