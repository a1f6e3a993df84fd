/*
 * Builds two wire runs between two picked family instances from their connectors, and places
 * droppers between each pair of wires. Execute splits each instance's connectors into two sides by
 * their horizontal direction from the instance's location point. It ranks the sides by height and
 * pairs the higher side of one instance with the lower side of the other, calling execOK once per
 * pairing. Inside one transaction group, execOK creates a sagging three-point wire through the top
 * connectors and a straight wire through the bottom connectors. It then computes dropper positions
 * with execDiaoPoints, creates a reference-face instance and places the droppers on that face.
 * Lengths are kept in Revit's internal feet and converted with the factor 304.8 wherever a
 * millimetre distance is applied.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CatenaryTools
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction for the command, so execOK opens its
    /// own transactions and group.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    class shuanggd : IExternalCommand
    {
        /// <summary>
        /// Revit calls this entry point when the command runs. It returns Failed, after showing a
        /// dialog, for any exception thrown while picking, sorting or creating, including
        /// exceptions from the helpers.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {

            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            try
            {
                #region 使用AddIn文件的方法插入

                // Only the element that owns each picked face is used afterwards. The face itself
                // is discarded.
                Reference g1 = uidoc.Selection.PickObject(ObjectType.Face, "请选择双腕臂1");
                Reference g2 = uidoc.Selection.PickObject(ObjectType.Face, "请选择双腕臂2");

                // For other element kinds the as-cast gives null. GetConnectorSet then returns
                // null, GetConnectors throws on it, and the catch reports the failure.
                FamilyInstance fi1 = doc.GetElement(g1) as FamilyInstance;
                FamilyInstance fi2 = doc.GetElement(g2) as FamilyInstance;

                ConnectorSet connectorSet1 = GetConnectorSet(fi1);
                ConnectorSet connectorSet2 = GetConnectorSet(fi2);

                List<Connector> ca1 = GetConnectors(connectorSet1);
                List<Connector> ca2 = GetConnectors(connectorSet2);

                // Both instances must be placed by a point. Any other location makes the cast
                // null, and the later Point access throws into the catch.
                LocationPoint lp1 = fi1.Location as LocationPoint;
                LocationPoint lp2 = fi2.Location as LocationPoint;

                // ca3/ca4 will hold the upper and lower sides of instance 1, and ca5/ca6 those of
                // instance 2. ca7–ca10 hold the unranked sides before the height test.
                List<Connector> ca3 = new List<Connector>();
                List<Connector> ca4 = new List<Connector>();

                List<Connector> ca5 = new List<Connector>();
                List<Connector> ca6 = new List<Connector>();

                List<Connector> ca7 = new List<Connector>();
                List<Connector> ca8 = new List<Connector>();

                List<Connector> ca9 = new List<Connector>();
                List<Connector> ca10 = new List<Connector>();



                #region 计算法向量是否反向，还有接触线和承力索的区分

                // Each direction is the connector's offset from the location point, flattened to
                // XY and normalised. Connectors on the same side of the instance therefore share
                // nearly the same unit vector at any height.
                List<XYZ> xyzList = new List<XYZ>();
                for (int i = 0; i < ca1.Count; i++)
                {
                    xyzList.Add(new XYZ(ca1[i].Origin.X - lp1.Point.X, ca1[i].Origin.Y - lp1.Point.Y, 0).Normalize());
                }


                // Connector 0 seeds the first side. Every other connector joins it when its
                // direction matches within 0.05, and otherwise goes to the second side. For
                // example, (1,0,0) against (-1,0,0) goes to the second side.
                ca7.Add(ca1[0]);
                for (int i = 1; i < xyzList.Count; i++)
                {
                    if (xyzList[0].IsAlmostEqualTo(xyzList[i], 0.05))
                    {
                        ca7.Add(ca1[i]);
                    }
                    else
                    {
                        ca8.Add(ca1[i]);
                    }
                }

                List<XYZ> xyzList1 = new List<XYZ>();
                for (int i = 0; i < ca2.Count; i++)
                {
                    xyzList1.Add(new XYZ(ca2[i].Origin.X - lp2.Point.X, ca2[i].Origin.Y - lp2.Point.Y, 0).Normalize());
                }
                // Instance 2's connectors are split the same way into ca9 and ca10.
                ca9.Add(ca2[0]);



                for (int i = 1; i < xyzList1.Count; i++)
                {
                    if (xyzList1[0].IsAlmostEqualTo(xyzList1[i], 0.05))
                    {
                        ca9.Add(ca2[i]);
                    }
                    else
                    {
                        ca10.Add(ca2[i]);
                    }
                }
                #endregion


                #region 区分接触线和承力索
                // The side whose higher connector sits higher becomes the upper side.
                // GetMaxConnector2 needs at least two connectors in each side, so a side with
                // fewer throws and the command fails through the catch.
                if (GetMaxConnector2(ca7).Origin.Z > GetMaxConnector2(ca8).Origin.Z)
                {
                    ca3 = ca7;
                    ca4 = ca8;
                }
                else
                {
                    ca3 = ca8;
                    ca4 = ca7;
                }

                // The same ranking for instance 2 puts the upper side in ca5 and the lower side in
                // ca6.
                if (GetMaxConnector2(ca9).Origin.Z > GetMaxConnector2(ca10).Origin.Z)
                {
                    ca5 = ca9;
                    ca6 = ca10;
                }
                else
                {
                    ca5 = ca10;
                    ca6 = ca9;
                }
                #endregion


                bool isA = true;
                if (isA)
                {
                    // The upper side of instance 1 is paired with the lower side of instance 2.
                    // Their top connectors anchor the sagging wire and their bottom connectors
                    // anchor the straight wire.
                    Autodesk.Revit.DB.Connector aTop = GetMaxConnector2(ca3);
                    Autodesk.Revit.DB.Connector aBottom = GetMinConnector2(ca3);
                    Autodesk.Revit.DB.Connector bTop = GetMaxConnector2(ca6);
                    Autodesk.Revit.DB.Connector bBottom = GetMinConnector2(ca6);

                    execOK(doc, aTop, bTop, aBottom, bBottom);

                    // The second span crosses the other way, pairing the upper side of instance 2
                    // with the lower side of instance 1. Each instance's two sides therefore feed
                    // different spans.
                    Autodesk.Revit.DB.Connector aTop1 = GetMaxConnector2(ca5);
                    Autodesk.Revit.DB.Connector aBottom1 = GetMinConnector2(ca5);
                    Autodesk.Revit.DB.Connector bTop1 = GetMaxConnector2(ca4);
                    Autodesk.Revit.DB.Connector bBottom1 = GetMinConnector2(ca4);

                    execOK(doc, aTop1, bTop1, aBottom1, bBottom1);

                }

                #endregion
            }
            catch (Exception e)
            {
                // Errors, including a cancelled pick, are shown in a dialog, and the command
                // reports failure.
                TaskDialog.Show("发生异常", e.Message + e.InnerException + e.Source);
                return Autodesk.Revit.UI.Result.Failed;

            }


            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Builds one span. The first transaction is committed before the second starts, so the
        /// reference-face instance, with its placement points already moved, is regenerated before
        /// ImportInstanceToFaceAndCreatDiaos reads its faces. Exceptions propagate to Execute, and
        /// the unfinished transaction and group are then disposed without commit.
        /// </summary>
        public void execOK(Document doc, Connector aConnectorTop, Connector bConnectorTop,
            Connector aConnectorBottom, Connector bConnectorBottom)
        {



            // The GUID fragment makes each name non-empty and different between the two calls from
            // Execute.
            using (TransactionGroup transactionGroup1 = new Autodesk.Revit.DB.TransactionGroup(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
            {
                transactionGroup1.Start();
                using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                {
                    t.Start();
                    creatCLS(doc, aConnectorTop, bConnectorTop);
                    creatJCX(doc, aConnectorBottom, bConnectorBottom);

                    // Dropper points depend only on the four connector origins, so they can be
                    // computed before the reference face exists.
                    List<Dropper> diaoList = execDiaoPoints(doc, aConnectorBottom, bConnectorBottom, aConnectorTop, bConnectorTop);
                    FamilyInstance fi = creatCKM(doc, aConnectorTop, bConnectorTop, aConnectorBottom, bConnectorBottom);

                    t.Commit();


                    using (Autodesk.Revit.DB.Transaction t1 = new Autodesk.Revit.DB.Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 5)))
                    {
                        t1.Start();
                        ImportInstanceToFaceAndCreatDiaos(doc, fi, aConnectorTop, aConnectorBottom, diaoList);
                        // The reference face is only a temporary host. It is hidden in the same transaction
                        // that places the droppers, not deleted: deleting it would delete them too.
                        doc.ActiveView.HideElements(new List<ElementId> { fi.Id });
                        t1.Commit();
                    }
                }
                // Assimilate merges both transactions into a single undo entry.
                transactionGroup1.Assimilate();
            }

        }

        #region 计算吊弦点位
        /// <summary>
        /// 计算点位所在具体打吊弦的参照面/线位置
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="aConnectorBottom"></param>
        /// <param name="bConnectorBottom"></param>
        /// <param name="aConnectorTop"></param>
        /// <param name="bConnectorTop"></param>
        public static List<Dropper> execDiaoPoints(Document doc, Connector aConnectorBottom, Connector bConnectorBottom,
            Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ> xyzList = new List<XYZ>();
            // This line between the bottom connectors is the straight wire. All dropper stations
            // are measured along it in millimetres.
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);
            // ys lies 4500 mm from the a end, and line1 is then 4500 mm long, so ys1 lies 4500 mm
            // from the b end. For example, a 50000 mm span puts ys at 4500 mm and ys1 at 45500 mm.
            XYZ ys = execTPoint(line, 4500);
            Autodesk.Revit.DB.Line line1 = Autodesk.Revit.DB.Line.CreateBound(aConnectorBottom.Origin, ys);
            XYZ ys1 = execTPoint1(line, ((line.Length - line1.Length) * 304.8));
            xyzList.Add(ys);
            // The gap between ys and ys1 is cut into six equal steps, giving seven stations
            // (indices 0–6). For the 50000 mm span they fall at 4500, 11333.3, 18166.7, 25000,
            // 31833.3, 38666.7 and 45500 mm.
            XYZ xyz1 = (ys1 - ys) / 6;

            for (int i = 1; i <= 5; i++)
            {
                XYZ xyz2 = ys + xyz1.Multiply(i);
                xyzList.Add(xyz2);
            }

            xyzList.Add(ys1);


            // These are the same three points creatCLS gives the sagging wire. If the 500 mm sag
            // is changed in one place and not the other, dropper tops leave that wire.
            List<XYZ> lxyz = new List<XYZ>()
            {
                aConnectorTop.Origin,
                new XYZ((aConnectorTop.Origin.X+bConnectorTop.Origin.X)/2,(aConnectorTop.Origin.Y+bConnectorTop.Origin.Y)/2,(aConnectorTop.Origin.Z+bConnectorTop.Origin.Z)/2-(500/304.8)),//连接上两个连接点的中点到他的垂直向下500mm的点
                bConnectorTop.Origin
            };

            // Passing false makes the spline open, running from the a top through the sag point to
            // the b top.
            HermiteSpline hermiteSpline = HermiteSpline.Create(lxyz, false);
            List<Dropper> diaoList = new List<Dropper>();
            for (int i = 1; i < xyzList.Count - 1; i++)
            {
                // Distance is the shortest distance from the station to the spline, not a vertical
                // drop. It is used as the height of the top point above the station and, times
                // 304.8, as the length in millimetres.
                double hg = hermiteSpline.Distance(xyzList[i]);
                XYZ xyz2 = new XYZ(xyzList[i].X, xyzList[i].Y, xyzList[i].Z + hg);
                diaoList.Add(new Dropper(xyz2, xyzList[i], hg * 304.8, true));
            }
            // Station 0 gets a vertical dropper 640 mm shorter than its spline distance, with its
            // top lowered by the same 640 mm.
            XYZ topxyzl = new XYZ(xyzList[0].X, xyzList[0].Y, xyzList[0].Z + hermiteSpline.Distance(xyzList[0]) - (640 / 304.8));
            diaoList.Add(new Dropper(topxyzl, xyzList[0], hermiteSpline.Distance(xyzList[0]) * 304.8 - 640, true));

            // bottomxyzl sits over the a bottom connector, raised by the same offset as station
            // 0's top. ys2 is 9000 mm from the a end, and topxyzl1 lies at the spline distance
            // above it.
            XYZ bottomxyzl = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + hermiteSpline.Distance(xyzList[0]) - (640 / 304.8));
            XYZ ys2 = execTPoint(line, 9000);
            XYZ topxyzl1 = new XYZ(ys2.X, ys2.Y, ys2.Z + hermiteSpline.Distance(ys2));
            // Two entries fan out from station 0's top, one to bottomxyzl and one to topxyzl1.
            // Their lengths are straight point-to-point distances in millimetres, and false sends
            // them to the two-point adaptive family instead of the face-hosted one.
            diaoList.Add(new Dropper(topxyzl, bottomxyzl, Autodesk.Revit.DB.Line.CreateBound(topxyzl, bottomxyzl).Length * 304.8, false));
            diaoList.Add(new Dropper(topxyzl, topxyzl1, Autodesk.Revit.DB.Line.CreateBound(topxyzl, topxyzl1).Length * 304.8, false));

            // These steps mirror station 0 for station 6 at the b end, with ys3 placed 9000 mm
            // back from b. A span under 9000 mm makes this distance negative.
            XYZ topxyzr = new XYZ(xyzList[6].X, xyzList[6].Y, xyzList[6].Z + hermiteSpline.Distance(xyzList[6]) - (640 / 304.8));
            diaoList.Add(new Dropper(topxyzr, xyzList[6], hermiteSpline.Distance(xyzList[6]) * 304.8 - 640, true));

            XYZ bottomxyzr = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + hermiteSpline.Distance(xyzList[6]) - (640 / 304.8));
            XYZ ys3 = execTPoint(line, line.Length * 304.8 - 9000);
            XYZ topxyzr1 = new XYZ(ys3.X, ys3.Y, ys3.Z + hermiteSpline.Distance(ys3));

            diaoList.Add(new Dropper(topxyzr, bottomxyzr, Autodesk.Revit.DB.Line.CreateBound(topxyzr, bottomxyzr).Length * 304.8, false));
            diaoList.Add(new Dropper(topxyzr, topxyzr1, Autodesk.Revit.DB.Line.CreateBound(topxyzr, topxyzr1).Length * 304.8, false));
            // The list holds 11 entries: five interior verticals, then for each end one vertical
            // and two two-point entries.
            return diaoList;
        }

        /// <summary>
        /// 分长，用双腕臂1
        /// </summary>
        public static XYZ execTPoint(Autodesk.Revit.DB.Line tempLine, double juli)
        {
            double t;
            // Converts the millimetre distance into a normalised parameter along the line. For
            // example, 4500 mm on a 50000 mm line gives t = 0.09.
            t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);
        }
        /// <summary>
        /// 分长用双腕臂2
        /// </summary>

        public static XYZ execTPoint1(Autodesk.Revit.DB.Line tempLine, double juli)
        {
            double t;
            // Uses the same conversion as execTPoint. It is called with the distance from the a
            // end to the point 4500 mm short of the b end.
            t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);
        }



        #endregion

        #region 创建参考面/线
        /// <summary>
        /// 创建参考面/线
        /// </summary>
        public Autodesk.Revit.DB.FamilyInstance creatCKM(Document doc, Connector aConnectorTop, Connector bConnectorTop,
            Connector aConnectorBottom, Connector bConnectorBottom)
        {
            // GetFamilySymbolByName returns null when no type of this name is loaded, and Activate
            // then throws. A type must be active before instances of it are placed.
            FamilySymbol fs = GetFamilySymbolByName(doc, "参考面");
            fs.Activate();

            FamilyInstance fi = Autodesk.Revit.DB.AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs);

            // The family needs at least three adaptive placement points. They are set to a top, a
            // bottom and b top, so the face's plane passes through the a ends of both wires and
            // the b top.
            List<ElementId> Plist = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fi).ToList();
            ReferencePoint RP1 = doc.GetElement(Plist[0]) as ReferencePoint;
            ReferencePoint RP2 = doc.GetElement(Plist[1]) as ReferencePoint;
            ReferencePoint RP3 = doc.GetElement(Plist[2]) as ReferencePoint;
            RP1.Position = aConnectorTop.Origin;
            RP2.Position = aConnectorBottom.Origin;
            RP3.Position = bConnectorTop.Origin;
            return fi;
        }

        /// <summary>
        /// 导入吊弦
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            Options geometryOptions = new Options();
            // References must be computed so the chosen face carries one that NewFamilyInstance
            // can host on.
            geometryOptions.ComputeReferences = true;
            foreach (GeometryObject geometryObject in elm.get_Geometry(geometryOptions))
            {
                GeometryInstance geomInst = geometryObject as GeometryInstance;
                if (geomInst != null)
                {
                    // Faces are read from the GeometryInstance's SymbolGeometry. Top-level solids
                    // of the element are not searched.
                    foreach (GeometryObject gObj in geomInst.SymbolGeometry)
                    {
                        // Solids are matched by their exact runtime type name. The host is the
                        // fourth face (index 3) of a solid with exactly five faces, which depends
                        // on the family's face order.
                        if (gObj.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            FaceArray fa = (gObj as Solid).Faces;
                            if (fa.Size == 5)
                            {
                                Face Face = fa[3];
                                if (Face != null)
                                {
                                    // Both types are looked up and activated once per matching
                                    // solid, and the whole dropper list is placed for each such
                                    // solid.
                                    FamilySymbol fsZT = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol fsXL = GetFamilySymbolByName(doc, "斜拉吊弦");
                                    fsZT.Activate();
                                    fsXL.Activate();
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        // Vertical entries become face-hosted instances at
                                        // BottomXyz with Z as the reference direction. Their "L"
                                        // parameter is set from the millimetre length converted to
                                        // internal feet, so 1200 mm becomes about 3.937 ft.
                                        if (diaoList[i].isDiao)
                                        {
                                            FamilyInstance fi = doc.Create.NewFamilyInstance(Face, diaoList[i].BottomXyz, XYZ.BasisZ, fsZT);
                                            Parameter lj = fi.LookupParameter("L");
                                            double ds = UnitUtils.ConvertToInternalUnits((diaoList[i].length), DisplayUnitType.DUT_MILLIMETERS);
                                            lj.Set(ds);
                                        }
                                        else
                                        {
                                            // Other entries become two-point adaptive instances
                                            // running from BottomXyz to TopXyz. This family needs
                                            // at least two placement points.
                                            FamilyInstance xlfm = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fsXL);
                                            List<ElementId> Plist = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(xlfm).ToList();
                                            ReferencePoint RP1 = doc.GetElement(Plist[0]) as ReferencePoint;
                                            ReferencePoint RP2 = doc.GetElement(Plist[1]) as ReferencePoint;
                                            RP1.Position = diaoList[i].BottomXyz;
                                            RP2.Position = diaoList[i].TopXyz;
                                        }


                                    }

                                }

                            }
                        }
                    }
                }
            }

            // The method always returns null, and execOK ignores the result.
            return null;
        }

        /// <summary>
        /// 创建承力索
        /// </summary>
        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {
            // Three adaptive points are used: a top, a point 500 mm below the midpoint of the two
            // tops, and b top. For example, tops at Z 6000 and 6200 mm give a middle point at 5600
            // mm.
            FamilySymbol fs = GetFamilySymbolByName(doc, "承力索");
            fs.Activate();

            FamilyInstance fiCLS = Autodesk.Revit.DB.AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs);

            List<ElementId> Plist1 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fiCLS).ToList();
            ReferencePoint RP11 = doc.GetElement(Plist1[0]) as ReferencePoint;
            ReferencePoint RP21 = doc.GetElement(Plist1[1]) as ReferencePoint;
            ReferencePoint RP31 = doc.GetElement(Plist1[2]) as ReferencePoint;
            RP11.Position = aConnectorTop.Origin;
            RP21.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - (500 / 304.8));
            RP31.Position = bConnectorTop.Origin;
        }
        /// <summary>
        /// 创建接触网线
        /// </summary>
        public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            // With only two adaptive points this wire runs straight between the bottom connectors.
            // execDiaoPoints measures its stations along the same line.
            FamilySymbol fs1 = GetFamilySymbolByName(doc, "接触网线");
            fs1.Activate();
            FamilyInstance fiJCX = Autodesk.Revit.DB.AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs1);

            List<ElementId> Plist2 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fiJCX).ToList();
            ReferencePoint RP12 = doc.GetElement(Plist2[0]) as ReferencePoint;
            ReferencePoint RP13 = doc.GetElement(Plist2[1]) as ReferencePoint;
            RP12.Position = aConnectorBottom.Origin;
            RP13.Position = bConnectorBottom.Origin;
        }
        /// <summary>
        /// 获取相应名字的族类型
        /// </summary>
        /// <returns></returns>
        public static Autodesk.Revit.DB.FamilySymbol GetFamilySymbolByName(Autodesk.Revit.DB.Document doc, string name)
        {
            // Collects every family type in the document and keeps those whose Name equals name
            // exactly. With several matches the last one in collector order is returned, and with
            // none the result is null.
            Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.FamilySymbol));
            List<FamilySymbol> famlist = collector.Where(p => p.Name == name).Select(q => q as FamilySymbol).ToList();
            FamilySymbol family = null;
            for (int i = 0; i < famlist.Count; i++)
            {
                if (famlist[i].Name == name)
                {
                    family = famlist[i];
                }
            }
            return family;
        }

        /// <summary>
        /// 获取最大高度的连接件
        /// </summary>
        public Autodesk.Revit.DB.Connector GetMaxConnector2(List<Autodesk.Revit.DB.Connector> cs)
        {
            #region 两个ttb没有全连时使用这个，获取连接件最大的高度，作为连接件
            // Only cs[0] and cs[1] are compared. Later entries are ignored, a list shorter than
            // two throws, and on equal Z the method returns cs[1].
            if (cs[0].Origin.Z > cs[1].Origin.Z)
            {
                return cs[0];

            }
            else
            {
                return cs[1];
            }
            #endregion
        }

        /// <summary>
        /// 获取最小高度的连接件
        /// </summary>
        public Autodesk.Revit.DB.Connector GetMinConnector2(List<Autodesk.Revit.DB.Connector> cs)
        {
            #region 两个ttb没有全连时使用这个，获取连接件最小的高度，作为连接件
            // Also reads only the first two entries. On equal Z it returns cs[1], the same
            // connector GetMaxConnector2 returns, so top and bottom coincide.
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];

            }
            else
            {
                return cs[1];
            }
            #endregion
        }

        /// <summary>
        /// 获取连接件
        /// </summary>
        public static Autodesk.Revit.DB.ConnectorSet GetConnectorSet(Autodesk.Revit.DB.Element element)
        {
            // Null in gives null out.
            if (element == null)
            {
                return null;
            }
            Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
            // A family instance yields the connectors of its MEP model. MEP systems and MEP curves
            // yield their own connector managers, and any other element gives null.
            if ((null != fi) && (null != fi.MEPModel.ConnectorManager))
            {
                return fi.MEPModel.ConnectorManager.Connectors;
            }
            Autodesk.Revit.DB.MEPSystem mep = element as Autodesk.Revit.DB.MEPSystem;
            if (null != mep)
            {
                return mep.ConnectorManager.Connectors;
            }
            Autodesk.Revit.DB.MEPCurve mepcurve = element as Autodesk.Revit.DB.MEPCurve;
            if (null != mepcurve)
            {
                return mepcurve.ConnectorManager.Connectors;
            }
            return null;
        }

        /// <summary>
        /// 将connetorset的数据放到list中，以便排序。
        /// </summary>
        public static List<Autodesk.Revit.DB.Connector> GetConnectors(Autodesk.Revit.DB.ConnectorSet connectorSet)
        {
            // Copies the set into a list so callers can index it, keeping the set's iteration
            // order. Entries that are not a Connector are skipped.
            Autodesk.Revit.DB.ConnectorSetIterator iterator = connectorSet.ForwardIterator();
            List<Autodesk.Revit.DB.Connector> connectors = new List<Autodesk.Revit.DB.Connector>();
            while (iterator.MoveNext())
            {
                Autodesk.Revit.DB.Connector conn = iterator.Current as Connector;
                if (conn != null)
                {
                    connectors.Add(conn);
                }
            }
            return connectors;
        }

        #endregion

        #region 关闭加载项
        /// <summary>
        /// Returns Succeeded without doing anything, and nothing in this class calls it.
        /// </summary>
        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;

        }

        #endregion
    }
}
