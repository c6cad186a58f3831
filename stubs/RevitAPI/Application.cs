// Stand-in for the CAD host's API (Autodesk.Revit.ApplicationServices, .Creation, .Attributes): the application, its creation objects and the command attributes.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Autodesk.Revit.Creation.Application Create = new Autodesk.Revit.Creation.Application();
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Options NewGeometryOptions()
        {
            return new Options();
        }
    }

    /// <summary>
    /// This class is empty in this stub, unlike Revit, whose creation document offers methods that
    /// make new elements.
    /// </summary>
    public class Document
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual
    }

    public enum RegenerationOption
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionMode Mode;

        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationOption Option;

        public RegenerationAttribute(RegenerationOption option)
        {
            Option = option;
        }
    }
}
