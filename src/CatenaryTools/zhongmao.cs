/*
 * Revit external command that places one adaptive cable instance between connectors on two
 * elements the user picks, plus helper routines that lay out droppers between a lower wire and a
 * sagging upper wire. Execute picks the two elements and reads their connectors through
 * GetConnectorSet and GetConnectors. It chooses one connector from each element and passes both to
 * creatCLS inside a single transaction. creatCLS finds the family type by name and moves the new
 * instance's three placement points. execDiaoPoints turns millimetre offsets into dropper
 * positions in feet, and ImportInstanceToFaceAndCreatDiaos turns that list into face-hosted and
 * slanted adaptive instances. creatCKM and creatJCX place other adaptive families in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using Action = System.Action;
using Double = System.Double;
using Math = System.Math;
using View = Autodesk.Revit.DB.View;

namespace CatenaryTools
{
    /// <summary>
    /// Manual transaction mode means the command must open its own Transaction before it changes
    /// the model, which Execute does around creatCLS.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class zhongmao : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            try
            {
                // Each PickObject call blocks until the user picks an element. Cancelling a pick
                // throws, and the catch below reports it.
                Reference pickedRefBottom = uidoc.Selection.PickObject(ObjectType.Element, "请选择具有一个节点的构件");
                Reference pickedRefTop = uidoc.Selection.PickObject(ObjectType.Element,"请选择另一个具有一个节点的构件");
                // The as-casts give null for elements that are not family instances.
                // GetConnectorSet then returns null and GetConnectors throws on it, so such picks
                // end in the catch block.
                FamilyInstance aElement = doc.GetElement(pickedRefBottom) as FamilyInstance;
                FamilyInstance aElement1 = doc.GetElement(pickedRefTop) as FamilyInstance;
                ConnectorSet aConnectorSet = GetConnectorSet(aElement);
                ConnectorSet aConnectorSet1 = GetConnectorSet(aElement1);
                List<Connector> aConnectors = GetConnectors(aConnectorSet);
                List<Connector> aConnectors1 = GetConnectors(aConnectorSet1);
                Connector aConnector = null;
                // An element with one connector uses it directly. Otherwise GetMaxConnector2 takes
                // the higher of the first two by Z, so an element with no connectors throws here,
                // and any connectors after the second are ignored.
                if (aConnectors.Count == 1)
                {
                    aConnector = aConnectors[0];
                }
                else
                {
                    aConnector = GetMaxConnector2(aConnectors);
                }
                // The second element gives its first connector in set order, whatever its
                // connector count.
                Connector bConnector = aConnectors1[0];

                // A random suffix gives each run a distinct transaction name. Disposing it rolls it
                // back when creatCLS throws.
                using (Transaction trans = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
                {
                    trans.Start();
                    creatCLS(doc, aConnector, bConnector);
               
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a cancelled pick, is shown here, and the command returns
                // Failed.
                TaskDialog.Show("发生异常",ex.Message+ex.InnerException+ex.Source);
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Builds droppers between a bottom wire and a top wire. The bottom wire is the straight
        /// line between the two bottom connectors, and the top wire is a three-point Hermite
        /// spline. Millimetre distances are divided by 304.8 to get Revit's internal feet, and the
        /// lengths stored on each Dropper are multiplied back to millimetres. The result holds
        /// eleven entries: five inner vertical droppers, then three entries for each end (one
        /// vertical, two slanted).
        /// </summary>
        public static List<Dropper> execDiaoPoints(Document doc,Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop, Connector bConnectorTop)
        {
            List<XYZ>xyzs=new List<XYZ>();
            
            Line line=Line.CreateBound(aConnectorBottom.Origin,bConnectorBottom.Origin);
            // t1 lies 4500 mm from the start of the bottom line, so tline is exactly 4500 mm long.
            // t2 is then placed at the full length minus 4500 mm, which is 4500 mm from the end.
            // Example: a 60000 mm line gives t1 at 4500 mm and t2 at 55500 mm.
            XYZ t1XYZ = execTPoint(line, 4500);
            Line tline=Line.CreateBound(aConnectorBottom.Origin,t1XYZ);
            XYZ t2XYZ = execTPoint1(line, (line.Length-tline.Length)*304.8);
            xyzs.Add(t1XYZ);
            // The span from t1 to t2 is cut into six equal steps, giving seven points at indices 0
            // to 6. In the 60000 mm example each step is 51000 / 6 = 8500 mm, so the points sit at
            // 4500, 13000, 21500, 30000, 38500, 47000 and 55500 mm. The points stay in order only
            // when the bottom line is longer than 9000 mm.
            XYZ yj = (t2XYZ - t1XYZ) / 6;
            for (int i = 1; i <=5 ; i++)
            {
                XYZ txf = t1XYZ + yj*i;
                xyzs.Add(txf);
            }
            xyzs.Add(t2XYZ);

            List<XYZ> xyzs1 =new List<XYZ>();
            xyzs1.Add(aConnectorTop.Origin);
            // The mid point sits halfway between the top connectors and is lowered by 500 mm.
            // This gives the top spline its sag.
            xyzs1.Add(new XYZ((aConnectorTop.Origin.X+bConnectorTop.Origin.X)/2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y)/2,(((aConnectorTop.Origin.Z + bConnectorTop.Origin.Z)/2 )-500 / 304.8)));
            xyzs1.Add(bConnectorTop.Origin);
           // Passing false builds an open, non-periodic spline through the first top connector,
           // the lowered midpoint and the second top connector.
           HermiteSpline spline= HermiteSpline.Create(xyzs1,false);
            List<Dropper> ddlist=new List<Dropper>();
            // Only indices 1 to 5 get plain vertical droppers here; indices 0 and 6 are handled
            // below. spline.Distance gives the shortest distance from the point to the curve, and
            // that distance is used as a vertical rise, so each top point sits straight above its
            // bottom point.
            for (int i = 1; i < xyzs.Count-1; i++)
            {
                double length = spline.Distance(xyzs[i]);
                XYZ xyz = new XYZ(xyzs[i].X,xyzs[i].Y,xyzs[i].Z+length);
                ddlist.Add(new Dropper(xyz, xyzs[i], length*304.8, true));
            }
            // The top is lowered 640 mm, matching the −640 subtracted from the mm length on
            // the next line. The end dropper therefore stops 640 mm below the spline.
            XYZ z1 = new XYZ(xyzs[0].X, xyzs[0].Y, xyzs[0].Z + spline.Distance(xyzs[0])-640 / 304.8);
            ddlist.Add(new Dropper(z1,xyzs[0],spline.Distance(xyzs[0])*304.8-640, true));
            // top_z1 lies above the bottom start connector by the same offset that lifts z1 above
            // xyzs[0]. The first slanted entry runs between these two points, and its length is
            // the 3D segment length in millimetres.
            XYZ top_z1 = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + spline.Distance(xyzs[0]) - 640 / 304.8);
            // The second slanted entry at the start runs from z1 to a point 9000 mm along the
            // bottom line, raised vertically by that point's distance to the spline.
            XYZ z1xyz = execTPoint(line, 9000);
            XYZ z1xyz1 = new XYZ(z1xyz.X, z1xyz.Y, z1xyz.Z+ spline.Distance(z1xyz));
            ddlist.Add(new Dropper(z1, top_z1, Line.CreateBound(z1, top_z1).Length*304.8, false));
            ddlist.Add(new Dropper(z1, z1xyz1, Line.CreateBound(z1, z1xyz1).Length * 304.8, false));

            // The end at index 6 mirrors the start. Its vertical dropper stops 640 mm below the
            // spline, one slanted entry reaches above the bottom end connector, and the other
            // reaches the point 9000 mm back from the line's end.
            XYZ z2 = new XYZ(xyzs[6].X, xyzs[6].Y, xyzs[6].Z + spline.Distance(xyzs[6]) - 640 / 304.8);
            ddlist.Add(new Dropper(z2, xyzs[6], spline.Distance(xyzs[6]) * 304.8 - 640, true));
            XYZ top_z2 = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + spline.Distance(xyzs[6]) - 640 / 304.8);
            XYZ z2xyz = execTPoint(line,line.Length*304.8 - 9000);
            XYZ z2xyz1 = new XYZ(z2xyz.X, z2xyz.Y, z2xyz.Z + spline.Distance(z2xyz));
            ddlist.Add(new Dropper(z2, top_z2, Line.CreateBound(z2, top_z2).Length * 304.8, false));
            ddlist.Add(new Dropper(z2, z2xyz1, Line.CreateBound(z2, z2xyz1).Length * 304.8, false));
            return ddlist;
        }
        /// <summary>
        /// Turns juli, a distance in millimetres from the line's start, into a normalized parameter
        /// and evaluates it there. For example, juli 4500 on a 60000 mm line gives t = 0.075.
        /// execTPoint1 computes the same result.
        /// </summary>
        public static XYZ execTPoint(Line tempLine,double juli)
        {
            var t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);
        }
        public static XYZ execTPoint1(Line tempLine, double juli)
        {
            var t = juli / (tempLine.Length * 304.8);
            return tempLine.Evaluate(t, true);
        }
        /// <summary>
        /// Places the adaptive type named "参考面" and moves its three placement points, in order, to
        /// the first top connector, the first bottom connector and the second top connector. The
        /// point order defined in the family decides which geometry each point drives.
        /// </summary>
        public FamilyInstance creatCKM(Document doc,Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol fs = GetFamilySymbolByName(doc, "参考面");
            fs.Activate();
            FamilyInstance instance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs);
            List<ElementId> elementIds =AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(instance).ToList();
            ReferencePoint yd5 = doc.GetElement(elementIds[0]) as ReferencePoint;
            ReferencePoint yd6 = doc.GetElement(elementIds[1]) as ReferencePoint;
            ReferencePoint yd7 = doc.GetElement(elementIds[2]) as ReferencePoint;
            yd5.Position = aConnectorTop.Origin;
            yd6.Position = aConnectorBottom.Origin;
            yd7.Position = bConnectorTop.Origin;
            return instance;
        }
        /// <summary>
        /// Reads the element's geometry with references computed, which NewFamilyInstance needs in
        /// order to host on a face. Inside each GeometryInstance, only solids with exactly five
        /// faces are used, and their face at index 3 hosts the vertical droppers, so this depends
        /// on the host family's face order. Each qualifying solid gets the full dropper list, and
        /// the method returns null in every case.
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc,Element elm, Connector aConnectorTop, Connector aConnectorBottom,List<Dropper> diaoList)
        {
            Options op = new Options();
            op.ComputeReferences = true;
            GeometryElement ge = elm.get_Geometry(op);
            foreach (GeometryObject go in ge)
            {
                GeometryInstance gi = go as GeometryInstance;
                if (gi != null)
                {
                    foreach (GeometryObject go1 in gi.SymbolGeometry )
                    {
                        // Comparing the runtime type name matches only objects whose exact type is
                        // Solid.
                        if (go1.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                        {                      
                            FaceArray fa = (go1 as Solid).Faces;
                            if (fa.Size == 5)
                            {
                                Face face = fa[3];                          
                           
                                if (face != null)
                                {
                                
                                       FamilySymbol diaoFS = GetFamilySymbolByName(doc, "整体吊弦");

                                       FamilySymbol xlFS = GetFamilySymbolByName(doc, "斜拉吊弦");
                                       
                                    diaoFS.Activate();
                                    xlFS.Activate();
                                    // Entries with isDiao set become face-hosted instances at
                                    // BottomXyz, with BasisZ as the reference direction and the L
                                    // parameter set from the length. All other entries become
                                    // two-point adaptive instances running from BottomXyz to
                                    // TopXyz.
                                    for (int i = 0; i < diaoList.Count; i++)
                                    {
                                        if (diaoList[i].isDiao)
                                        {
                                           var result = doc.Create.NewFamilyInstance(face, diaoList[i].BottomXyz, XYZ.BasisZ, diaoFS);
                                            Parameter pa = result.LookupParameter("L");
                                            // Dropper lengths are held in millimetres, so they are
                                            // converted to internal feet before being written to
                                            // L.
                                            var len = UnitUtils.ConvertToInternalUnits(diaoList[i].length,DisplayUnitType.DUT_MILLIMETERS);
                                            pa.Set(len);
                                        }
                                        if (!diaoList[i].isDiao)
                                        {                      
                                            FamilyInstance instance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, xlFS);
                                            List<ElementId> elementIds = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(instance).ToList();
                                            ReferencePoint yd5 = doc.GetElement(elementIds[0]) as ReferencePoint;
                                            ReferencePoint yd6 = doc.GetElement(elementIds[1]) as ReferencePoint;
                                            yd5.Position = diaoList[i].BottomXyz;
                                            yd6.Position = diaoList[i].TopXyz;
                                            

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
        /// Moves the three placement points of a new "中锚拉线" instance to the first connector, the
        /// exact 3D midpoint of both connectors, and the second connector. Unlike the top spline in
        /// execDiaoPoints, this midpoint is not lowered. It must run inside an open transaction, as
        /// Execute provides.
        /// </summary>
        public void creatCLS(Document doc,Connector aConnectorTop, Connector bConnectorTop)
        {
            FamilySymbol fs = GetFamilySymbolByName(doc, "中锚拉线");
            fs.Activate();
            FamilyInstance clinstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs);
            List<ElementId> elementIds=AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(clinstance).ToList();
            ReferencePoint detailPoint1 = doc.GetElement(elementIds[0]) as ReferencePoint;
            ReferencePoint detailPoint2 =  doc.GetElement(elementIds[1]) as ReferencePoint;
            ReferencePoint detailPoint3 =  doc.GetElement(elementIds[2]) as ReferencePoint;
            detailPoint1.Position = aConnectorTop.Origin;
            detailPoint2.Position = new XYZ((aConnectorTop.Origin.X +bConnectorTop.Origin.X)/2, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y)/2, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z)/2);
            detailPoint3.Position = bConnectorTop.Origin;
        }

        /// <summary>
        /// Places a two-point "接触网线" adaptive instance directly between the two bottom connectors,
        /// the same segment that execDiaoPoints treats as the bottom wire.
        /// </summary>
        public void creatJCX(Document doc,Connector aConnectorBottom, Connector bConnectorBottom)
        {
          
            FamilySymbol fs2 = GetFamilySymbolByName(doc, "接触网线");
            fs2.Activate();

           var instance2= AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, fs2);
            List<ElementId> elementIds2 = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(instance2).ToList();
            ReferencePoint yd3 = doc.GetElement(elementIds2[0]) as ReferencePoint;
            ReferencePoint yd4 = doc.GetElement(elementIds2[1]) as ReferencePoint;
            yd3.Position = aConnectorBottom.Origin;
            yd4.Position = bConnectorBottom.Origin;
        }
        /// <summary>
        /// Collects all family types whose name matches exactly. When several match, the loop keeps
        /// the last one in collector order. When none match it returns null, so the callers'
        /// Activate calls throw and Execute reports the failure.
        /// </summary>
        public static FamilySymbol GetFamilySymbolByName(Document doc, String name)
        {
            FilteredElementCollector collector2 = new FilteredElementCollector(doc);
            collector2.OfClass(typeof(FamilySymbol));
            List<FamilySymbol> fs = collector2.Where(co => co.Name == name).Select(co => co as FamilySymbol).ToList();
            FamilySymbol realFs = null;
            for (int i = 0; i < fs.Count; i++)
            {
                if (fs[i].Name == name)
                {
                 
                    realFs = fs[i];
                }
            }
            return realFs;

        }
        /// <summary>
        /// Compares only the first two connectors by Z and returns the second when the heights are
        /// equal. The list needs at least two entries.
        /// </summary>
        public Connector GetMaxConnector2(List<Connector> cs)
        {
            if (cs[0].Origin.Z > cs[1].Origin.Z)
            {
                return cs[0];
            }
            return cs[1];
        }
        /// <summary>
        /// Mirror of GetMaxConnector2 that picks the lower of the first two connectors; ties also
        /// return the second.
        /// </summary>
        public Connector GetMinConnector2(List<Connector> cs)
        {
            if (cs[0].Origin.Z < cs[1].Origin.Z)
            {
                return cs[0];
            }
            return cs[1];
        }
        /// <summary>
        /// Tries the element as a family instance first, then as an MEP system, then as an MEP
        /// curve, and returns the connector set of the first match. A null result means none of
        /// these applied.
        /// </summary>
        public static ConnectorSet GetConnectorSet(Element element)
        {
            if (element == null)
            {
                return null;
            }
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance != null && familyInstance.MEPModel.ConnectorManager != null)
            {
                return familyInstance.MEPModel.ConnectorManager.Connectors;
            }

            MEPSystem system = element as MEPSystem;
            if (system != null)
            {
                return system.ConnectorManager.Connectors;
            }

            MEPCurve curve = element as MEPCurve;
            if (curve != null)
            {
                return curve.ConnectorManager.Connectors;
            }

            return null; //ok if we got here it is not an MEP element.
        }
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            // Items that are not Connector objects are skipped, so the list can be shorter than
            // the set. A null connectorSet throws here.
            ConnectorSetIterator csi = connectorSet.ForwardIterator();

            var connectors = new List<Connector>();
            while (csi.MoveNext())
            {
                Connector conn = csi.Current as Connector;
                if (conn != null)
                {
                    connectors.Add(conn);
                }
            }

            return connectors;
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
