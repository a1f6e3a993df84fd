/*
 * Has the user pick two elements in turn, gathers each one's connectors and passes four of them to
 * execOK, which is inherited from CatenaryDropperCommand. Any failure, a cancelled pick included,
 * ends in an error dialog, and Succeeded is still returned.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：两个单腕臂之间的承力索、接触线和吊弦
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class SingleArmCatenaryCommand : CatenaryDropperCommand, IExternalCommand
    {
        /// <summary>
        /// Declared new. Because the class lists IExternalCommand again, Revit's call through that
        /// interface reaches this method instead of the inherited Execute.
        /// </summary>
        public new Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            try
            {
                Reference refElem1 = uiDoc.Selection.PickObject(ObjectType.Element, "请选择单腕臂");
                Reference refElem2 = uiDoc.Selection.PickObject(ObjectType.Element, "请选择单腕臂");
                List<Connector> AConnectors = GetConnectors(GetConnectorSet(doc.GetElement(refElem1)));
                List<Connector> BConnectors = GetConnectors(GetConnectorSet(doc.GetElement(refElem2)));
                // 较高的连接件接承力索，较低的接接触线
                execOK(doc, GetMaxConnector2(AConnectors), GetMaxConnector2(BConnectors), GetMinConnector2(AConnectors), GetMinConnector2(BConnectors));
            }
            catch (Exception ex)
            {
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
            }
            return Result.Succeeded;
        }
    }
}
