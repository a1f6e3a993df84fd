/*
 * Builds one span of overhead catenary in a Revit document from two picked arm families. It splits
 * the double arm's connectors into two horizontal directions, then takes the top and bottom
 * connector of one side and of the single arm as end points for a sagging messenger (承力索), a
 * straight contact wire (接触网线) and a set of droppers. Execute does the picking and connector
 * sorting, and execOK runs all creation in one transaction group. execDiaoPoints computes dropper
 * geometry from a Hermite spline that repeats the messenger's shape, and vertical droppers are
 * hosted on a face of a temporary adaptive plane that is hidden afterwards. Lengths are worked in
 * millimetres and divided by 304.8 to reach Revit's internal feet.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Areas;
using Autodesk.Revit.DB.Structure;
using System.IO;

namespace CatenaryTools
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so every model
    /// change here runs inside the transactions started in execOK.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual), Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    class CatenaryDropperCommand : IExternalCommand
    {
        //高：取双腕臂最高连接件较高的一侧
        protected bool isGao = false;
        /// <summary>
        /// Asks for the double arm first and the single arm second. Both must be MEP family
        /// instances, and each side must hold at least two connectors, because GetMaxConnector2 and
        /// GetMinConnector2 read indices 0 and 1. Any exception, including the one PickObject
        /// throws when the user cancels the pick, is shown in a dialog and turns into Failed.
        /// </summary>
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uiDoc.Document;
            try
            {
                //双腕臂
                Reference refElem1 = uiDoc.Selection.PickObject(ObjectType.Element, "请选择双腕臂");
                Reference refElem2 = uiDoc.Selection.PickObject(ObjectType.Element, "请选择单腕臂");
                FamilyInstance familyInstance1 = doc.GetElement(refElem1) as FamilyInstance;
                FamilyInstance familyInstance2 = doc.GetElement(refElem2) as FamilyInstance;
                ConnectorSet ConnectorSetA = GetConnectorSet(familyInstance1);
                ConnectorSet ConnectorSetB = GetConnectorSet(familyInstance2);
                List<Autodesk.Revit.DB.Connector> AConnectors = GetConnectors(ConnectorSetA);
                List<Autodesk.Revit.DB.Connector> BConnectors = GetConnectors(ConnectorSetB);
                LocationPoint locPointA = familyInstance1.Location as LocationPoint;
                List<Connector> ConnectorTop = new List<Connector>();
                List<Connector> ConnectorBottom = new List<Connector>();
                List<Connector> aConnector = new List<Connector>();
                List<Connector> bConnector = new List<Connector>();
                List<XYZ> vec = new List<XYZ>();
                for (int i = 0; i < AConnectors.Count; i++)
                {
                    // Direction from the arm's insertion point to each connector, flattened to the
                    // XY plane, so connectors on the same side of the double arm share almost the
                    // same unit vector whatever their height.
                    XYZ tempvec = (new XYZ(AConnectors[i].Origin.X - locPointA.Point.X, AConnectors[i].Origin.Y - locPointA.Point.Y, 0)).Normalize();
                    vec.Add(tempvec);
                }
                aConnector.Add(AConnectors[0]);
                for (int i = 1; i < vec.Count; i++)
                {
                    // Connectors within 0.05 of the first connector's direction go with it into
                    // aConnector; every other connector, whatever way it points, lands in
                    // bConnector.
                    if (vec[0].IsAlmostEqualTo(vec[i], 0.05))
                    {
                        aConnector.Add(AConnectors[i]);
                    }
                    else
                    {
                        bConnector.Add(AConnectors[i]);
                    }
                }
                // The side whose highest connector is lower is taken as the working side of the
                // double arm, or the higher one when isGao is set.
                if ((GetMaxConnector2(aConnector).Origin.Z > GetMaxConnector2(bConnector).Origin.Z) != isGao)
                {
                    ConnectorTop = bConnector;
                }
                else
                {
                    ConnectorTop = aConnector;
                }
                // Within the chosen side, top and bottom come from its first two connectors only;
                // the single arm's top and bottom are taken the same way from its whole list.
                Connector aConnectorTop = GetMaxConnector2(ConnectorTop);
                Connector aConnectorBottom = GetMinConnector2(ConnectorTop);
                Connector bConnectorTop = GetMaxConnector2(BConnectors);
                Connector bConnectorBottom = GetMinConnector2(BConnectors);
                execOK(doc, aConnectorTop, bConnectorTop, aConnectorBottom, bConnectorBottom);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Runs all creation in two transactions, which Assimilate merges into a single undo step.
        /// </summary>
        public void execOK(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                // Each name is "1" plus the first ten characters of a new GUID, so every run gets
                // a different transaction name.
                transGroup.Start("1" + System.Guid.NewGuid().ToString().Substring(0, 10));
                using (Transaction trans = new Transaction(doc))
                {
                    trans.Start("1" + System.Guid.NewGuid().ToString().Substring(0, 10));
                    creatCLS(doc, aConnectorTop, bConnectorTop);
                    creatJCX(doc, aConnectorBottom, bConnectorBottom);
                    List<Dropper> diaoList = execDiaoPoints(doc, aConnectorBottom, bConnectorBottom, aConnectorTop, bConnectorTop);
                    // The adaptive "参考面" instance is a temporary plane through the two messenger ends
                    // and the double-arm contact point. Vertical droppers are hosted on one of its
                    // faces, and it is hidden once they are placed (deleting it would delete them).
                    FamilyInstance FamInstance = creatCKM(doc, aConnectorTop, bConnectorTop, aConnectorBottom, bConnectorBottom);

                    // Committing regenerates the document, so the adaptive plane's geometry
                    // reflects its moved placement points before the next transaction reads its
                    // faces.
                    trans.Commit();
                
                    using (Transaction trans1 = new Transaction(doc))
                    {
                        trans1.Start("1" + System.Guid.NewGuid().ToString().Substring(0, 10));
                        ImportInstanceToFaceAndCreatDiaos(doc, FamInstance, aConnectorTop, aConnectorBottom, diaoList);
                        doc.ActiveView.HideElements(new List<ElementId> { FamInstance.Id });
                        trans1.Commit();
                    }
                }
                transGroup.Assimilate();
            }
        }


        /// <summary>
        /// Computes eleven droppers for the span between the two bottom (contact wire) connectors.
        /// Seven base points are laid along the contact wire line: one 4500 mm from each end, plus
        /// five between them that split the remainder into six equal gaps. For example, a 50000 mm
        /// span gives points at 4500 mm, then every 41000/6 ≈ 6833 mm, up to 45500 mm. Heights come
        /// from a Hermite spline built the same way creatCLS shapes the messenger, so the two must
        /// be kept in step.
        /// </summary>
        public static List<Dropper> execDiaoPoints(Document doc, Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ> XYZList = new List<XYZ>();
            Line tempLine = Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);
            XYZ p1 = execTPoint(tempLine, 4500);
            Line tempLine1 = Line.CreateBound(aConnectorBottom.Origin, p1);
            // The distance passed is span length minus 4500 mm, so p1_1 lies 4500 mm before the b
            // end.
            XYZ p1_1 = execTPoint1(tempLine, tempLine.Length * 304.8 - tempLine1.Length * 304.8);
            XYZList.Add(p1);
            XYZ vec1 = (p1_1 - p1) / 6;
            for (int i = 1; i <= 5; i++)
            {
                XYZ p = p1.Add(vec1.Multiply(i));
                XYZList.Add(p);
            }
            XYZList.Add(p1_1);

            List<XYZ> ptlist = new List<XYZ>();
            ptlist.Add(aConnectorTop.Origin);
            // Midpoint of the two messenger ends lowered by 500 mm, the same sag used in creatCLS.
            ptlist.Add(new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - 500d / 304.8));
            ptlist.Add(bConnectorTop.Origin);
            HermiteSpline hermiteSpline = Autodesk.Revit.DB.HermiteSpline.Create(ptlist, false);

            List<Dropper> diaoList = new List<Dropper>();
            // The five interior base points get full-height vertical droppers (isDiao true).
            for (int i = 1; i <= XYZList.Count - 2; i++)
            {
                // Distance gives the shortest distance from the contact wire point to the spline;
                // it is used as the vertical rise to the dropper top.
                double length = hermiteSpline.Distance(XYZList[i]);
                XYZ TopXyz = new XYZ(XYZList[i].X, XYZList[i].Y, XYZList[i].Z + length);
                diaoList.Add(new Dropper(TopXyz, XYZList[i], length * 304.8, true));
            }
            // At the outer base point the vertical dropper stops 640 mm short of the spline
            // distance. Its top also starts two slanted pieces: one to the point above the span
            // end at that same offset, and one to the spline height above a point 9000 mm from
            // that end.
            XYZ TopXyz0 = new XYZ(XYZList[0].X, XYZList[0].Y, XYZList[0].Z + hermiteSpline.Distance(XYZList[0]) - 640 / 304.8);
            diaoList.Add(new Dropper(TopXyz0, XYZList[0], (hermiteSpline.Distance(XYZList[0]) * 304.8 - 640), true));
            XYZ TopXyzFir = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + hermiteSpline.Distance(XYZList[0]) - 640 / 304.8);
            // The normalized parameter stays within 0 to 1 only when the span is at least 9000 mm;
            // for a 20000 mm span the two 9000 mm points fall at t = 0.45 and t = 0.55.
            XYZ tempxyz = execTPoint(tempLine, 9000);
            XYZ FirTopPoint = new XYZ(tempxyz.X, tempxyz.Y, tempxyz.Z + hermiteSpline.Distance(tempxyz));
            diaoList.Add(new Dropper(TopXyz0, TopXyzFir, Line.CreateBound(TopXyz0, TopXyzFir).Length * 304.8, false));
            diaoList.Add(new Dropper(TopXyz0, FirTopPoint, Line.CreateBound(TopXyz0, FirTopPoint).Length * 304.8, false));
            // Mirror of the index-0 case, using the last base point, the b end and a point 9000 mm
            // before that end.
            XYZ TopXyz6 = new XYZ(XYZList[6].X, XYZList[6].Y, XYZList[6].Z + hermiteSpline.Distance(XYZList[6]) - 640 / 304.8);
            diaoList.Add(new Dropper(TopXyz6, XYZList[6], (hermiteSpline.Distance(XYZList[6]) * 304.8 - 640), true));
            XYZ TopXyzEnd = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + hermiteSpline.Distance(XYZList[6]) - 640 / 304.8);
            XYZ tempxyz6 = execTPoint(tempLine, tempLine.Length * 304.8 - 9000);
            XYZ FirTopPoint6 = new XYZ(tempxyz6.X, tempxyz6.Y, tempxyz6.Z + hermiteSpline.Distance(tempxyz6));
            diaoList.Add(new Dropper(TopXyz6, TopXyzEnd, Line.CreateBound(TopXyz6, TopXyzEnd).Length * 304.8, false));
            diaoList.Add(new Dropper(TopXyz6, FirTopPoint6, Line.CreateBound(TopXyz6, FirTopPoint6).Length * 304.8, false));

            // The result holds the five interior verticals first, then, for each end in turn, its
            // vertical followed by its two slanted pieces.
            return diaoList;
        }
        /// <summary>
        /// Turns a distance in millimetres, measured from the line's start point, into a normalized
        /// parameter and evaluates the point there; for example, 4500 mm on a 45000 mm line gives t
        /// = 0.1.
        /// </summary>
        public static XYZ execTPoint(Line tempLine, double juli)
        {
            double tempT = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(tempT, true);
        }
        /// <summary>
        /// Same conversion as execTPoint; execDiaoPoints uses it for the point measured back from
        /// the far end.
        /// </summary>
        public static XYZ execTPoint1(Line tempLine, double juli)
        {
            double tempT = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(tempT, true);
        }

        /// <summary>
        /// Places the "参考面" adaptive family with its placement points 0, 1 and 2 at the a-side top,
        /// the a-side bottom and the b-side top connectors, so the family needs at least three
        /// placement points.
        /// </summary>
        public FamilyInstance creatCKM(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol fa1 = GetFamilySymbolByName(doc, "参考面");
            fa1.Activate();
            FamilyInstance AdapFamInst1 = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fa1);
            List<ElementId> refids1 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdapFamInst1).ToList();
            ReferencePoint p1 = doc.GetElement(refids1[0]) as ReferencePoint;
            ReferencePoint p1_1 = doc.GetElement(refids1[1]) as ReferencePoint;
            ReferencePoint p1_2 = doc.GetElement(refids1[2]) as ReferencePoint;
            p1.Position = aConnectorTop.Origin;
            p1_1.Position = aConnectorBottom.Origin;
            p1_2.Position = bConnectorTop.Origin;
            return AdapFamInst1;
        }

        /// <summary>
        /// Reads the plane's symbol geometry with references computed, which face-based hosting
        /// needs, and takes face index 3 of any solid that has exactly five faces. For each such
        /// solid every dropper in diaoList is placed: vertical ones as "整体吊弦" face-based instances
        /// at the bottom point, and slanted ones as two-point "斜拉吊弦" adaptive instances running
        /// from bottom to top. The method always returns null.
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
            opt.ComputeReferences = true;
            foreach (GeometryObject obj in elm.get_Geometry(opt))
            {

                GeometryInstance gInst = obj as GeometryInstance;
                if (gInst != null)
                {
                    foreach (GeometryObject obj2 in gInst.SymbolGeometry)
                    {
                        // Compares the runtime type name, so only objects whose type is exactly
                        // Solid pass.
                        if (obj2.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            FaceArray faces1 = (obj2 as Solid).Faces;
                            if (faces1.Size == 5)
                            {
                                Face faceYing = faces1[3];
                                if (faceYing != null)
                                {

                                    FamilySymbol fa = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol fa1 = GetFamilySymbolByName(doc, "斜拉吊弦");
                                    fa.Activate();
                                    fa1.Activate();
                                    for (int j = 0; j < diaoList.Count; j++)
                                    {
                                        if (diaoList[j].isDiao)
                                        {
                                            // Uses Z as the reference direction and sets the
                                            // instance's "L" parameter from the dropper length.
                                            Parameter param = doc.Create.NewFamilyInstance(faceYing, diaoList[j].BottomXyz, XYZ.BasisZ, fa).LookupParameter("L");
                                            // The length is held in millimetres and converted to
                                            // internal feet; for example, 3000 mm becomes about
                                            // 9.84 ft.
                                            double tempvalue = UnitUtils.ConvertToInternalUnits(diaoList[j].length, DisplayUnitType.DUT_MILLIMETERS);
                                            param.Set(tempvalue);
                                        }
                                        else
                                        {
                                            
                                            FamilyInstance AdapFamInst1 = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fa1);
                                            List<ElementId> refids1 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdapFamInst1).ToList();
                                            ReferencePoint p1 = doc.GetElement(refids1[0]) as ReferencePoint;
                                            ReferencePoint p1_1 = doc.GetElement(refids1[1]) as ReferencePoint;
                                            p1.Position = diaoList[j].BottomXyz;
                                            p1_1.Position = diaoList[j].TopXyz;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return null;
        }

        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {
            // Builds the messenger as a three-point adaptive "承力索": the two top connectors are the
            // ends, and their midpoint dropped 500 mm is the sag point, matching the spline in
            // execDiaoPoints.
            FamilySymbol fa1 = GetFamilySymbolByName(doc, "承力索");
            fa1.Activate();
            FamilyInstance AdapFamInst1 = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fa1);
            List<ElementId> refids1 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdapFamInst1).ToList();
            ReferencePoint p1 = doc.GetElement(refids1[0]) as ReferencePoint;
            ReferencePoint p1_1 = doc.GetElement(refids1[1]) as ReferencePoint;
            ReferencePoint p1_2 = doc.GetElement(refids1[2]) as ReferencePoint;
            p1.Position = aConnectorTop.Origin;
            p1_1.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - 500d / 304.8);
            p1_2.Position = bConnectorTop.Origin;
        }
        public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            // Builds the contact wire as a two-point adaptive "接触网线" running straight between the
            // bottom connectors, the same line execDiaoPoints measures dropper positions along.
            FamilySymbol fa1 = GetFamilySymbolByName(doc, "接触网线");
            fa1.Activate();
            FamilyInstance AdapFamInst1 = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fa1);
            List<ElementId> refids1 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdapFamInst1).ToList();
            ReferencePoint p1 = doc.GetElement(refids1[0]) as ReferencePoint;
            ReferencePoint p1_1 = doc.GetElement(refids1[1]) as ReferencePoint;
            p1.Position = aConnectorBottom.Origin;
            p1_1.Position = bConnectorBottom.Origin;
        }

        public static FamilySymbol GetFamilySymbolByName(Document doc, string name)
        {
            // Scans all family symbols in the document and returns the last one named exactly
            // name, or null when none matches. A null result makes the caller's Activate call
            // throw, and Execute's catch then reports it.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FamilySymbol));
            List<FamilySymbol> elelist = collector.Where(x => x.Name == name).Select(x => x as FamilySymbol).ToList();
            FamilySymbol ele = null;
            for (int i = 0; i < elelist.Count; i++)
            {
                if (elelist[i].Name == name)
                {
                    ele = elelist[i];
                }
            }
            return ele;
        }
        public Connector GetMaxConnector2(List<Connector> cs)
        {
            // Looks only at the first two connectors, so the list needs at least two; on equal
            // heights it returns cs[1].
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
            // On equal heights this also returns cs[1], so GetMaxConnector2 and GetMinConnector2
            // then give the same connector.
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];
            }
            else
            {
                return cs[1];
            }

        }
        /// <summary>
        /// 获取接头(管接头，桥架接头，风管接头)
        /// </summary>
        public static ConnectorSet GetConnectorSet(Element element)
        {
            // A null element gives null. Family instances are tried first through their MEP model,
            // then MEP systems, then MEP curves, and any other element also gives null, which
            // makes GetConnectors throw on ForwardIterator.
            if (element == null)
            {
                return null;
            }
            var element1 = element as FamilyInstance;
            if (element1 != null && element1.MEPModel.ConnectorManager != null)
            {
                return element1.MEPModel.ConnectorManager.Connectors;
            }
            var element2 = element as MEPSystem;
            if (element2 != null)
            {
                return element2.ConnectorManager.Connectors;
            }
            var element3 = element as MEPCurve;
            if (element3 != null)
            {
                return element3.ConnectorManager.Connectors;
            }
            return null;
        }
        /// <summary>
        /// 获取所有接头
        /// </summary>
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            // Walks the set with its forward iterator and keeps each item that is a Connector, in
            // iteration order; that order decides what indices 0 and 1 mean in Execute and in the
            // min/max helpers.
            ConnectorSetIterator iterator = connectorSet.ForwardIterator();
            List<Connector> connectors = new List<Connector>();
            while (iterator.MoveNext())
            {
                Connector connector = iterator.Current as Connector;
                if (connector != null)
                {
                    connectors.Add(connector);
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
