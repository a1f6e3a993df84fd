/*
 * Places catenary-style family instances in a Revit document. Execute has the user pick two
 * elements, requires each to expose exactly one connector, and inside one transaction has creatCLS
 * stretch a three-point adaptive family between their origins. The static helpers form a second
 * chain: execDiaoPoints turns pairs of bottom and top connectors into Dropper records, and
 * ImportInstanceToFaceAndCreatDiaos places one family instance per record on a face of a given
 * element. Every family type is found by name through GetFamilySymbolByName, and positions are
 * Revit internal feet, with 304.8 converting them to millimetres.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Windows;
using Microsoft.Win32;
using Winform = System.Windows.Forms;
using System.Drawing;
using System.IO;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace CatenaryTools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class one2one : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document document = uidoc.Document;
            try
            {
                // Cancelling either pick throws, so the catch below reports it and returns Failed.
                Reference elem = uidoc.Selection.PickObject(ObjectType.Element, "请选择具有一个节点的构件");
                Reference elem1 = uidoc.Selection.PickObject(ObjectType.Element, "请选择另一个具有一个节点的构件");
                // A pick that is not a FamilyInstance becomes null here; GetConnectorSet then
                // returns null and GetConnectors an empty list, so the count check rejects it.
                FamilyInstance ins_a = document.GetElement(elem) as FamilyInstance;
                FamilyInstance ins_b = document.GetElement(elem1) as FamilyInstance;
                ConnectorSet connectorSet1 = GetConnectorSet(ins_a);
                ConnectorSet connectorSet2 = GetConnectorSet(ins_b);

                List<Connector> aConnectors = GetConnectors(connectorSet1);
                List<Connector> bConnectors = GetConnectors(connectorSet2);

                // Both counts must be exactly one; a part with two connectors, or none, goes to
                // the message below.
                if (aConnectors.Count==bConnectors.Count && bConnectors.Count==1)
                {
                    Connector aConnector = aConnectors[0];
                    Connector bConnector = bConnectors[0];

                    // The GUID slice makes each transaction name different from the last. Disposing
                    // it rolls it back when creatCLS throws.
                    using (Transaction ts = new Transaction(document, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                    {
                        ts.Start();
                        // The single connector of each part is passed as the top pair, so the
                        // adaptive family spans the two connector origins.
                        creatCLS(document, aConnector, bConnector);
                        ts.Commit();
                    }
                }
                else
                {
                    TaskDialog.Show("提示", "前后两个构件每个必须只有一个连接点");
                }
            }
            catch (Exception ex)
            {
                
                TaskDialog.Show("发生异常", ex.Message+ex.InnerException + ex.Source);
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Succeeded is returned after a rejected pick, which shows its message and places nothing.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Builds eleven Dropper records for one span. Points are measured in millimetres along the
        /// straight bottom line tempLine: pt sits 4500 mm from the a end, pt2 sits 4500 mm before
        /// the b end, and five evenly spaced points lie between them, giving seven points. For
        /// example, a 48000 mm span puts pt at 4500, pt2 at 43500 and the inner points every 6500
        /// mm. Heights come from each point's distance to a spline through the two top origins.
        /// </summary>
        public static List<Dropper> execDiaoPoints(Document doc,Connector aConnectorBottom, Connector bConnectorBottom,Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ> points = new List<XYZ>();
            
            Line tempLine = Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);
            XYZ pt = execTPoint(tempLine, 4500);
            Line tempLine2 = Line.CreateBound(aConnectorBottom.Origin, pt);
            // tempLine2.Length is 4500 mm expressed in feet, so the argument is the span length in
            // millimetres minus 4500.
            XYZ pt2 = execTPoint1(tempLine, ((tempLine.Length - tempLine2.Length)  * 304.8));
            points.Add(pt);
            // One sixth of the pt-to-pt2 vector; multiples 1 to 5 give the five inner points, so
            // points ends up with indices 0 to 6.
            XYZ xyz= (pt2 - pt)/6;
            for (int i = 1; i <= 5; i++)
            {
                XYZ tempPoint = pt.Add(xyz.Multiply(i));
                points.Add(tempPoint);
            }
            
            points.Add(pt2);
            List<XYZ> listxyz= new List<XYZ>();
            listxyz.Add(aConnectorTop.Origin);
            // The middle spline point is the midpoint of the two top origins lowered by 500 mm, so
            // the curve dips between the supports.
            listxyz.Add(new XYZ((aConnectorTop.Origin.X+bConnectorTop.Origin.X)/2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2-500/304.8));
            listxyz.Add(bConnectorTop.Origin);
            HermiteSpline spline = HermiteSpline.Create(listxyz, false);
            List<Dropper> xyzDiaoList = new List<Dropper>();
            // Only indices 1 to 5 become vertical droppers here; the end points 0 and 6 are
            // handled below. Each top is the bottom point raised straight up by its shortest
            // distance to the spline, and length is that distance in millimetres.
            for (int i = 1; i < points.Count - 1; i++)
            {
                
                double ds = spline.Distance(points[i]);
                XYZ pp = new XYZ(points[i].X, points[i].Y, (points[i].Z+ ds));
                xyzDiaoList.Add(new Dropper(pp, points[i], ds*304.8, true));
               
            }
            //最前面一条
            XYZ i0px = new XYZ(points[0].X, points[0].Y, (points[0].Z +spline.Distance(points[0]) - 640/304.8));
            xyzDiaoList.Add(new Dropper(i0px, points[0], spline.Distance(points[0]) * 304.8 - 640, true));
           
            //前面下锚线点
            XYZ xzpx1 = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, (aConnectorBottom.Origin.Z + spline.Distance(points[0]) - 640 / 304.8));
            // Two slanted records with isDiao false start at the lowered top i0px: one ends above
            // the a bottom origin at the same height offset, the other at the spline-raised point
            // 9000 mm along the span. Their lengths are straight-line distances in millimetres.
            XYZ xyz9 = execTPoint(tempLine, 9000);
            XYZ xzpx2 = new XYZ(xyz9.X, xyz9.Y, (xyz9.Z + spline.Distance(xyz9)));
            xyzDiaoList.Add(new Dropper(i0px, xzpx1, Line.CreateBound(i0px, xzpx1).Length * 304.8, false));
            xyzDiaoList.Add(new Dropper(i0px, xzpx2, Line.CreateBound(i0px, xzpx2).Length * 304.8, false));
            //最后面一条
            XYZ i0px2 = new XYZ(points[6].X, points[6].Y, (points[6].Z + spline.Distance(points[6]) - 640 / 304.8));
            // The last-point dropper mirrors the first at index 6, with the same 640 mm reduction.
            xyzDiaoList.Add(new Dropper(i0px2, points[6], spline.Distance(points[6]) * 304.8 - 640, true));
           
            //最后面下锚线点
            XYZ xzpx12 = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, (bConnectorBottom.Origin.Z + spline.Distance(points[6]) - 640 / 304.8));
            // h lies 9000 mm before the b end, mirroring xyz9, so the two slanted records at this
            // end reach the raised b bottom origin and the raised h.
            XYZ h = execTPoint(tempLine, tempLine.Length*304.8-9000);
            XYZ xzpx22 = new XYZ(h.X, h.Y, h.Z + spline.Distance(h));
            xyzDiaoList.Add(new Dropper(i0px2, xzpx12, (Line.CreateBound(i0px2, xzpx12)).Length * 304.8, false));
            xyzDiaoList.Add(new Dropper(i0px2, xzpx22, (Line.CreateBound(i0px2, xzpx22)).Length * 304.8, false));
            return xyzDiaoList;
        }
        /// <summary>
        /// Turns a millimetre distance from the line's start into a normalized parameter; on a line
        /// of 30000 mm, 4500 gives 0.15. execTPoint1 below computes the same value.
        /// </summary>
        public static XYZ execTPoint(Line tempLine, double juli)
        {

            double unitV = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(unitV, true);
        }
        public static XYZ execTPoint1(Line tempLine, double juli)
        {

            double unitV = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(unitV, true);
        }
        /// <summary>
        /// Places the "参考面" adaptive family and moves its first three placement points to top a,
        /// bottom a and top b, in that order. If the document has no type of that name,
        /// familySymbol is null and Activate throws; a symbol must be activated before an instance
        /// of it can be placed.
        /// </summary>
        public Autodesk.Revit.DB.FamilyInstance creatCKM(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol familySymbol = GetFamilySymbolByName(doc, "参考面");
            familySymbol.Activate();

            FamilyInstance adaptiveComponentInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySymbol);
            List<ElementId> pointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(adaptiveComponentInstance).ToList();
            var refPt2 = doc.GetElement(pointIds[0]) as ReferencePoint;
            var refPt3 = doc.GetElement(pointIds[1]) as ReferencePoint;
            var refPt4 = doc.GetElement(pointIds[2]) as ReferencePoint;
            refPt2.Position = aConnectorTop.Origin;
            refPt3.Position = aConnectorBottom.Origin;
            refPt4.Position = bConnectorTop.Origin;
            return adaptiveComponentInstance;
        }
        /// <summary>
        /// 以复制的方式进入一个族摆放的条件下应用 指定参考面（带锚点）摆放的吊弦
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Autodesk.Revit.DB.Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            
            // ComputeReferences is needed so the face taken below carries a reference that
            // NewFamilyInstance can host on.
            var options = new Options();
            options.ComputeReferences = true;
            foreach (var geoObj in elm.get_Geometry(options))
            {
                var insGeo = geoObj as GeometryInstance;
                if (insGeo != null)
                {
                    foreach (var symGeo in insGeo.SymbolGeometry)
                    {
                        // The type-name comparison matches only objects whose runtime type is
                        // exactly Solid, and only solids with five faces are used, with faces[3]
                        // as the host face.
                        if (symGeo.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            var faces = (symGeo as Solid).Faces;
                            if (faces.Size == 5)
                            {
                                var refFace = faces[3];
                                if (refFace != null)
                                {
                                    FamilySymbol diao = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol diao2 = GetFamilySymbolByName(doc, "斜拉吊弦");
                                    diao.Activate();
                                    diao2.Activate();
                                    // The whole list is placed once for every solid that matches.
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        // Vertical records become face-hosted 整体吊弦 instances at
                                        // the bottom point with reference direction BasisZ, and
                                        // their L parameter is set from length, which is in
                                        // millimetres.
                                        if (diaoList[i].isDiao)
                                        {
                                            
                                            var ff =  doc.Create.NewFamilyInstance(refFace, diaoList[i].BottomXyz, XYZ.BasisZ, diao);
                                            Parameter myp = ff.LookupParameter("L");
                                            double discretionaryParameterValue = UnitUtils.ConvertToInternalUnits(diaoList[i].length, DisplayUnitType.DUT_MILLIMETERS);
                                            myp.Set(discretionaryParameterValue);

                                        }
                                        // Other records become two-point 斜拉吊弦 adaptive instances
                                        // whose first point goes to BottomXyz and second to
                                        // TopXyz.
                                        if (!diaoList[i].isDiao)
                                        {
                                            FamilyInstance fa2 = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, diao2);
                                            List<ElementId> pointId2 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fa2).ToList();

                                            var refPt2 = doc.GetElement(pointId2[0]) as ReferencePoint;
                                            var refPt3 = doc.GetElement(pointId2[1]) as ReferencePoint;

                                            refPt2.Position = diaoList[i].BottomXyz;
                                            refPt3.Position = diaoList[i].TopXyz;
                                        }
                                    }


                                }
                            }
                            
                        }
                    }
                }
            }
            // The result is always null; callers get nothing back from the placement.
            return null;
        }
        /// <summary>
        /// Places the 斜拉下锚 adaptive family with three points: top a, the exact midpoint of the two
        /// tops, and top b. The new instance is not returned.
        /// </summary>
        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {


            FamilySymbol familySymbol = GetFamilySymbolByName(doc, "斜拉下锚");
            familySymbol.Activate();

            FamilyInstance adaptiveComponentInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySymbol);
            List<ElementId> pointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(adaptiveComponentInstance).ToList();
            var refPt2 = doc.GetElement(pointIds[0]) as ReferencePoint;
            var refPt3 = doc.GetElement(pointIds[1]) as ReferencePoint;
            var refPt4 = doc.GetElement(pointIds[2]) as ReferencePoint;
            refPt2.Position = aConnectorTop.Origin;
            refPt3.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2);
            refPt4.Position = bConnectorTop.Origin;
        }
        /// <summary>
        /// Places the two-point 接触网线 adaptive family from bottom a to bottom b.
        /// </summary>
        public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol familySymbol = GetFamilySymbolByName(doc, "接触网线");
            familySymbol.Activate();

            FamilyInstance adaptiveComponentInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySymbol);
            List<ElementId> pointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(adaptiveComponentInstance).ToList();
            var refPt2 = doc.GetElement(pointIds[0]) as ReferencePoint;
            var refPt3 = doc.GetElement(pointIds[1]) as ReferencePoint;
  
            refPt2.Position = aConnectorBottom.Origin;
            refPt3.Position = bConnectorBottom.Origin;
        }

        /// <summary>
        /// Collects every FamilySymbol whose Name equals name; the loop keeps the last match, so
        /// with duplicate names the last in collector order wins, and with none the result is null,
        /// which makes the callers' Activate throw.
        /// </summary>
        public static Autodesk.Revit.DB.FamilySymbol GetFamilySymbolByName(Document doc, string name)
        {
            var query = from element in new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol))
                        where element.Name == name
                        select element;
            List<FamilySymbol> tt =
              (from element in query
               let f = element as FamilySymbol
               select f).ToList();
            FamilySymbol familySymbol = null;
            for (int i = 0; i < tt.Count; i++)
            {
                if (tt[i].Name == name)
                {
                    familySymbol = tt[i];
                   
                }

            }
            return familySymbol;
        }

        /// <summary>
        /// 获取高度大的connector
        /// </summary>
        public Autodesk.Revit.DB.Connector GetMaxConnector2(List<Connector> cs)
        {
            // Reads only the first two connectors and needs at least two; on equal heights cs[1]
            // is returned.
            if (cs[0].Origin.Z>cs[1].Origin.Z)
            {
                return cs[0];
            
            }
            return cs[1];
        }
        /// <summary>
        /// 获取高度小的connector
        /// </summary>
        public Autodesk.Revit.DB.Connector GetMinConnector2(List<Connector> cs)
        {
            // Also returns cs[1] on equal heights, so for two connectors at one height both
            // helpers return the same one.
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];

            }
            return cs[1];
        }
        /// <summary>
        /// 得到Element关联的ConnectorSet
        /// </summary>
        public static ConnectorSet GetConnectorSet(Autodesk.Revit.DB.Element element)
        {
            // Tries a family instance's MEPModel connector manager first, then MEPSystem, then
            // MEPCurve; any other element gives null.
            if (element == null)
            {
                return null;
            }
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance != null && familyInstance.MEPModel.ConnectorManager != null)
            {
                return familyInstance.MEPModel.ConnectorManager.Connectors;
            }
            MEPSystem mepSystem = element as MEPSystem;
            if (mepSystem != null)
            {
                return mepSystem.ConnectorManager.Connectors;
            }
            MEPCurve mepCurve = element as MEPCurve;
            if (mepCurve != null)
            {
                return mepCurve.ConnectorManager.Connectors;
            }
            return null;
        }
        /// <summary>
        ///  connector集合中存在不认识类型，使用此方法只获取Connector
        /// </summary>
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            // Items that are not Connector are skipped, and an empty or null set gives an empty
            // list, so a part without connectors gets the connector-count message.
            if (connectorSet == null) return new List<Connector>();
            ConnectorSetIterator csi = connectorSet.ForwardIterator();
            List<Connector> connectors = new List<Connector>();

            while (csi.MoveNext())
            {
                Connector connector = csi.Current as Connector;
                if (connector != null)
                {
                    connectors.Add(connector);
                }
            }

            return connectors;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
    /// <summary>
    /// Record for one dropper: points in feet, length in millimetres, and isDiao choosing between
    /// the face-hosted vertical family and the two-point slanted one in
    /// ImportInstanceToFaceAndCreatDiaos.
    /// </summary>
    class Dropper
    {
        public Autodesk.Revit.DB.XYZ TopXyz { get; set; }
        public Autodesk.Revit.DB.XYZ BottomXyz { get; set; }
        public double length { get; set; }
        public bool isDiao { get; set; }
        public Dropper(Autodesk.Revit.DB.XYZ TopXyz, Autodesk.Revit.DB.XYZ BottomXyz, double length, bool isDiao)
        {
            this.TopXyz = TopXyz;
            this.BottomXyz = BottomXyz;
            this.length = length;
            this.isDiao = isDiao;
        }
        /// <summary>
        /// Leaves both points null, length 0 and isDiao false.
        /// </summary>
        public Dropper()
        {

        }

    }
}
