/*
 * Revit external command that lets the user pick two supports and places one adaptive wire family
 * between their facing connectors. It also holds static helpers for related catenary geometry.
 * Execute turns each picked element into a connector list through GetConnectorSet and
 * GetConnectors, picks on each support the connector nearest the supports' midpoint, then calls
 * creatCLS inside a transaction it opens. The other helpers place more adaptive or face-based
 * families (creatCKM, creatJCX, ImportInstanceToFaceAndCreatDiaos) from points that execDiaoPoints
 * derives along a straight chord and a sagging Hermite spline. Every placement helper finds its
 * family type by name and creates elements, so Revit requires an open transaction around it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI.Selection;
using System.Linq;

namespace CatenaryTools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class tongyong : IExternalCommand
    {


        /// <summary>
        /// Runs inside the Revit command context. Both supports are picked first, then each one's
        /// connector nearest the midpoint of the two support locations is chosen, and a single
        /// three-point wire is placed between those two connectors inside one transaction. Any
        /// exception is shown in a dialog, and the command returns Failed.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            //获取UIDocument
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            //获取Document
            Autodesk.Revit.DB.Document doc = uidoc.Document;
            try
            {
                // Pressing Esc during either pick makes PickObject throw, so the catch block shows
                // a dialog and the command returns Failed.
                Reference r1 = uidoc.Selection.PickObject(ObjectType.Element, "请选择构件");
                Reference r2 = uidoc.Selection.PickObject(ObjectType.Element, "请选择构件");

                // Both picks must be family instances that place by a point, because the
                // LocationPoint casts below are used without a null check. Any other element
                // causes an exception, which the catch block reports.
                FamilyInstance topFamilyInstance = doc.GetElement(r1) as FamilyInstance;
                FamilyInstance bottomFamilyInstance = doc.GetElement(r2) as FamilyInstance;



                ConnectorSet connectorSetTop = tongyong.GetConnectorSet(topFamilyInstance);
                ConnectorSet connectorSetBottom = tongyong.GetConnectorSet(bottomFamilyInstance);

                List<Connector> topConnectors = tongyong.GetConnectors(connectorSetTop);
                List<Connector> bottomConnectors = tongyong.GetConnectors(connectorSetBottom);

                // Missing connectors are reported as a normal outcome: nothing is created and the
                // command still returns Succeeded.
                if (topConnectors == null || bottomConnectors == null || topConnectors.Count == 0 || bottomConnectors.Count == 0)
                {
                    TaskDialog.Show("提示", "选择的节点缺少连接件");
                    return Result.Succeeded;
                }

                LocationPoint lpBottom = bottomFamilyInstance.Location as LocationPoint;
                LocationPoint lpTop = topFamilyInstance.Location as LocationPoint;
                // Each support's connector nearest this point is the one facing the other support,
                // so the wire joins the two inner ends.
                XYZ midPoint = new XYZ((lpBottom.Point.X + lpTop.Point.X) / 2.0, (lpBottom.Point.Y + lpTop.Point.Y) / 2.0, (lpBottom.Point.Z + lpTop.Point.Z) / 2.0);




                Connector aConnectorTop = topConnectors[0];



                // The search starts from the first connector's distance. The comparison is strict,
                // so on a tie the earlier connector is kept. Line.CreateBound throws if a
                // connector lies almost on the midpoint, and that case ends in the catch block.
                double tempLengthTop = Line.CreateBound(topConnectors[0].Origin, midPoint).Length;

                Connector bConnectorTop;

                for (int i = 0; i < topConnectors.Count; i++)
                {
                    if (Line.CreateBound(topConnectors[i].Origin, midPoint).Length < tempLengthTop)
                    {
                        aConnectorTop = topConnectors[i];
                        tempLengthTop = Line.CreateBound(topConnectors[i].Origin, midPoint).Length;
                    }
                }

                // Same nearest-to-midpoint search for the second support. Despite its name,
                // bConnectorTop holds the chosen connector of the second picked element.
                bConnectorTop = bottomConnectors[0];
                double tempLengthBottom = Line.CreateBound(bottomConnectors[0].Origin, midPoint).Length;
                for (int i = 0; i < bottomConnectors.Count; i++)
                {
                    if (Line.CreateBound(bottomConnectors[i].Origin, midPoint).Length < tempLengthBottom)
                    {
                        bConnectorTop = bottomConnectors[i];
                        tempLengthBottom = Line.CreateBound(bottomConnectors[i].Origin, midPoint).Length;
                    }
                }




                // The GUID fragment gives each transaction a distinct name. Disposing it rolls it
                // back when creatCLS throws.
                using (Transaction trans = new Transaction(doc, ("1") + System.Guid.NewGuid().ToString().Substring(0, 10)))
                {
                    trans.Start();

                    // creatCLS changes the model, so it must run between Start and Commit.
                    creatCLS(doc, aConnectorTop, bConnectorTop);

                    trans.Commit();
                }


            }
            catch (Exception ex)
            {

                // The message joins the exception text, any inner exception and the source into a
                // single string.
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
                return Result.Failed;
            }

            return Result.Succeeded;
        }



        //计算吊弦点
        public static List<Dropper> execDiaoPoints(Document doc, Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ> xyzList = new List<XYZ>();
            // The chord runs between the lower connectors. Distances along it are given in
            // millimetres and turned into curve parameters by execTPoint.
            Line tempLine = Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);
            XYZ temp = execTPoint(tempLine, 4500.0);
            Line zh1 = Line.CreateBound(aConnectorBottom.Origin, temp);
            // zh1 is 4500 mm long, so this point lies 4500 mm before the chord's far end. For a
            // 36000 mm chord the two end points sit at 4500 and 31500 mm.
            XYZ temp1 = execTPoint1(tempLine, (tempLine.Length - zh1.Length) * 304.8);
            xyzList.Add(temp);
            // Splitting the span between the end points into six equal parts gives five inner
            // points. In the 36000 mm example they fall 4500 mm apart, and xyzList ends with seven
            // points, indices 0 to 6.
            XYZ step = (temp1.Subtract(temp)) / 6;
            for (int i = 1; i <= 5; i++)
            {
                XYZ temp3 = temp.Add(step.Multiply(i));
                xyzList.Add(temp3);
            }
            xyzList.Add(temp1);
            List<XYZ> splinePoints = new List<XYZ>();
            splinePoints.Add(aConnectorTop.Origin);
            // The middle control point is the chord midpoint lowered by 500 mm. This
            // gives the spline its sag.
            splinePoints.Add(new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2.0, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2.0, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2.0 - 500 / 304.8));
            splinePoints.Add(bConnectorTop.Origin);
            // The spline runs through the two top connectors and the sagged middle point, so it
            // has exactly three control points.
            HermiteSpline hermiteSpline = HermiteSpline.Create(splinePoints, false);



            List<Dropper> diaoList = new List<Dropper>();
            // Only the inner points 1 to 5 get full vertical droppers here. Each one's height is
            // the point's distance to the spline in feet, and its length in millimetres is that
            // distance times 304.8.
            for (int i = 1; i < xyzList.Count - 1; i++)
            {
                double z = hermiteSpline.Distance(xyzList[i]);
                XYZ topXyz = new XYZ(xyzList[i].X, xyzList[i].Y, xyzList[i].Z + z);
                diaoList.Add(new Dropper(topXyz, xyzList[i], z * 304.8, true));
            }

            // Both end droppers are shortened by 640 mm. The same amount is subtracted in
            // millimetres from the recorded length, so the geometry and the length stay
            // consistent.
            XYZ zTop = new XYZ(xyzList[0].X, xyzList[0].Y, xyzList[0].Z + hermiteSpline.Distance(xyzList[0]) - 640 / 304.8);
            diaoList.Add(new Dropper(zTop, xyzList[0], hermiteSpline.Distance(xyzList[0]) * 304.8 - 640, true));

            // The slanted droppers at the first end run from zTop to two points. One is above the
            // first lower connector, raised by the same offset as zTop. The other lies 9000 mm
            // along the chord, raised to the spline.
            XYZ aTopXyz = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + hermiteSpline.Distance(xyzList[0]) - 640 / 304.8);
            XYZ aBottomXyz = execTPoint(tempLine, 9000);
            XYZ aTopXyz1 = new XYZ(aBottomXyz.X, aBottomXyz.Y, aBottomXyz.Z + hermiteSpline.Distance(aBottomXyz));
            // Slanted droppers are flagged false, so ImportInstanceToFaceAndCreatDiaos places them
            // as two-point adaptive instances, not face-based ones.
            diaoList.Add(new Dropper(zTop, aTopXyz, Line.CreateBound(zTop, aTopXyz).Length * 304.8, false));
            diaoList.Add(new Dropper(zTop, aTopXyz1, Line.CreateBound(zTop, aTopXyz1).Length * 304.8, false));



            // Index 6 is the last of the seven chord points, so this code depends on the
            // seven-point layout built above.
            XYZ zBottom = new XYZ(xyzList[6].X, xyzList[6].Y, xyzList[6].Z + hermiteSpline.Distance(xyzList[6]) - 640 / 304.8);
            diaoList.Add(new Dropper(zBottom, xyzList[6], hermiteSpline.Distance(xyzList[6]) * 304.8 - 640, true));

            XYZ bTopXyz = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + hermiteSpline.Distance(xyzList[6]) - 640 / 304.8);
            // This mirrors the 9000 mm point of the first end, measured from the far end of the
            // chord.
            XYZ endXyz9 = execTPoint(tempLine, tempLine.Length * 304.8 - 9000);
            XYZ bBottomXyz = new XYZ(endXyz9.X, endXyz9.Y, endXyz9.Z + hermiteSpline.Distance(endXyz9));
            diaoList.Add(new Dropper(zBottom, bTopXyz, Line.CreateBound(zBottom, bTopXyz).Length * 304.8, false));
            diaoList.Add(new Dropper(zBottom, bBottomXyz, Line.CreateBound(zBottom, bBottomXyz).Length * 304.8, false));
            // The list holds 11 droppers: five inner, then one vertical and two slanted at the
            // first end, then the same three at the far end.
            return diaoList;
        }

        /// <summary>
        /// juli is a distance in millimetres. Dividing it by the chord length in millimetres gives
        /// a normalized parameter. For example, 4500 mm on a 9144 mm chord (30 ft) gives t ≈ 0.492,
        /// a point just before the middle.
        /// </summary>
        public static XYZ execTPoint(Line tempLine, double juli)
        {
            double t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);


        }
        /// <summary>
        /// Works exactly like execTPoint.
        /// </summary>
        public static XYZ execTPoint1(Line tempLine, double juli)
        {
            double t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);


        }



        //创建参考面
        public FamilyInstance creatCKM(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            // A null result (no type with this name) makes Activate throw. A family type must be
            // active before instances of it can be placed.
            FamilySymbol famsymbol = GetFamilySymbolByName(doc, "参考面");
            famsymbol.Activate();
            FamilyInstance curFamIns = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, famsymbol);
            List<ElementId> idList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(curFamIns).ToList<ElementId>();
            ReferencePoint rp1 = doc.GetElement(idList[0]) as ReferencePoint; //变形骨架1
            ReferencePoint rp2 = doc.GetElement(idList[1]) as ReferencePoint; //变形骨架2
            ReferencePoint rp3 = doc.GetElement(idList[2]) as ReferencePoint; //变形骨架3
            // The family needs at least three adaptive placement points: the first top connector,
            // the first bottom connector and the second top connector, in that order.
            rp1.Position = aConnectorTop.Origin; //将变形骨架1放置到选择的第一个构节1
            rp2.Position = aConnectorBottom.Origin; //将变形骨架2放置到选择的第一个构节2

            rp3.Position = bConnectorTop.Origin; //将变形骨架3放置到第二个隔离单元1

            return curFamIns;
        }

        /// <summary>
        /// 将构件的上顶面，做为吊弦生成的参考面
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {

            Options op1 = new Options();
            op1.ComputeReferences = true;
            //获取要素实体                
            foreach (var go in elm.get_Geometry(op1))
            {
                // Only geometry nested in a GeometryInstance is searched, and its symbol geometry
                // is used as the host source.
                GeometryInstance gi = go as GeometryInstance;
                if (gi != null)
                {
                    foreach (GeometryObject g in gi.SymbolGeometry)
                    {
                        // This compares the exact runtime type name, so only objects whose type is
                        // exactly Solid pass.
                        if (g.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            FaceArray faceAry = (g as Solid).Faces;
                            // Only a solid with exactly five faces is used, and its face at index
                            // 3 hosts the vertical droppers. For each such solid the whole dropper
                            // list is placed again.
                            if (faceAry.Size == 5)
                            {
                                Face aFace = faceAry[3];

                                if (aFace != null)
                                {
                                    FamilySymbol fs = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol fs1 = GetFamilySymbolByName(doc, "斜拉吊弦");

                                    fs.Activate();
                                    fs1.Activate();
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        if (diaoList[i].isDiao)
                                        {

                                            FamilyInstance btmFamIns = doc.Create.NewFamilyInstance(aFace, diaoList[i].BottomXyz, XYZ.BasisZ, fs);
                                            Parameter parLength = btmFamIns.LookupParameter("L");
                                            // Dropper lengths are kept in millimetres, so they are
                                            // converted to internal units before the family's "L"
                                            // parameter is set.
                                            double tt2 = UnitUtils.ConvertToInternalUnits(diaoList[i].length, DisplayUnitType.DUT_MILLIMETERS);
                                            parLength.Set(tt2);
                                        }

                                        if (!diaoList[i].isDiao)
                                        {
                                            // Slanted droppers need a family with at least two
                                            // adaptive points: the first goes to the dropper's
                                            // bottom point and the second to its top point.
                                            FamilyInstance diao = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs1);
                                            List<ElementId> idList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(diao).ToList<ElementId>();

                                            ReferencePoint rp1 = doc.GetElement(idList[0]) as ReferencePoint; //变形骨架1
                                            ReferencePoint rp2 = doc.GetElement(idList[1]) as ReferencePoint; //变形骨架2

                                            rp1.Position = diaoList[i].BottomXyz; //将变形骨架1放置到选择的第一个构节1
                                            rp2.Position = diaoList[i].TopXyz; //将变形骨架2放置到选择的第一个构节2
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The method always returns null, so its results exist only as elements created in the
            // document.
            return null;
        }
        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {

            FamilySymbol famsymbol = GetFamilySymbolByName(doc, "通用线");
            famsymbol.Activate();
            FamilyInstance curFamIns = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, famsymbol);
            List<ElementId> idList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(curFamIns).ToList<ElementId>();

            ReferencePoint rp1 = doc.GetElement(idList[0]) as ReferencePoint; //变形骨架1
            ReferencePoint rp2 = doc.GetElement(idList[1]) as ReferencePoint; //变形骨架2
            ReferencePoint rp3 = doc.GetElement(idList[2]) as ReferencePoint; //变形骨架3

            rp1.Position = aConnectorTop.Origin; //将变形骨架1放置到选择的第一个构节1
            // The middle adaptive point is the plain chord midpoint with no sag, unlike the
            // lowered spline point in execDiaoPoints.
            rp2.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2.0, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2.0, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2.0); //将变形骨架2放置到第二个隔离单元1
            rp3.Position = bConnectorTop.Origin; //将变形骨架3放置到第二个隔离单元1



        }

        public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {

            FamilySymbol famsymbol = GetFamilySymbolByName(doc, "接触网线");
            famsymbol.Activate();
            FamilyInstance curFamIns = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, famsymbol);
            List<ElementId> idList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(curFamIns).ToList<ElementId>();

            ReferencePoint rp1 = doc.GetElement(idList[0]) as ReferencePoint; //变形骨架1
            ReferencePoint rp2 = doc.GetElement(idList[1]) as ReferencePoint; //变形骨架2


            // Two adaptive points, one at each bottom connector, so the family must expose at
            // least two placement points.
            rp1.Position = aConnectorBottom.Origin; //将变形骨架1放置到选择的第一个构节1
            rp2.Position = bConnectorBottom.Origin; //将变形骨架2放置到第二个构节1


        }

        //根据族类型获取族
        public static FamilySymbol GetFamilySymbolByName(Document doc, string name)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FamilySymbol));

            // The name filter runs over all family symbols in the document. When several types
            // share the name, the loop keeps the last one, and it returns null when none match.
            List<FamilySymbol> fams = collector.Where(co => co.Name == name).Select(co => co as FamilySymbol).ToList<FamilySymbol>();
            FamilySymbol tempFamSymbol = null;
            for (int i = 0; i < fams.Count; i++)
            {
                if (fams[i].Name == name)
                {
                    tempFamSymbol = fams[i];
                }

            }
            return tempFamSymbol;
        }


        public Connector GetMaxConnector2(List<Connector> cs)
        {
            // Only the first two connectors are compared, so the list needs at least two entries.
            // On equal Z this returns cs[1].
            if (cs[0].Origin.Z > cs[1].Origin.Z)
            {
                return cs[0];
            }
            else
            {
                return cs[1];
            }
        }

        public Connector GetMinConnector2(List<Connector> cs)
        {
            // Same two-entry rule as GetMaxConnector2. On equal Z this also returns cs[1].
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];
            }
            else
            {
                return cs[1];
            }
        }

        public static ConnectorSet GetConnectorSet(Element element)
        {

            if (element == null)
            {
                return null;
            }

            FamilyInstance instance = element as FamilyInstance;
            // Family instances are checked first, then MEP systems, then MEP curves. Any other
            // element type, or null, gives null.
            if (instance != null && instance.MEPModel.ConnectorManager != null)
            {
                 return instance.MEPModel.ConnectorManager.Connectors;
            }

            MEPSystem system = element as MEPSystem;
            if (system != null)
            {
                return system.ConnectorManager.Connectors;
            }

            MEPCurve mepCurve = element as MEPCurve;
            if (mepCurve != null)
            {
                return mepCurve.ConnectorManager.Connectors;
            }

            return null;
        }



        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            if (connectorSet == null)
            {
                return null;
            }

            // Anything the iterator yields that is not a Connector is skipped. A null set gives
            // null, and an empty set gives an empty list, and Execute handles both.
            ConnectorSetIterator iter = connectorSet.ForwardIterator();
            List<Connector> connectors = new List<Connector>();
            while (iter.MoveNext())
            {
                Connector connector = iter.Current as Connector;
                if (connector != null)
                {
                    connectors.Add(connector);
                }
            }

            return connectors;
        }

        /// <summary>
        /// Takes no action and always returns Succeeded.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }


}
