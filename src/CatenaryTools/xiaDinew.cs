/*
 * Revit external command that models one span of overhead wire between two picked elements. It
 * reads both picks' connectors and takes a top and a bottom connector from each. From those it
 * creates a three-point cable sagging 0.5 below the midpoint of the tops, a straight two-point
 * wire between the bottoms, and a reference-face instance. Five vertical droppers are then placed
 * on that face, evenly spaced along the bottom wire. Execute chooses the connectors and hands them
 * to execOK, which runs two transactions inside one group; dropper lengths come from
 * execDiaoPoints, measuring to a spline built with the same sag as creatCLS. Every family type is
 * looked up by name, so those families must already be loaded.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using System.Runtime.InteropServices;

using CatenaryTools.comm;

using Autodesk.Revit.ApplicationServices;

namespace CatenaryTools
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so execOK starts
    /// its own before any element is created or changed.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    class xiaDinew : IExternalCommand
    {
        //高挑：取最高连接件较高的一组
        protected bool isGao = false;
        /// <summary>
        /// Any exception is caught below, shown in a dialog and reported as Failed. That includes a
        /// cancelled pick, a missing family type, or a first pick without exactly four connectors.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            try
            {

                ///请求用户输入获得实例
                Reference pickobj0 = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "请选择双腕臂");
                Reference pickobj1 = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "请选择单腕臂");

                FamilyInstance temp1 = doc.GetElement(pickobj0) as FamilyInstance;
                FamilyInstance temp2 = doc.GetElement(pickobj1) as FamilyInstance;

                // GetConnectorSet returns null for elements that are not MEP family instances,
                // systems or curves. GetConnectors then throws on the null set, which also ends in
                // the catch.
                ConnectorSet at1 = GetConnectorSet(temp1);
                ConnectorSet bt1 = GetConnectorSet(temp2);

                List<Connector> lineConnector0 = GetConnectors(at1);//获取当前族实例的连接件
                List<Connector> lineConnector1 = GetConnectors(bt1);//获取当前族实例的连接件

                // The first pick's insertion point is the pivot for splitting its connectors by
                // side; a pick without a point location leaves lp null and the loop below throws.
                LocationPoint lp = temp1.Location as LocationPoint;
                List<Connector> maxCnt = new List<Connector>();
                List<XYZ> xyzs = new List<XYZ>();
                List<Connector> updownList_up = new List<Connector>();
                List<Connector> updownList_down = new List<Connector>();
                // Only a four-connector first pick is split. With any other count maxCnt stays
                // empty, and the GetMaxConnector2 call after this block throws an index error.
                if (lineConnector0.Count == 4)
                {
                    for (int i = 0; i < lineConnector0.Count; i++)
                    {
                        // Each direction is horizontal (Z dropped) and unit length, so connectors
                        // on the same side of the insertion point compare equal whatever their
                        // height; offsets (2,0,1) and (3,0,-1) both become (1,0,0).
                        xyzs.Add(new XYZ(lineConnector0[i].Origin.X - lp.Point.X, lineConnector0[i].Origin.Y - lp.Point.Y, 0).Normalize());
                    }

                    // Connector 0 always seeds the first list. The others join it when their
                    // direction matches within 0.05 and otherwise go to the second list, so the
                    // two lists are sides, not heights.
                    updownList_up.Add(lineConnector0[0]);
                    for (int i = 1; i < xyzs.Count; i++)
                    {
                        if (xyzs[0].IsAlmostEqualTo(xyzs[i], 0.05))
                        {
                            updownList_up.Add(lineConnector0[i]);
                        }
                        else
                        {
                            updownList_down.Add(lineConnector0[i]);
                        }
                    }
                    // The group whose higher connector is lower is kept, or the higher one when
                    // isGao is set. Both groups need at least two connectors, or GetMaxConnector2 throws.
                    if ((GetMaxConnector2(updownList_up).Origin.Z > GetMaxConnector2(updownList_down).Origin.Z) != isGao)
                    {
                        maxCnt = updownList_down;
                    }
                    else
                    {
                        maxCnt = updownList_up;
                    }
                }

                // In the chosen pair the higher connector becomes the top (cable end) and the
                // lower the bottom (wire end). The second pick gets the same treatment, but only
                // its first two connectors are compared.
                Connector maxConnector = GetMaxConnector2(maxCnt);
                Connector minConnector = GetMinConnector2(maxCnt);

                Connector maxConnector1 = GetMaxConnector2(lineConnector1);
                Connector minConnector1 = GetMinConnector2(lineConnector1);

                // Argument order must match execOK's parameters: first pick top, second pick top,
                // first pick bottom, second pick bottom.
                execOK(doc, maxConnector, maxConnector1, minConnector, minConnector1);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
                return Result.Failed;
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Everything is created inside one transaction group that is assimilated at the end, so
        /// the user sees a single undo step. Each group or transaction name is "1" plus the first
        /// ten characters of a fresh GUID.
        /// </summary>
        public void execOK(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            using (TransactionGroup tg = new TransactionGroup(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
            {
                tg.Start();
                using (Transaction tran = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                {
                    tran.Start();
                    //承力索(双)
                    creatCLS(doc, aConnectorTop, bConnectorTop);
                    //接触线(双)
                    creatJCX(doc, aConnectorBottom, bConnectorBottom);
                    //计算吊
                    List<Dropper> diaoList = execDiaoPoints(doc, aConnectorBottom, bConnectorBottom, aConnectorTop, bConnectorTop);
                    //参考面
                    FamilyInstance refFace = creatCKM(doc, aConnectorTop, bConnectorTop, aConnectorBottom, bConnectorBottom);
                    // Committing here regenerates the model before the second transaction, so the
                    // new reference-face instance has geometry when
                    // ImportInstanceToFaceAndCreatDiaos reads it.
                    tran.Commit();
                    using (Transaction t = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                    {
                        t.Start();
                        //吊弦
                        ImportInstanceToFaceAndCreatDiaos(doc, refFace, aConnectorTop, aConnectorBottom, diaoList);
                        //隐藏参考面(删除会连同吊弦一起删除)
                        doc.ActiveView.HideElements(new List<ElementId> { refFace.Id });
                        t.Commit();
                    }
                }
                tg.Assimilate();
            }
        }

        public static List<Dropper> execDiaoPoints(Document doc, Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop, Connector bConnectorTop)
        {

            List<XYZ> diaoXYZ = new List<XYZ>();
            var p1 = aConnectorBottom.Origin;
            // The five dropper bases split the bottom segment into six equal parts. With bottoms
            // at x=0 and x=60 the step is 10, so droppers sit at x=10, 20, 30, 40 and 50.
            var d = (bConnectorBottom.Origin - p1) / (5 + 1);
            for (int i = 1; i <= 5; i++)
            {
                XYZ p = p1 + d * i;
                diaoXYZ.Add(p);
            }

            #region 辅助线

            List<XYZ> xyz0 = new List<XYZ>();
            xyz0.Add(aConnectorTop.Origin);
            // The helper spline uses the same three points as creatCLS: both tops plus their
            // midpoint lowered by 0.5 through MetersToRvtLength. Measured lengths therefore follow
            // the modelled cable, so both places must change together.
            xyz0.Add(new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - 0.5.MetersToRvtLength()));
            xyz0.Add(bConnectorTop.Origin);
            HermiteSpline sp = HermiteSpline.Create(xyz0, false);

            List<Dropper> diaoList = new List<Dropper>();
            for (int i = 0; i < diaoXYZ.Count; i++)
            {
                //获取距离
                double distance = sp.Distance(diaoXYZ[i]);
                //获取最高点
                XYZ tempMax = new XYZ(diaoXYZ[i].X, diaoXYZ[i].Y, diaoXYZ[i].Z + distance);
                // Curve.Distance gives the shortest distance to the spline, which is applied here
                // as a vertical height. The distance is multiplied by 304.8 to turn internal feet
                // into millimetres, and the last argument is true for every dropper.
                diaoList.Add(new Dropper(tempMax, diaoXYZ[i], distance * 304.8, true));
            }

            #endregion 辅助线

            return diaoList;
        }

        /// <summary>
        /// 根据离端部的距离获取线上的点,传入的参数：线、离端部的距离
        /// </summary>
        /// <param name="tempLine">线</param>
        /// <param name="juli">距离(单位:mm)</param>
        public static XYZ execTPoint(Line tempLine, double juli)
        {
            //根据传递过来的距离计算得到对应的参数值
            double arg = juli / (tempLine.Length * 304.8);//将线长转换为毫米
            // Millimetre distance over line length in millimetres gives a normalized parameter: a
            // 10 ft line is 3048 mm, so juli 1524 gives 0.5, the midpoint.
            return tempLine.Evaluate(arg, true);
        }

        /// <summary>
        /// Computes the same normalized parameter as execTPoint.
        /// </summary>
        public static XYZ execTPoint1(Line tempLine, double juli)
        {
            double arg = (juli) / (tempLine.Length * 304.8);
            return tempLine.Evaluate(arg, true);
        }

        /// <summary>
        /// 创建参考面
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="aConnectorTop"></param>
        /// <param name="bConnectorTop"></param>
        /// <param name="aConnectorBottom"></param>
        /// <param name="bConnectorBottom"></param>
        public FamilyInstance creatCKM(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol elmType = GetFamilySymbolByName(doc, "参考面");
            // GetFamilySymbolByName returns null when no type has this name, and Activate then
            // throws; a type must be active before an instance of it is placed.
            elmType.Activate();

            FamilyInstance element = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, elmType);

            List<ElementId> refPointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(element).ToList();

            // The family needs at least three adaptive placement points. They go to the first top,
            // the first bottom and the second top, so the face lies in the plane through those
            // three points.
            ReferencePoint rp1 = doc.GetElement(refPointIds[0]) as ReferencePoint;
            ReferencePoint rp2 = doc.GetElement(refPointIds[1]) as ReferencePoint;
            ReferencePoint rp3 = doc.GetElement(refPointIds[2]) as ReferencePoint;

            rp1.Position = aConnectorTop.Origin;
            rp2.Position = aConnectorBottom.Origin;
            rp3.Position = bConnectorTop.Origin;
            return element;
        }

        /// <summary>
        /// 在参考面实例的面上生成吊弦
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="elm">族实例</param>
        /// <returns></returns>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            Options geo_Options = new Options();
            // ComputeReferences must be on so the face taken below carries a reference that
            // face-based NewFamilyInstance can host on.
            geo_Options.ComputeReferences = true;
            foreach (GeometryObject obj in elm.get_Geometry(geo_Options))
            {
                GeometryInstance geo_Ins = obj as GeometryInstance;
                if (geo_Ins != null)
                {
                    foreach (GeometryObject geo in geo_Ins.SymbolGeometry)
                    {
                        // The type is compared by its full name, so only objects exactly of type
                        // Solid pass; faces come from the instance's symbol geometry.
                        if (geo.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            FaceArray faces = (geo as Solid).Faces;
                            // Only a solid with exactly five faces is used, and its face at index
                            // 3 becomes the host. If several such solids exist, each one gets its
                            // own full set of droppers.
                            if (faces.Size == 5)
                            {
                                Autodesk.Revit.DB.Face refFace = faces[3];
                                if (refFace != null)
                                {
                                    FamilySymbol diaoZT = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol diaoXL = GetFamilySymbolByName(doc, "斜拉吊弦");
                                    diaoZT.Activate();
                                    diaoXL.Activate();
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        if (diaoList[i].isDiao)
                                        {
                                            // Face-based placement at the bottom point with
                                            // reference direction Z. L is set from the millimetre
                                            // length converted to internal units, so 1200 mm
                                            // becomes about 3.937 ft.
                                            FamilyInstance dFamily = doc.Create.NewFamilyInstance(refFace, diaoList[i].BottomXyz, XYZ.BasisZ, diaoZT);
                                            Parameter p = dFamily.LookupParameter("L");
                                            double l = UnitUtils.ConvertToInternalUnits(diaoList[i].length, DisplayUnitType.DUT_MILLIMETERS);
                                            p.Set(l);
                                        }
                                        else
                                        {
                                            // Droppers whose flag is false are two-point adaptive
                                            // instances, with the first point at the bottom and
                                            // the second at the top.
                                            FamilyInstance dFamily = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, diaoXL);
                                            List<ElementId> diaoXLPoints = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(dFamily).ToList();
                                            ReferencePoint rp1 = doc.GetElement(diaoXLPoints[0]) as ReferencePoint;
                                            ReferencePoint rp2 = doc.GetElement(diaoXLPoints[1]) as ReferencePoint;
                                            rp1.Position = diaoList[i].BottomXyz;
                                            rp2.Position = diaoList[i].TopXyz;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result is null on every path, and execOK does not use it.
            return null;
        }
        /// <summary>
        /// 创建承力索
        /// </summary>
        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {
            FamilySymbol elmType = GetFamilySymbolByName(doc, "承力索");
            elmType.Activate();

            FamilyInstance element = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, elmType);

            List<ElementId> refPointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(element).ToList();

            ReferencePoint rp1 = doc.GetElement(refPointIds[0]) as ReferencePoint;
            ReferencePoint rp2 = doc.GetElement(refPointIds[1]) as ReferencePoint;
            ReferencePoint rp3 = doc.GetElement(refPointIds[2]) as ReferencePoint;

            rp1.Position = aConnectorTop.Origin;
            // The sag point is the 3D midpoint of the two tops, lowered by 0.5 through
            // MetersToRvtLength.
            rp2.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - 0.5.MetersToRvtLength());
            rp3.Position = bConnectorTop.Origin;
        }

        /// <summary>
        /// 创建接触线
        /// </summary>
        public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol elmType = GetFamilySymbolByName(doc, "接触网线");
            elmType.Activate();

            // Two placement points make a straight wire between the bottoms; the dropper bases
            // from execDiaoPoints lie on this same segment.
            FamilyInstance element = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, elmType);

            List<ElementId> refPointIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(element).ToList();
            ReferencePoint rp1 = doc.GetElement(refPointIds[0]) as ReferencePoint;
            ReferencePoint rp2 = doc.GetElement(refPointIds[1]) as ReferencePoint;

            rp1.Position = aConnectorBottom.Origin;
            rp2.Position = bConnectorBottom.Origin;
        }

        /// <summary>
        /// 根据名字、类别获取族类型
        /// </summary>
        public static FamilySymbol GetFamilySymbolByName(Document doc, string name)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FamilySymbol));
            // Names are matched exactly across all families. When several types share the name,
            // the loop keeps the last one in collector order, and it returns null when none
            // matches.
            List<FamilySymbol> listfamilySym = collector.Where(co => co.Name == name).Select(co => co as FamilySymbol).ToList();
            FamilySymbol fs = null;
            for (int i = 0; i < listfamilySym.Count; i++)
            {
                if (listfamilySym[i].Name == name)
                {
                    fs = listfamilySym[i];
                }
            }
            return fs;
        }

        /// <summary>
        ///如果是两个
        /// </summary>
        public Connector GetMaxConnector2(List<Connector> cs)
        {
            // Only the first two entries are compared: extra entries are ignored and fewer than
            // two throw. On equal heights cs[1] is returned.
            if (cs[0].Origin.Z > cs[1].Origin.Z)
            {
                return cs[0];
            }
            return cs[1];
        }

        /// <summary>
        /// 如果是两个
        /// </summary>
        public Connector GetMinConnector2(List<Connector> cs)
        {
            // On equal heights cs[1] is returned, as GetMaxConnector2 also does, so two connectors
            // at the same Z give the same connector as both top and bottom.
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];
            }
            return cs[1];
        }

        public static ConnectorSet GetConnectorSet(Element element)
        {
            // Tries family instance, then MEP system, then MEP curve. A family instance whose
            // MEPModel has no connector manager falls through those checks and ends with null.
            if (element == null)
            {
                return null;
            }
            FamilyInstance fi = element as FamilyInstance;
            if (fi != null && null != fi.MEPModel.ConnectorManager)
            {
                return fi.MEPModel.ConnectorManager.Connectors;
            }

            MEPSystem ms = element as MEPSystem;
            if (ms != null)
            {
                return ms.ConnectorManager.Connectors;
            }

            MEPCurve curve = element as MEPCurve;
            if (curve != null)
            {
                return curve.ConnectorManager.Connectors;
            }

            return null;
        }

        public static List<Connector> GetConnectors(Autodesk.Revit.DB.ConnectorSet connectorSet)
        {
            // Copies the set into a list in iterator order, skipping items that are not Connector.
            // Execute relies on this order, since connector 0 seeds its side grouping.
            ConnectorSetIterator connectorIter = connectorSet.ForwardIterator();
            List<Connector> connectors = new List<Connector>();
            while (connectorIter.MoveNext())
            {
                Connector oConnector = connectorIter.Current as Connector;
                if (null != oConnector)
                {
                    connectors.Add(oConnector);
                }
            }
            return connectors;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
