/*
 * Revit command that opens a small floating export toolbar window, creating it once and reusing
 * the same instance on later runs.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace CDSRevitDLL
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RALRANORTollbar : IExternalCommand
    {
        /// <summary>
        /// Static, so the form outlives each Execute call; later runs keep the ExternalCommandData
        /// passed on the first one.
        /// </summary>
        static RALRANORToolForm aTool;

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Document revDoc = commandData.Application.ActiveUIDocument.Document;
            if (aTool == null)
            {
                aTool = new RALRANORToolForm(commandData);
            }
            aTool.Show();
            
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
