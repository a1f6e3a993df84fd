/*
 * A ribbon command that only shows a fixed notice dialog with author and contact text; it reads
 * nothing from the document and changes nothing.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;

namespace CatenaryTools
{
    /// <summary>
    /// Manual mode leaves any transaction to the command, and this one opens none.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    class AboutCommand : IExternalCommand
    {
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                TaskDialog.Show("温馨提示", "作者:dorvedor\n" +
                    
                    "联系方式:QQ10000001");
            }
            catch (Exception ex)
            {
                // The error text joins the message, the inner exception and the source with no
                // separators.
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
            }
            // Returns Succeeded even when an exception is shown.
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
