/*
 * Builds overhead line elements between two picked family instances. Execute reads each instance's
 * connectors and splits them into two groups by which side of the instance's location point they
 * lie on in plan. It then orders the groups by height, and each group supplies a top and a bottom
 * connector. execOK runs once per matched pair of groups. Each run places a three-point cable
 * family between the tops with a 500 mm sag, a two-point wire between the bottoms, and a hidden
 * reference-face instance. execDiaoPoints computes dropper points and lengths from the bottom line
 * and a spline through the cable points, and ImportInstanceToFaceAndCreatDiaos places the droppers
 * on that face.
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
	/// change goes through the transactions started in execOK.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	class shuanggg : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			UIDocument uiDocument = commandData.Application.ActiveUIDocument;
			Document doc = uiDocument.Document;
			try
			{
				
				
				// Both picks accept any element; if the user cancels, PickObject throws and the
				// catch below turns that into a Failed result.
				Reference instance1= uiDocument.Selection.PickObject(ObjectType.Element, "请选择双腕臂1");
				Reference instance2=uiDocument.Selection.PickObject(ObjectType.Element, "请选择双腕臂2");
				// The as-cast yields null for an element that is not a family instance.
				// GetConnectorSet then returns null, GetConnectors throws on it, and the command
				// ends in the catch.
				FamilyInstance InstanceELe1 = doc.GetElement(instance1) as FamilyInstance;
				FamilyInstance InstanceELe2 = doc.GetElement(instance2) as FamilyInstance;
				ConnectorSet aConnectorSet1 = GetConnectorSet(InstanceELe1);
				ConnectorSet bConnectorSet2 = GetConnectorSet(InstanceELe2);
				List<Connector> aConList = GetConnectors(aConnectorSet1);
				List<Connector> bConList = GetConnectors(bConnectorSet2);
				LocationPoint LP1 = InstanceELe1.Location as LocationPoint;
				LocationPoint LP2 = InstanceELe2.Location as LocationPoint;
				List<Connector> aConnectorlist = new List<Connector>();
				List<Connector> aConnectorlist2 = new List<Connector>();
				List<Connector> bConnectorlist = new List<Connector>();
				List<Connector> bConnectorlist2 = new List<Connector>();
				List<Connector> AL1 = new List<Connector>();
				List<Connector> AL2 = new List<Connector>();
				List<Connector> BL1 = new List<Connector>();
				List<Connector> BL2 = new List<Connector>();
				List<XYZ> aL = new List<XYZ>();
				// Each connector's direction is taken in plan only: Z is zeroed before
				// normalizing, so connectors stacked at different heights on the same side give
				// the same unit vector.
				for (int i = 0; i < aConList.Count; i++)
				{
					XYZ xyz = new XYZ(aConList[i].Origin.X - LP1.Point.X, aConList[i].Origin.Y - LP1.Point.Y, 0.0);
					aL.Add(xyz.Normalize());
				}
				AL1.Add(aConList[0]);
				// Connector 0 seeds group 1, and every other connector joins it when its plan
				// direction matches within 0.05, else group 2. With the location at the origin,
				// connectors at (2,0,5) and (3,0,7) both give (1,0,0) and share a group, while
				// (-2,0,6) gives (-1,0,0) and goes to group 2.
				for (int j = 1; j < aL.Count; j++)
				{
					if (aL[0].IsAlmostEqualTo(aL[j], 0.05))
					{
						AL1.Add(aConList[j]);
					}
					else
					{
						AL2.Add(aConList[j]);
					}
				}
				List<XYZ> bL = new List<XYZ>();
				for (int k = 0; k < bConList.Count; k++)
				{
					XYZ xyz = new XYZ(bConList[k].Origin.X - LP2.Point.X, bConList[k].Origin.Y - LP2.Point.Y, 0.0);
					bL.Add(xyz.Normalize());
				}
				BL1.Add(bConList[0]);
				for (int l = 1; l < bL.Count; l++)
				{
					if (bL[0].IsAlmostEqualTo(bL[l], 0.05))
					{
						BL1.Add(bConList[l]);
					}
					else
					{
						BL2.Add(bConList[l]);
					}
				}
				// The group whose higher connector (of its first two) is higher becomes the
				// primary list, and a tie puts group 2 in the primary slot. GetMaxConnector2 reads
				// indices 0 and 1, so each group needs at least two connectors or an exception
				// ends the command.
				if (GetMaxConnector2(AL1).Origin.Z > GetMaxConnector2(AL2).Origin.Z)
				{
					aConnectorlist = AL1;
					aConnectorlist2 = AL2;
				}
				else
				{
					aConnectorlist = AL2;
					aConnectorlist2 = AL1;
				}
				if (GetMaxConnector2(BL1).Origin.Z > GetMaxConnector2(BL2).Origin.Z)
				{
					bConnectorlist = BL1;
					bConnectorlist2 = BL2;
				}
				else
				{
					bConnectorlist = BL2;
					bConnectorlist2 = BL1;
				}
                // Primary lists of the two instances are paired with each other and secondary with
                // secondary, so the higher groups are always joined together.
                Connector maxConnector = GetMaxConnector2(aConnectorlist);
                Connector minConnector = GetMinConnector2(aConnectorlist);
                Connector maxConnector2 = GetMaxConnector2(bConnectorlist);
                Connector minConnector2 = GetMinConnector2(bConnectorlist);

                // Each call assimilates its own transaction group, so the undo history gets one
                // entry per span.
                execOK(doc, maxConnector, maxConnector2, minConnector, minConnector2);
                Connector maxConnector3 = GetMaxConnector2(aConnectorlist2);
                Connector minConnector3 = GetMinConnector2(aConnectorlist2);
                Connector maxConnector4 = GetMaxConnector2(bConnectorlist2);
                Connector minConnector4 = GetMinConnector2(bConnectorlist2);
                execOK(doc, maxConnector3, maxConnector4, minConnector3, minConnector4);
            

            }
			catch (Exception ex)
			{
				// Any exception ends the command with this dialog, and the command returns Failed.
				TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
				return Result.Failed;
			}
			return Result.Succeeded;
		}


		public void execOK(Document doc, Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
		{
			// Transaction names are "1" plus the first ten characters of a new GUID, so each name
			// differs. Assimilate at the end merges the inner transactions into one undo entry.
			using (TransactionGroup transGroup11 = new TransactionGroup(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
			{
				transGroup11.Start();
				using (Transaction diao0 = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
				{
					diao0.Start();
					creatCLS(doc, aConnectorTop, bConnectorTop);
					creatJCX(doc, aConnectorBottom, bConnectorBottom);
					// The dropper data uses only connector positions, so it does not depend on the
					// cable and wire created just before it.
					List<Dropper> dlist1= execDiaoPoints(doc, aConnectorBottom, bConnectorBottom, aConnectorTop, bConnectorTop);
					FamilyInstance elm = creatCKM(doc, aConnectorTop, bConnectorTop, aConnectorBottom, bConnectorBottom);
					// Committing regenerates the document, so the geometry read from elm in the
					// next transaction reflects the moved placement points.
					diao0.Commit();
					using (Transaction diao = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10)))
					{
						diao.Start();
						ImportInstanceToFaceAndCreatDiaos(doc, elm, aConnectorTop, aConnectorBottom,dlist1);
						// The reference plane instance exists only to host droppers. It is hidden once they are
						// placed, not deleted: deleting a host deletes the droppers on its face.
						doc.ActiveView.HideElements(new List<ElementId> { elm.Id });
						diao.Commit();
					}
				}
				transGroup11.Assimilate();
			}

		}


        /// <summary>
        /// Returns 11 entries per span: five flagged vertical droppers between the inner points,
        /// then at each end one shortened flagged vertical dropper and two unflagged slanted ones.
        /// Positions come from the bottom connectors and heights from the spline through the top
        /// connectors. Lengths are in millimetres.
        /// </summary>
        public static List<Dropper> execDiaoPoints(Document doc,Connector aConnectorBottom, Connector bConnectorBottom, Connector aConnectorTop,Connector bConnectorTop)
        {
			List<Dropper> diaoUList= new List<Dropper>();
            List<XYZ> aaList1 = new List<XYZ>();
			Line tempLine3 = Line.CreateBound(aConnectorBottom.Origin, bConnectorBottom.Origin);//则是对应的连线
			// vTD1 lies 4500 mm from the a-end along the bottom line. tempL11 is exactly 4500 mm
			// long, so vTD2 lands 4500 mm from the b-end. For a 50,000 mm span, vTD1 is at t =
			// 0.09 and vTD2 at t = 0.91, leaving 41,000 mm between them.
			XYZ vTD1 = execTPoint(tempLine3, 4500.0);//1 取垂直线点0
			Line tempL11 = Line.CreateBound(aConnectorBottom.Origin, vTD1);
			XYZ vTD2 = execTPoint1(tempLine3, (tempLine3.Length - tempL11.Length) * 304.8);
			aaList1.Add(vTD1);
			// The stretch between vTD1 and vTD2 is split into 6 equal intervals, giving 7 points
			// at indices 0 to 6. Index 0 is vTD1 and index 6 is vTD2, which the end droppers below
			// rely on.
			XYZ xyz1 = (vTD2 - vTD1) / 6.0;
			// Adds the five inner points; in the 50,000 mm example they fall about 6,833 mm apart.
			for (int g = 1; g <= 5; g++)
			{
				XYZ xyz2 = vTD1 + xyz1.Multiply(g);
				aaList1.Add(xyz2);
			}
			aaList1.Add(vTD2);
            List<XYZ> conlsi = new List<XYZ>();
            conlsi.Add(aConnectorTop.Origin);
            // The catenary's mid control point sits 500 mm below the midpoint of the
            // two top connectors. This must stay equal to the sag used in creatCLS, or dropper
            // lengths will not reach the drawn support cable.
            XYZ xyz6 = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2.0, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2.0, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2.0 - 500 / 304.8);
            conlsi.Add(xyz6);
            conlsi.Add(bConnectorTop.Origin);
            HermiteSpline hermiteSpline = HermiteSpline.Create(conlsi, false);
            // Only indices 1 to 5 are handled here, and indices 0 and 6 get the end treatment
            // below. The shortest distance from a bottom point to the spline is used as a vertical
            // rise: the top sits straight above the bottom, and the length is that rise in mm.
            for (int h = 1; h < aaList1.Count - 1; h++)
            {
                double distance = hermiteSpline.Distance(aaList1[h]);//到样条 曲线的距离
                XYZ xyz7 = new XYZ(aaList1[h].X, aaList1[h].Y, aaList1[h].Z + distance);
                diaoUList.Add(new Dropper(xyz7, aaList1[h], distance * 304.8,true));
				
            }
            // The top is lowered by the same 640 mm that is subtracted from the length on the next
            // line, so the top point and the L parameter stay consistent.
            XYZ xyz3 = new XYZ(aaList1[0].X, aaList1[0].Y, aaList1[0].Z + hermiteSpline.Distance(aaList1[0]) - 640 / 304.8);
            diaoUList.Add(new Dropper(xyz3, aaList1[0], hermiteSpline.Distance(aaList1[0]) * 304.8 - 640.0, true));
            XYZ xyz4 = new XYZ(aConnectorBottom.Origin.X, aConnectorBottom.Origin.Y, aConnectorBottom.Origin.Z + hermiteSpline.Distance(aaList1[0]) - 640 / 304.8);
            // xyz4 sits above the a-end bottom connector at the same offset that xyz3 has above
            // vTD1. aTopPoint is the point 9000 mm along the bottom line, raised by its distance
            // to the spline. The two slanted droppers from xyz3 take their straight-line lengths
            // in mm.
            XYZ xyz5 = execTPoint(tempLine3, 9000.0);
            XYZ aTopPoint = new XYZ(xyz5.X, xyz5.Y, xyz5.Z + hermiteSpline.Distance(xyz5));
            diaoUList.Add(new Dropper(xyz3, xyz4, Line.CreateBound(xyz3, xyz4).Length * 304.8,false));
            diaoUList.Add(new Dropper(xyz3, aTopPoint, Line.CreateBound(xyz3, aTopPoint).Length * 304.8, false));
            XYZ xyz9 = new XYZ(aaList1[6].X, aaList1[6].Y, aaList1[6].Z + hermiteSpline.Distance(aaList1[6]) - 640 / 304.8);
            diaoUList.Add(new Dropper(xyz9, aaList1[6], hermiteSpline.Distance(aaList1[6]) * 304.8 - 640.0, true));
            XYZ xyz10 = new XYZ(bConnectorBottom.Origin.X, bConnectorBottom.Origin.Y, bConnectorBottom.Origin.Z + hermiteSpline.Distance(aaList1[6]) - 640 / 304.8);
			// Mirrors the a-end by measuring 9000 mm back from the b-end; for a 50,000 mm span
			// this point is at 41,000 mm from the a-end.
			XYZ vTD11 = execTPoint(tempLine3, tempLine3.Length * 304.8 - 9000.0);
			XYZ bTopPoint = new XYZ(vTD11.X, vTD11.Y, vTD11.Z + hermiteSpline.Distance(vTD11));
            diaoUList.Add(new Dropper(xyz9, xyz10, Line.CreateBound(xyz9, xyz10).Length * 304.8, false));
            diaoUList.Add(new Dropper(xyz9, bTopPoint, Line.CreateBound(xyz9, bTopPoint).Length * 304.8, false));
            return diaoUList;
        }


		/// <summary>
		/// Turns a distance in mm from the line's start into a point: dividing by the line length
		/// in mm gives the normalized parameter. For a 20,000 mm line, 4500 gives t = 0.225.
		/// </summary>
		public static XYZ execTPoint(Line tempLine, double juli)
		{
			double t = juli / (tempLine.Length * 304.8);
			return tempLine.Evaluate(t, normalized: true);
		}

		/// <summary>
		/// Same computation as execTPoint; the caller passes the span minus 4500 mm, so the point
		/// falls 4500 mm short of the b-end.
		/// </summary>
		public static XYZ execTPoint1(Line tempLine, double juli)
		{
			double t = juli / (tempLine.Length * 304.8);
			return tempLine.Evaluate(t, normalized: true);//该函数在0到1的范围内
		}


        /// <summary>
        /// Places the "参考面" adaptive family with its three placement points at a-top, a-bottom and
        /// b-top, so the instance follows those three points. The family must have at least three
        /// placement points.
        /// </summary>
        public FamilyInstance creatCKM(Document doc , Connector aConnectorTop, Connector bConnectorTop, Connector aConnectorBottom, Connector bConnectorBottom)
        {
            FamilySymbol familySy = GetFamilySymbolByName(doc, "参考面");
            familySy.Activate();
            FamilyInstance elm = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySy);
            List<ElementId> pointIdList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(elm).ToList();
            ReferencePoint point1 = doc.GetElement(pointIdList[0]) as ReferencePoint;
            ReferencePoint point2 = doc.GetElement(pointIdList[1]) as ReferencePoint;
            ReferencePoint point3 = doc.GetElement(pointIdList[2]) as ReferencePoint;
            point1.Position = aConnectorTop.Origin;
            point2.Position = aConnectorBottom.Origin;
            point3.Position = bConnectorTop.Origin;
            return elm;
        }

        /// <summary>
        /// Looks in elm's geometry instances for solids with exactly five faces and hosts droppers
        /// on face index 3 of each. Flagged entries become face-hosted "整体吊弦" instances at
        /// BottomXyz, with L set from the mm length. The other entries become two-point "斜拉吊弦"
        /// adaptive instances between BottomXyz and TopXyz.
        /// </summary>
        public static PolyLine ImportInstanceToFaceAndCreatDiaos(Document doc, Element elm, Connector aConnectorTop, Connector aConnectorBottom, List<Dropper> diaoList)
        {
            //需要的先进行激活族类型

            PolyLine polyline = null;
            Options options = new Options();
            // Face references are computed because placing a family instance on a face needs the
            // face's reference.
            options.ComputeReferences = true;
            IEnumerator<GeometryObject> enumerator = elm.get_Geometry(options).GetEnumerator();
           
            try
            {
               
                while (enumerator.MoveNext())
                {
                   
                    GeometryInstance geometryInstance = enumerator.Current as GeometryInstance;

                    if (geometryInstance != null)
                    {
                        GeometryElement symbolGeometry = geometryInstance.SymbolGeometry;
                        foreach (GeometryObject geometryObject in symbolGeometry)
                        {
                            // The full type-name comparison matches only objects whose runtime
                            // type is exactly Solid.
                            if (geometryObject.GetType().ToString() == "Autodesk.Revit.DB.Solid")
                            {
                                FaceArray faces = (geometryObject as Solid).Faces;
                                if (faces.Size == 5)
                                {
                                    Face face = faces[3];
                                    if (face != null)
                                    {
                                        FamilySymbol familySy1 = GetFamilySymbolByName(doc, "整体吊弦");
                                        FamilySymbol familySy = GetFamilySymbolByName(doc, "斜拉吊弦");
                                        // Both symbols are activated before the loop because an
                                        // instance of an inactive symbol cannot be placed.
                                        familySy1.Activate();
                                        familySy.Activate();
                                        for (int m = 0; m < diaoList.Count; m++)
                                        {
                                            if (diaoList[m].isDiao)
                                            {
                                                Parameter parameter = doc.Create.NewFamilyInstance(face, diaoList[m].BottomXyz, XYZ.BasisZ,familySy1).LookupParameter("L");
                                                // The millimetre length is converted to Revit's
                                                // internal feet; for example, 1,200 mm becomes about
                                                // 3.94 ft.
                                                double valueInternalLength = UnitUtils.ConvertToInternalUnits(diaoList[m].length, DisplayUnitType.DUT_MILLIMETERS);
                                                parameter.Set(valueInternalLength);//设置长度
                                            }
                                            else
                                            {
                                                List<ElementId> pointIdList = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySy)).ToList();
                                                ReferencePoint point1 = doc.GetElement(pointIdList[0]) as ReferencePoint;
                                                ReferencePoint point2 = doc.GetElement(pointIdList[1]) as ReferencePoint;
                                                point1.Position = diaoList[m].BottomXyz;
                                                point2.Position = diaoList[m].TopXyz;
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                
                }
            }
            catch(Exception)
            {
                throw;
            }
            
            return polyline;
        }
		/// <summary>
		/// 创建承力索
		/// </summary>
		public void creatCLS(Document doc, Connector aConnectorTop, Connector bConnectorTop)
		{
			// Needs a "承力索" family type with at least three placement points. If no type has that
			// name, the null symbol makes Activate throw, and the command ends in Execute's catch.
			FamilySymbol familySymbol = GetFamilySymbolByName(doc, "承力索");
			familySymbol.Activate();
			FamilyInstance instance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySymbol);
			List<ElementId> list = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(instance).ToList();
			ReferencePoint referencePoint = doc.GetElement(list[0]) as ReferencePoint;
			ReferencePoint referencePoint2 = doc.GetElement(list[1]) as ReferencePoint;
			ReferencePoint referencePoint3 = doc.GetElement(list[2]) as ReferencePoint;
			referencePoint.Position = aConnectorTop.Origin;
			referencePoint2.Position = new XYZ((aConnectorTop.Origin.X + bConnectorTop.Origin.X) / 2.0, (aConnectorTop.Origin.Y + bConnectorTop.Origin.Y) / 2.0, (aConnectorTop.Origin.Z + bConnectorTop.Origin.Z) / 2.0 - 500 / 304.8);
			referencePoint3.Position = bConnectorTop.Origin;
		}


		public void creatJCX(Document doc, Connector aConnectorBottom, Connector bConnectorBottom)
		{
			// The two points run from the a-bottom to the b-bottom connector, the same straight
			// line execDiaoPoints uses for dropper positions.
			FamilySymbol familySymbol = GetFamilySymbolByName(doc, "接触网线");
			familySymbol.Activate();
			FamilyInstance instance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, familySymbol);
			List<ElementId>  list = AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(instance).ToList();
			ReferencePoint referencePoint = doc.GetElement(list[0]) as ReferencePoint;
			ReferencePoint referencePoint2 = doc.GetElement(list[1]) as ReferencePoint;
			referencePoint.Position = aConnectorBottom.Origin;
			referencePoint2.Position = bConnectorBottom.Origin;
		}

		/// <summary>
		/// Returns the last FamilySymbol whose Name equals name, or null when there is none. When
		/// several families share a type name, whichever the collector lists last wins.
		/// </summary>
		public static FamilySymbol GetFamilySymbolByName(Document doc, string name)
		{
			FamilySymbol result = null;
			FilteredElementCollector collector = new FilteredElementCollector(doc);
			collector.OfClass(typeof(FamilySymbol));
			List<FamilySymbol> list = collector.Where(co => co.Name == name).Select(co => co as FamilySymbol).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Name == name)
				{
					result = list[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Compares only cs[0] and cs[1]; any further connectors are ignored, and equal Z returns
		/// cs[1].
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
		/// Also returns cs[1] on equal Z, so a pair of equal-height connectors yields the same
		/// connector as both top and bottom.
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
		/// Tries the element as a FamilyInstance, then an MEPSystem, then an MEPCurve. Returns null
		/// for null input or any other kind of element.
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
			MEPSystem mEPSystem = element as MEPSystem;
			if (mEPSystem != null)
			{
				return mEPSystem.ConnectorManager.Connectors;
			}
			MEPCurve mEPCurve = element as MEPCurve;
			if (mEPCurve != null)
			{
				return mEPCurve.ConnectorManager.Connectors;
			}
			return null;
		}

		/// <summary>
		/// Walks the set with its forward iterator and keeps only items that cast to Connector, in
		/// the set's order. That order decides which connector seeds group 1 in Execute.
		/// </summary>
		public static List<Connector> GetConnectors(ConnectorSet connectorSet)
		{
			ConnectorSetIterator connectorSetIterator = connectorSet.ForwardIterator();
			List<Connector> connectors = new List<Connector>();
			while (connectorSetIterator.MoveNext())
			{
				Connector connector = connectorSetIterator.Current as Connector;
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
