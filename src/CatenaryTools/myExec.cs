/*
 * Opens Form1 from a Revit command. Show is modeless, so Execute returns Succeeded at once while
 * the form stays open, and edits reach disk only through its save button.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：打开配置窗口
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class myExec:IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Form1 f = new Form1();
            f.Show();
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

    }
}
