/*
 * Lets a user pick two elements that each carry one connector, then places an adaptive wire family
 * whose three placement points run from the first connector, through their midpoint, to the
 * second. Execute reads the connectors through GetConnectorSet and GetConnectors, checks the
 * counts, and calls creatCLS inside one transaction that it opens itself. The other helpers work
 * in Revit internal feet but take and report distances in millimetres, using the factor 304.8.
 * execDiaoPoints turns a bottom and a top connector pair into a list of Dropper records, and
 * ImportInstanceToFaceAndCreatDiaos places those records as face-based or two-point adaptive
 * families. GetFamilySymbolByName is the shared lookup for every family these methods place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CatenaryTools
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so every model
    /// change below must sit inside the Transaction that Execute starts.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    class CatenaryCommand:IExternalCommand
    {
        //线的族名称
        protected string familyName = "避雷线";
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            Document doc = uidoc.Document;
            try
            {
                

                Reference refA = uidoc.Selection.PickObject(ObjectType.Element, "请选择具有一个节点的构件");
                Reference refB = uidoc.Selection.PickObject(ObjectType.Element, "请选择另一个具有一个节点的构件");
                // The as casts give null for picked elements that are not family instances.
                // GetConnectorSet then returns null and GetConnectors an empty list, so the count
                // check rejects such elements instead of throwing.
                FamilyInstance elmA = doc.GetElement(refA) as FamilyInstance;
                FamilyInstance elmB = doc.GetElement(refB) as FamilyInstance;
                ConnectorSet connectorSetA=GetConnectorSet(elmA);
                ConnectorSet connectorSetB = GetConnectorSet(elmB);
                List<Connector> conlistA=GetConnectors(connectorSetA);
                List<Connector> conlistB = GetConnectors(connectorSetB);
                // Continues only when each picked element has exactly one connector. Elements with
                // none, or with no connector set, fail the count check here.
                if(conlistA.Count==conlistB.Count&&conlistB.Count==1)
                {
                    Connector aConnector=conlistA[0];
                    Connector bConnector=conlistB[0];
                    // The transaction name is made unique by adding part of a new GUID. Disposing
                    // it rolls it back when creatCLS throws.
                    using (Transaction trans = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                    {
                        trans.Start();
                        // creatCLS creates an element and moves its points, which Revit allows
                        // only while trans is started.
                        creatCLS(doc, aConnector, bConnector);
                        trans.Commit();
                    }
                }
                else
                {
                    TaskDialog.Show("提示", "前后两个构件每个必须只有一个连接点");
                }
            }
            catch (Exception ex)
            {
                // Every failure is reported in a dialog, including cancelling the pick, and the
                // command returns Failed.
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Builds eleven Dropper records between two supports. Positions along the bottom line from
        /// A to B are measured in millimetres, and heights come from the shortest distance to a sag
        /// curve through the top connectors. Example for a 50000 mm span: the first point is 4500
        /// mm from A, the last is 4500 mm from B, and the five points between them are spaced
        /// (45500 - 4500) / 6, about 6833 mm, apart.
        /// </summary>
        public static List<Dropper> execDiaoPoints(Document doc,Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ> xyzs = new List<XYZ>();
            Line tempLine = Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);
            // xyz lies 4500 mm from the bottom connector of A along the line.
            XYZ xyz = execTPoint(tempLine, 4500);
            Line tempLine1 = Line.CreateBound(aConnectorBottom.Origin, xyz);
            // tempLine1 is 4500 mm long, so the distance passed here is the span minus 4500 mm,
            // which puts xyz1 4500 mm short of B. The span must exceed 9000 mm for xyz1 to fall
            // after xyz.
            XYZ xyz1 = execTPoint1(tempLine, (tempLine.Length- tempLine1.Length)*304.8);
            xyzs.Add(xyz);
           // maocha is one sixth of the gap between the two end points. Adding it one to five
           // times gives the five inner points, so xyzs holds seven points, with the ends at
           // indices 0 and 6.
           XYZ maocha=(xyz1-xyz)/6;
            for(int i=1;i<=5;i++)
            {
                XYZ tempXYZ = xyz.Add(maocha.Multiply(i));
                xyzs.Add(tempXYZ);
            }
            xyzs.Add(xyz1);
            List<XYZ> tempPointList = new List<XYZ>();
            tempPointList.Add(aConnectorTop.Origin);
            // The middle point is the midpoint of the top connectors lowered by 500 mm, which
            // gives the sag curve its low point between the supports.
            tempPointList.Add(new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2 - 500 / 304.8));
            tempPointList.Add(bConnectorTop.Origin);
            HermiteSpline tempHermiteSpline = HermiteSpline.Create(tempPointList, false);
            List<Dropper> diaos = new List<Dropper>();
            // Only the five inner points get a plain vertical Dropper here; the ends at indices 0
            // and 6 are handled separately below.
            for (int i = 1; i < xyzs.Count-1; i++)
            {
                // Distance is the shortest distance from the point to the spline, not a vertical
                // offset. It is added to Z as the height and, multiplied by 304.8, becomes the
                // length in millimetres.
                double juli = tempHermiteSpline.Distance(xyzs[i]);
                XYZ newTempXYZ = new XYZ(xyzs[i].X, xyzs[i].Y, xyzs[i].Z + juli);
                diaos.Add(new Dropper(newTempXYZ, xyzs[i], juli*304.8, true));
            }
            // At each end the vertical dropper is shortened by 640 mm, and its top point becomes
            // the shared top of two inclined droppers flagged false.
            XYZ newTempXYZA = new XYZ(xyzs[0].X, xyzs[0].Y, xyzs[0].Z + tempHermiteSpline.Distance(xyzs[0]) - 640 / 304.8);
            diaos.Add(new Dropper(newTempXYZA, xyzs[0], tempHermiteSpline.Distance(xyzs[0])*304.8-640, true));
            // startXyz is the bottom connector of A raised by the same offset as the end dropper
            // top. newStartXyz lies 9000 mm from A, raised onto the sag curve.
            XYZ startXyz = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + tempHermiteSpline.Distance(xyzs[0])-640 / 304.8);
            XYZ xyz9 = execTPoint(tempLine, 9000);
            XYZ newStartXyz = new XYZ(xyz9.X, xyz9.Y, xyz9.Z + tempHermiteSpline.Distance(xyz9));
              // The length of each inclined dropper is the straight distance between its two
              // points, converted to millimetres.
              diaos.Add(new Dropper(newTempXYZA, startXyz, (Line.CreateBound(newTempXYZA, startXyz)).Length*304.8, false));
            diaos.Add(new Dropper(newTempXYZA, newStartXyz, (Line.CreateBound(newTempXYZA, newStartXyz)).Length * 304.8, false));

            XYZ newTempXYZB = new XYZ(xyzs[6].X, xyzs[6].Y, xyzs[6].Z + tempHermiteSpline.Distance(xyzs[6]) - 640 / 304.8);
            diaos.Add(new Dropper(newTempXYZB,  xyzs[6], tempHermiteSpline.Distance(xyzs[6]) * 304.8 - 640, true));
            XYZ endXyz = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + tempHermiteSpline.Distance(xyzs[6]) - 640 / 304.8);
            // The B end mirrors the A end: its 9000 mm point is measured back from B by
            // subtracting 9000 from the span length.
            XYZ EndXyz9 = execTPoint(tempLine, tempLine.Length*304.8 - 9000);
            XYZ endStartXyz = new XYZ(EndXyz9.X, EndXyz9.Y, EndXyz9.Z + tempHermiteSpline.Distance(EndXyz9));
            diaos.Add(new Dropper(newTempXYZB, endXyz, (Line.CreateBound(newTempXYZB, endXyz)).Length * 304.8, false));
            diaos.Add(new Dropper(newTempXYZB, endStartXyz, (Line.CreateBound(newTempXYZB, endStartXyz)).Length * 304.8, false));

            return diaos;
        }
        /// <summary>
        /// Converts a distance in millimetres into a normalized parameter of the line and evaluates
        /// it, where 0 is the start and 1 is the end. Example: 4500 on a 50000 mm line gives t =
        /// 0.09.
        /// </summary>
        public static XYZ execTPoint(Line tempLine,double juli)
        {
            double tempT = juli / (tempLine.Length*304.8);

            return tempLine.Evaluate(tempT, true);
        }
        /// <summary>
        /// Computes its point the same way as execTPoint.
        /// </summary>
        public static XYZ execTPoint1(Line tempLine, double juli)
        {
            double tempT = juli / (tempLine.Length * 304.8);

            return tempLine.Evaluate(tempT, true);
        }
        /// <summary>
        /// Places the family named 参考面 and sets its first three placement points to the top of A,
        /// the bottom of A and the top of B, so the family needs at least three placement points.
        /// The bottom connector of B is not read.
        /// </summary>
        public FamilyInstance creatCKM(Document doc,  Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol ckmSymbol = GetFamilySymbolByName(doc, "参考面");
            ckmSymbol.Activate();
            FamilyInstance ckmInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, ckmSymbol);
                List<ElementId> ckmElmId = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(ckmInstance).ToList<ElementId>();
                ReferencePoint refPoint1 = doc.GetElement(ckmElmId[0]) as ReferencePoint;
                ReferencePoint refPoint2 = doc.GetElement(ckmElmId[1]) as ReferencePoint;
                ReferencePoint refPoint3 = doc.GetElement(ckmElmId[2]) as ReferencePoint;

                refPoint1.Position = aConnectorTop.Origin;
                refPoint2.Position = aConnectorBottom.Origin;
                refPoint3.Position = bConnectorTop.Origin;
            return ckmInstance;
        }
        /// <summary>
        /// Places every Dropper in diaoList using the geometry of elm as the host. Only solids
        /// inside geometry instances that have exactly five faces qualify, and the face at index 3
        /// becomes the host face. The whole list is placed once for each qualifying solid, and the
        /// method returns null on every path.
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc,Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            Options ops = new Options();
            ops.ComputeReferences = true;
            foreach (GeometryObject geomobj in elm.get_Geometry(ops))
            {
                GeometryInstance geomInstance = geomobj as GeometryInstance;
                if (geomInstance != null)
                {
                    IList<GeometryObject> instObjs = geomInstance.SymbolGeometry;
                    foreach (GeometryObject instObj in instObjs)
                    {
                        // The type-name comparison matches only objects whose runtime type is
                        // exactly Solid.
                        if (instObj.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {
                            FaceArray fArray = (instObj as Solid).Faces;
                            if (fArray.Size == 5)
                            {
                                Face objFace = fArray[3];
                                if (objFace != null)
                                {
                                    FamilySymbol diaoSymbol = GetFamilySymbolByName(doc, "整体吊弦");
                                    FamilySymbol diaoSymbolXL = GetFamilySymbolByName(doc, "斜拉吊弦");
                                    diaoSymbol.Activate();
                                    diaoSymbolXL.Activate();
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        // Records flagged true become face-based instances at
                                        // their bottom point, with the L parameter set from the
                                        // length converted from millimetres to internal units.
                                        // Records flagged false become two-point adaptive
                                        // instances running from the bottom point to the top
                                        // point.
                                        if(diaoList[i].isDiao)
                                        {
                                            FamilyInstance diaoInstance = doc.Create.NewFamilyInstance(objFace, diaoList[i].BottomXyz, XYZ.BasisZ, diaoSymbol);
                                            Autodesk.Revit.DB.Parameter param = diaoInstance.LookupParameter("L");
                                            double length = UnitUtils.ConvertToInternalUnits(diaoList[i].length, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS);
                                            param.Set(length);

                                        }

                                       if(!diaoList[i].isDiao)
                                        {
                                            FamilyInstance diaoInstanceXL = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, diaoSymbolXL);
                                            List<ElementId> diaoElmIdXL = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(diaoInstanceXL).ToList<ElementId>();
                                            ReferencePoint diaoRefPoint1XL = doc.GetElement(diaoElmIdXL[0]) as ReferencePoint;
                                            ReferencePoint diaoRefPoint2XL = doc.GetElement(diaoElmIdXL[1]) as ReferencePoint;

                                            diaoRefPoint1XL.Position = diaoList[i].BottomXyz;
                                            diaoRefPoint2XL.Position = diaoList[i].TopXyz;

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
        /// <summary>
        /// 创建避雷线
        /// </summary>
        public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
        {
            // If no symbol has the family name, the lookup returns null and Activate throws;
            // Execute reports that in its dialog and returns Failed.
            FamilySymbol  clsSymbol = GetFamilySymbolByName(doc, familyName);
            clsSymbol.Activate();
            FamilyInstance clsInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, clsSymbol);
            // The family needs at least three adaptive placement points. They are set to A, the
            // exact midpoint, and B; unlike the curve in execDiaoPoints, the midpoint here is not
            // lowered.
            List<ElementId> clsElmId = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(clsInstance).ToList<ElementId>();
            ReferencePoint refPoint1 = doc.GetElement (clsElmId[0]) as ReferencePoint;
            ReferencePoint refPoint2 = doc.GetElement(clsElmId[1]) as ReferencePoint;
            ReferencePoint refPoint3 = doc.GetElement(clsElmId[2]) as ReferencePoint;

            refPoint1.Position = aConnectorTop.Origin;
            refPoint2.Position = new XYZ((aConnectorTop.Origin.X+bConnectorTop.Origin.X)/2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2);
            refPoint3.Position = bConnectorTop.Origin;
        }
        /// <summary>
        /// Places the family named 接触网线 as a straight two-point adaptive instance between the
        /// bottom connectors.
        /// </summary>
        public  void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
        {

            FamilySymbol Symbol = GetFamilySymbolByName(doc, "接触网线");
            Symbol.Activate();
            FamilyInstance jcxInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, Symbol);

            List<ElementId> jcxElmId = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(jcxInstance).ToList<ElementId>();
            ReferencePoint refPoint1 = doc.GetElement(jcxElmId[0]) as ReferencePoint;
            ReferencePoint refPoint2 = doc.GetElement(jcxElmId[1]) as ReferencePoint;

            refPoint1.Position = aConnectorBottom.Origin;
            refPoint2.Position = bConnectorBottom.Origin;
        }
        /// <summary>
        /// Returns the last symbol whose Name equals name exactly, or null when none does. The loop
        /// repeats the Where filter, so eleList already holds only matching symbols.
        /// </summary>
        public static FamilySymbol GetFamilySymbolByName(Document doc, string name)
        {
            FilteredElementCollector familySymbol = new FilteredElementCollector(doc);

            familySymbol.OfClass(typeof(FamilySymbol));

            List<FamilySymbol> eleList = familySymbol.Where(co => co.Name == name).Select(co => co as FamilySymbol).ToList();

            FamilySymbol eleSymbol = null;

            for (int i = 0; i < eleList.Count; i++)
            {
                if (eleList[i].Name == name)
                {
                    eleSymbol = eleList[i];

                }
            }
            return eleSymbol;
        }
        /// <summary>
        /// Returns whichever of the first two connectors is higher by Z, or cs[1] when their Z
        /// values are equal. The list needs at least two entries.
        /// </summary>
        public Connector GetMaxConnector2(List<Connector> cs)
        {
            if (cs[0].Origin.Z > cs[1].Origin.Z)
            {
                return cs[0];
            }
            else
            {
                return cs[1];
            }
        }
        /// <summary>
        /// Works like GetMaxConnector2 but picks the lower Z, and also returns cs[1] on a tie.
        /// </summary>
        public Connector GetMinConnector2(List<Connector> cs)
        {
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
        /// Returns the connectors of a family instance through its MEP model, of an MEP system, or
        /// of an MEP curve. It returns null for null input or for any other element type.
        /// </summary>
        public static ConnectorSet GetConnectorSet(Autodesk.Revit.DB.Element element)
        {
            if (element == null)
                return null;

            Autodesk.Revit.DB.FamilyInstance fitting = element as Autodesk.Revit.DB.FamilyInstance;
            if (fitting != null)
            {
                if (fitting.MEPModel.ConnectorManager != null)
                {
                    return fitting.MEPModel.ConnectorManager.Connectors;
                }
            }
            else
            {
                Autodesk.Revit.DB.MEPSystem mep = element as Autodesk.Revit.DB.MEPSystem;
                if (mep != null)
                {
                    return mep.ConnectorManager.Connectors;
                }
                else
                {
                    //管线      
                    Autodesk.Revit.DB.MEPCurve pipe = element as Autodesk.Revit.DB.MEPCurve;
                    if (pipe != null)
                    {
                        return pipe.ConnectorManager.Connectors;
                    }
                }
            }
            return null;
        }
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            // A null set gives an empty list, which callers treat as having no connectors.
            if (connectorSet == null) return new List<Connector>();
            // The iterator walks the set once and skips any entries that are not Connector
            // objects.
            ConnectorSetIterator csi = connectorSet.ForwardIterator();
            List<Connector> connectorList = new List<Connector>();
            while (csi.MoveNext())
            {
                Connector c = csi.Current as Connector;
                if (c != null)
                {
                    connectorList.Add(c);
                }
            }
            return connectorList;
        }
        /// <summary>
        /// Returns Succeeded and does nothing else.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

    }
}
