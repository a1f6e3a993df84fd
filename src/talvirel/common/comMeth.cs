/*
 * Turns a list of 3D points into a solid of circular section inside a family document and saves
 * that family as an .rfa file in a fixed folder on drive D. The four Create3DFormModel methods
 * share one pipeline: open a transaction, build hidden reference-point curves, derive a sweep
 * path, place a circle of radius r at each path end, call NewSweptBlendForm, bind a material
 * parameter through BindParam, commit, then SaveAs and Close the family document. Three of them
 * lay a sine wave sideways along the route's plan projection and differ only in how r shifts that
 * wave and in the file suffix; Create3DFormModel00 sweeps straight through the given points.
 * CreatModelNurbSpline draws a spline model curve in a document, and the write/read pairs keep a
 * peizhi object and a list of strings as UTF-8 JSON files in the same folder.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Form = Autodesk.Revit.DB.Form;

namespace talvirel.common
{
    /// <summary>
    /// Static helpers only; every method works from its arguments and fixed file paths, with no
    /// shared fields between calls.
    /// </summary>
    public class comMeth
    {
        /// <summary>
        /// Sine-wave variant whose path sits 2.866 * r above the route, saved with suffix "3".
        /// familyDoc must be a family document with no transaction running, since FamilyCreate is
        /// used throughout and this method starts its own transaction; after a successful save it
        /// is closed, so the caller must not use it again. The returned object keeps its defaults
        /// unless the saved file is found on disk.
        /// </summary>
        public static boolRfaPath Create3DFormModel(Document doc, Document familyDoc, List<XYZ> xyzList, string name, double r, XYZ offsetXyz, double bo, double kuandu)
        {
            // bo and kuandu arrive in millimetres and are divided by 304.8 into feet, Revit's
            // internal length unit; r and offsetXyz are used as given, so they must already be in
            // feet.
            bo = bo / 304.8;
            kuandu = kuandu / 304.8;

            boolRfaPath zlsm = new boolRfaPath();

            // The random ten-character suffix gives each transaction a distinct name; all element
            // creation below, including the work in BindParam, happens inside this one
            // transaction.
            Transaction transaction = new Transaction(familyDoc, "Model"+Guid.NewGuid().ToString().Substring(0,10));
            transaction.Start();
            ReferencePointArray referencePointArray = new ReferencePointArray();
            // One weight of 1 per input point makes every control point pull equally, so the
            // spline's shape comes only from the point positions.
            List<double> weightList = new List<double>();
            for (int i = 0; i < xyzList.Count; i++)
            {
                weightList.Add(1);
            }
            NurbSpline nurbSpline = NurbSpline.Create(xyzList, weightList);
            List<XYZ> nurbsXyzList = new List<XYZ>();
            // Samples the spline at 101 evenly spaced normalized parameters, 0.00 to 1.00 in steps
            // of 0.01, pinning a reference point at each; nurbsXyzList keeps the same coordinates
            // for the plan copy below.
            for (int i = 0; i < 101; i++)
            {
                XYZ point = nurbSpline.Evaluate(0.01 * i, true);
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(point);

                nurbsXyzList.Add(nurbSpline.Evaluate(0.01 * i, true));
                referencePointArray.Append(referencePoint);
            }
            // The hidden curve through those samples becomes nurbsCurveCurve, whose height at a
            // normalized parameter later supplies the Z of the sweep path.
            CurveByPoints nurbsCurve = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArray);
            nurbsCurve.Visible = false;
            Curve nurbsCurveCurve = nurbsCurve.GeometryCurve;




            // The same 101 samples dropped to Z = 0 form a plan-view curve; its length sets the
            // step count and its tangents give the sideways direction of the wave.
            ReferencePointArray referencePointArrayXy = new ReferencePointArray();
            for (int i = 0; i < nurbsXyzList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(new XYZ(nurbsXyzList[i].X, nurbsXyzList[i].Y, 0));
                referencePointArrayXy.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy);
            nurbsCurveXy.Visible = false;
            Curve nurbsCurveCurveXy = nurbsCurveXy.GeometryCurve;


            List<XYZ> xyzList2 = new List<XYZ>();
            XYZ startOffset = null;
            // Tangent × BasisZ is a horizontal vector perpendicular to the plan curve, scaled by
            // offsetXyz.X, plus a vertical lift of offsetXyz.Y. Only the vector at parameter 0 is
            // kept as startOffset, which later shifts the whole sweep path by one fixed amount;
            // the per-sample points only feed the hidden curve built just after.
            for (int i = 0; i < 101; i++)
            {
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(0.01 * i, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize().Multiply(offsetXyz.X).Add(XYZ.BasisZ.Multiply(offsetXyz.Y));
                if (i == 0)
                {
                    startOffset = point;
                }
                XYZ pointx = curveDeri.Origin.Add(point);
                xyzList2.Add(pointx);
            }
            ReferencePointArray referencePointArrayXy2 = new ReferencePointArray();
            for (int i = 0; i < xyzList2.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzList2[i]);
                referencePointArrayXy2.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy2 = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy2);
            nurbsCurveXy2.Visible = false;

            // One step along the plan curve is bo / 40, and sin(π·i/20) repeats every 40 steps, so
            // bo is the length of one full wave and kuandu/2 its sideways amplitude.
            double curvelength1 = bo / 40;
            // Worked: bo = 400 mm is 1.3123 ft, a step of 0.032808 ft; a plan length of 10 ft
            // gives 304.8 steps, which Convert.ToInt32 rounds to 305, and curvep = 0.0032808.
            // Because the count is rounded rather than truncated, n can reach one step past the
            // curve end.
            int n = Convert.ToInt32(nurbsCurveCurveXy.Length / curvelength1);
            double curvep = curvelength1 / nurbsCurveCurveXy.Length;
            List<XYZ> xyzYxisList = new List<XYZ>();
            for (int i = 0; i <= n; i++)
            {
                double d = curvep * i;
                // In the example above, i = 305 gives d ≈ 1.0006, so the loop ends after i = 304
                // instead of asking for a parameter beyond the curve.
                if (d > 1)
                {
                    break;
                }
                // Position and sideways direction come from the plan curve at d, while the 3D
                // curve at the same normalized parameter contributes only the height.
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(d, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize();
                // The sine is 0 at i = 0 and every 20 steps, so the path crosses the plan curve
                // there and peaks kuandu/2 to either side in between.
                double curveHH = Math.Sin(Math.PI * i / 20) * kuandu / 2;
                XYZ pointZ = curveDeri.Origin.Add(point.Multiply(curveHH));
                Transform curveDerix3 = nurbsCurveCurve.ComputeDerivatives(curvep * i, true);
                // Z is the route height plus 2.866 * r, and startOffset then adds the same fixed
                // shift to every point.
                XYZ point2 = new XYZ(pointZ.X, pointZ.Y, curveDerix3.Origin.Z + 2.866 * r).Add(startOffset);
                xyzYxisList.Add(point2);
            }

            ReferencePointArray referencePointArrayZ = new ReferencePointArray();
            for (int i = 0; i < xyzYxisList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzYxisList[i]);
                referencePointArrayZ.Append(referencePoint);
            }
            // This hidden curve through the wave points is the sweep path; only its Reference is
            // handed to NewSweptBlendForm.
            CurveByPoints nurbsCurveZ = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayZ);
            nurbsCurveZ.Visible = false;
            Curve nurbsCurveCurveZ = nurbsCurveZ.GeometryCurve;
            Reference nurbsCurveRefZ = nurbsCurveZ.GeometryCurve.Reference;

            // Each end of the path gets a full circle of radius r on a plane whose normal is the
            // path tangent there, so both profiles stand square to the path.
            XYZ basisX = nurbsCurveCurveZ.ComputeDerivatives(0, true).BasisX;
            XYZ basisX1 = nurbsCurveCurveZ.ComputeDerivatives(1, true).BasisX;
            Form sweptForm = null;
            var p1 = new Plane(basisX, nurbsCurveCurveZ.Evaluate(0, true));
            var p2 = new Plane(basisX1, nurbsCurveCurveZ.Evaluate(1, true));
            var arc1 = Arc.Create(p1, r, 0, 2 * Math.PI);
            var arc2 = Arc.Create(p2, r, 0, 2 * Math.PI);
            var arc1m = familyDoc.FamilyCreate.NewModelCurve(arc1, SketchPlane.Create(familyDoc, p1)) as ModelArc;
            var arc2m = familyDoc.FamilyCreate.NewModelCurve(arc2, SketchPlane.Create(familyDoc, p2)) as ModelArc;
            ReferenceArray referenceArray1 = new ReferenceArray();
            referenceArray1.Append(arc1m.GeometryCurve.Reference);
            ReferenceArray referenceArray2 = new ReferenceArray();
            referenceArray2.Append(arc2m.GeometryCurve.Reference);
            // Profile order matters: the circle at parameter 0 is appended first as the start
            // profile, the circle at parameter 1 second as the end profile.
            ReferenceArrayArray referenceArrayArray = new ReferenceArrayArray();
            referenceArrayArray.Append(referenceArray1);
            referenceArrayArray.Append(referenceArray2);
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(nurbsCurveRefZ);
            // A failed sweep only shows a message. sweptForm stays null, no parameter is bound,
            // and the method goes on to the save check.
            try
            {
                // The first argument true asks for a solid form rather than a void.
                sweptForm = familyDoc.FamilyCreate.NewSweptBlendForm(true, referenceArray, referenceArrayArray);
            }
            catch (Exception)
            {
                TaskDialog.Show("温馨提示", "无法满足拟合条件");
            }

            // BindParam runs before the commit because it adds a family type and parameter, which
            // needs the open transaction.
            if (sweptForm != null) BindParam(familyDoc, sweptForm);
            // Creating the folder here means SaveAs below always has a target directory.
            if (!Directory.Exists("D:\\LNRfaFolder\\"))
            {
                Directory.CreateDirectory("D:\\LNRfaFolder\\");
            }
            // The commit happens even when the sweep failed, so the hidden curves and circles stay
            // in familyDoc in that case.
            transaction.Commit();
            if (sweptForm != null)
            {
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                // Overwriting lets a repeat run with the same name replace the earlier file of
                // this variant.
                saveAsOptions.OverwriteExistingFile = true;
                string a = "D:\\LNRfaFolder\\" + name+"3.rfa";
                // Closing right after the save ends familyDoc's use here; the caller gets only the
                // path back.
                familyDoc.SaveAs(a, saveAsOptions);
                familyDoc.Close();

                // isCreated and rfaPath are set only when the file is really present after saving.
                if (File.Exists(a))
                {
                    zlsm.isCreated = true;
                    zlsm.rfaPath = a;
                }
            }
            else
            {
                // Reached only when no form was created; nothing is saved and familyDoc is left
                // open.
                TaskDialog.Show("温馨提示", "保存族失败");
            }
            return zlsm;
        }
        /// <summary>
        /// Same pipeline as Create3DFormModel with two changes: the wave is shifted sideways by +r,
        /// and the path sits r above the route instead of 2.866 * r; saved with suffix "1".
        /// </summary>
        public static boolRfaPath Create3DFormModel1(Document doc, Document familyDoc, List<XYZ> xyzList, string name, double r, XYZ offsetXyz, double bo, double kuandu)
        {
            bo = bo / 304.8;
            kuandu = kuandu / 304.8;

            boolRfaPath zlsm = new boolRfaPath();

            Transaction transaction = new Transaction(familyDoc, "Model" + Guid.NewGuid().ToString().Substring(0, 10));
            transaction.Start();
            ReferencePointArray referencePointArray = new ReferencePointArray();
            List<double> weightList = new List<double>();
            for (int i = 0; i < xyzList.Count; i++)
            {
                weightList.Add(1);
            }
            NurbSpline nurbSpline = NurbSpline.Create(xyzList, weightList);
            List<XYZ> nurbsXyzList = new List<XYZ>();
            for (int i = 0; i < 101; i++)
            {
                XYZ point = nurbSpline.Evaluate(0.01 * i, true);
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(point);

                nurbsXyzList.Add(nurbSpline.Evaluate(0.01 * i, true));
                referencePointArray.Append(referencePoint);
            }
            CurveByPoints nurbsCurve = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArray);
            nurbsCurve.Visible = false;
            Curve nurbsCurveCurve = nurbsCurve.GeometryCurve;




            ReferencePointArray referencePointArrayXy = new ReferencePointArray();
            for (int i = 0; i < nurbsXyzList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(new XYZ(nurbsXyzList[i].X, nurbsXyzList[i].Y, 0));
                referencePointArrayXy.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy);
            nurbsCurveXy.Visible = false;
            Curve nurbsCurveCurveXy = nurbsCurveXy.GeometryCurve;


            List<XYZ> xyzList2 = new List<XYZ>();
            XYZ startOffset = null;
            for (int i = 0; i < 101; i++)
            {
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(0.01 * i, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize().Multiply(offsetXyz.X).Add(XYZ.BasisZ.Multiply(offsetXyz.Y));
                if (i == 0)
                {
                    startOffset = point;
                }
                XYZ pointx = curveDeri.Origin.Add(point);
                xyzList2.Add(pointx);
            }
            ReferencePointArray referencePointArrayXy2 = new ReferencePointArray();
            for (int i = 0; i < xyzList2.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzList2[i]);
                referencePointArrayXy2.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy2 = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy2);
            nurbsCurveXy2.Visible = false;

            double curvelength1 = bo / 40;
            int n = Convert.ToInt32(nurbsCurveCurveXy.Length / curvelength1);
            double curvep = curvelength1 / nurbsCurveCurveXy.Length;
            List<XYZ> xyzYxisList = new List<XYZ>();
            for (int i = 0; i <= n; i++)
            {
                double d = curvep * i;
                if (d > 1)
                {
                    break;
                }
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(d, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize();
                // Adding r moves the wave's centre line r to one side of the plan curve, so the
                // swing runs from r - kuandu/2 to r + kuandu/2. Worked: kuandu = 100 mm (0.328 ft)
                // and r = 0.05 ft give offsets from -0.114 to 0.214 ft.
                double curveHH = Math.Sin(Math.PI * i / 20) * kuandu / 2+r;
                XYZ pointZ = curveDeri.Origin.Add(point.Multiply(curveHH));
                Transform curveDerix3 = nurbsCurveCurve.ComputeDerivatives(curvep * i, true);
                // Height here is the route height plus r only.
                XYZ point2 = new XYZ(pointZ.X, pointZ.Y, curveDerix3.Origin.Z + r).Add(startOffset);
                xyzYxisList.Add(point2);
            }

            ReferencePointArray referencePointArrayZ = new ReferencePointArray();
            for (int i = 0; i < xyzYxisList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzYxisList[i]);
                referencePointArrayZ.Append(referencePoint);
            }
            CurveByPoints nurbsCurveZ = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayZ);
            nurbsCurveZ.Visible = false;
            Curve nurbsCurveCurveZ = nurbsCurveZ.GeometryCurve;
            Reference nurbsCurveRefZ = nurbsCurveZ.GeometryCurve.Reference;

            XYZ basisX = nurbsCurveCurveZ.ComputeDerivatives(0, true).BasisX;
            XYZ basisX1 = nurbsCurveCurveZ.ComputeDerivatives(1, true).BasisX;
            Form sweptForm = null;
            var p1 = new Plane(basisX, nurbsCurveCurveZ.Evaluate(0, true));
            var p2 = new Plane(basisX1, nurbsCurveCurveZ.Evaluate(1, true));
            var arc1 = Arc.Create(p1, r, 0, 2 * Math.PI);
            var arc2 = Arc.Create(p2, r, 0, 2 * Math.PI);
            var arc1m = familyDoc.FamilyCreate.NewModelCurve(arc1, SketchPlane.Create(familyDoc, p1)) as ModelArc;
            var arc2m = familyDoc.FamilyCreate.NewModelCurve(arc2, SketchPlane.Create(familyDoc, p2)) as ModelArc;
            ReferenceArray referenceArray1 = new ReferenceArray();
            referenceArray1.Append(arc1m.GeometryCurve.Reference);
            ReferenceArray referenceArray2 = new ReferenceArray();
            referenceArray2.Append(arc2m.GeometryCurve.Reference);
            ReferenceArrayArray referenceArrayArray = new ReferenceArrayArray();
            referenceArrayArray.Append(referenceArray1);
            referenceArrayArray.Append(referenceArray2);
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(nurbsCurveRefZ);
            try
            {
                sweptForm = familyDoc.FamilyCreate.NewSweptBlendForm(true, referenceArray, referenceArrayArray);
            }
            catch (Exception)
            {
                TaskDialog.Show("温馨提示", "无法满足拟合条件");
            }

            // As in the other variants, BindParam only runs on a created form, and a failed sweep
            // still commits the helper geometry.
            if (sweptForm != null) BindParam(familyDoc, sweptForm);
            if (!Directory.Exists("D:\\LNRfaFolder\\"))
            {
                Directory.CreateDirectory("D:\\LNRfaFolder\\");
            }
            transaction.Commit();
            if (sweptForm != null)
            {
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                saveAsOptions.OverwriteExistingFile = true;
                // Suffix "1" keeps this variant's file apart from the other three for the same
                // name.
                string a = "D:\\LNRfaFolder\\" + name + "1.rfa";
                familyDoc.SaveAs(a, saveAsOptions);
                familyDoc.Close();

                if (File.Exists(a))
                {
                    zlsm.isCreated = true;
                    zlsm.rfaPath = a;
                }
            }
            else
            {
                TaskDialog.Show("温馨提示", "保存族失败");
            }
            return zlsm;
        }
        /// <summary>
        /// Counterpart of Create3DFormModel1 with the wave shifted by -r to the opposite side; the
        /// path again sits r above the route, and the file gets suffix "2".
        /// </summary>
        public static boolRfaPath Create3DFormModel2(Document doc, Document familyDoc, List<XYZ> xyzList, string name, double r, XYZ offsetXyz, double bo, double kuandu)
        {
            bo = bo / 304.8;
            kuandu = kuandu / 304.8;

            boolRfaPath zlsm = new boolRfaPath();

            Transaction transaction = new Transaction(familyDoc, "Model" + Guid.NewGuid().ToString().Substring(0, 10));
            transaction.Start();
            ReferencePointArray referencePointArray = new ReferencePointArray();
            List<double> weightList = new List<double>();
            for (int i = 0; i < xyzList.Count; i++)
            {
                weightList.Add(1);
            }
            NurbSpline nurbSpline = NurbSpline.Create(xyzList, weightList);
            List<XYZ> nurbsXyzList = new List<XYZ>();
            for (int i = 0; i < 101; i++)
            {
                XYZ point = nurbSpline.Evaluate(0.01 * i, true);
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(point);

                nurbsXyzList.Add(nurbSpline.Evaluate(0.01 * i, true));
                referencePointArray.Append(referencePoint);
            }
            CurveByPoints nurbsCurve = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArray);
            nurbsCurve.Visible = false;
            Curve nurbsCurveCurve = nurbsCurve.GeometryCurve;




            ReferencePointArray referencePointArrayXy = new ReferencePointArray();
            for (int i = 0; i < nurbsXyzList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(new XYZ(nurbsXyzList[i].X, nurbsXyzList[i].Y, 0));
                referencePointArrayXy.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy);
            nurbsCurveXy.Visible = false;
            Curve nurbsCurveCurveXy = nurbsCurveXy.GeometryCurve;


            List<XYZ> xyzList2 = new List<XYZ>();
            XYZ startOffset = null;
            for (int i = 0; i < 101; i++)
            {
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(0.01 * i, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize().Multiply(offsetXyz.X).Add(XYZ.BasisZ.Multiply(offsetXyz.Y));
                if (i == 0)
                {
                    startOffset = point;
                }
                XYZ pointx = curveDeri.Origin.Add(point);
                xyzList2.Add(pointx);
            }
            ReferencePointArray referencePointArrayXy2 = new ReferencePointArray();
            for (int i = 0; i < xyzList2.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzList2[i]);
                referencePointArrayXy2.Append(referencePoint);
            }
            CurveByPoints nurbsCurveXy2 = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayXy2);
            nurbsCurveXy2.Visible = false;

            double curvelength1 = bo / 40;
            int n = Convert.ToInt32(nurbsCurveCurveXy.Length / curvelength1);
            double curvep = curvelength1 / nurbsCurveCurveXy.Length;
            List<XYZ> xyzYxisList = new List<XYZ>();
            for (int i = 0; i <= n; i++)
            {
                double d = curvep * i;
                if (d > 1)
                {
                    break;
                }
                Transform curveDeri = nurbsCurveCurveXy.ComputeDerivatives(d, true);
                XYZ point = curveDeri.BasisX.CrossProduct(XYZ.BasisZ).Normalize();
                // Subtracting r centres the wave r to the other side, so the swing runs from -r -
                // kuandu/2 to kuandu/2 - r.
                double curveHH = Math.Sin(Math.PI * i / 20) * kuandu / 2 - r;
                XYZ pointZ = curveDeri.Origin.Add(point.Multiply(curveHH));
                Transform curveDerix3 = nurbsCurveCurve.ComputeDerivatives(curvep * i, true);
                XYZ point2 = new XYZ(pointZ.X, pointZ.Y, curveDerix3.Origin.Z + r).Add(startOffset);
                xyzYxisList.Add(point2);
            }

            ReferencePointArray referencePointArrayZ = new ReferencePointArray();
            for (int i = 0; i < xyzYxisList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzYxisList[i]);
                referencePointArrayZ.Append(referencePoint);
            }
            CurveByPoints nurbsCurveZ = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArrayZ);
            nurbsCurveZ.Visible = false;
            Curve nurbsCurveCurveZ = nurbsCurveZ.GeometryCurve;
            Reference nurbsCurveRefZ = nurbsCurveZ.GeometryCurve.Reference;

            XYZ basisX = nurbsCurveCurveZ.ComputeDerivatives(0, true).BasisX;
            XYZ basisX1 = nurbsCurveCurveZ.ComputeDerivatives(1, true).BasisX;
            Form sweptForm = null;
            var p1 = new Plane(basisX, nurbsCurveCurveZ.Evaluate(0, true));
            var p2 = new Plane(basisX1, nurbsCurveCurveZ.Evaluate(1, true));
            var arc1 = Arc.Create(p1, r, 0, 2 * Math.PI);
            var arc2 = Arc.Create(p2, r, 0, 2 * Math.PI);
            var arc1m = familyDoc.FamilyCreate.NewModelCurve(arc1, SketchPlane.Create(familyDoc, p1)) as ModelArc;
            var arc2m = familyDoc.FamilyCreate.NewModelCurve(arc2, SketchPlane.Create(familyDoc, p2)) as ModelArc;
            ReferenceArray referenceArray1 = new ReferenceArray();
            referenceArray1.Append(arc1m.GeometryCurve.Reference);
            ReferenceArray referenceArray2 = new ReferenceArray();
            referenceArray2.Append(arc2m.GeometryCurve.Reference);
            ReferenceArrayArray referenceArrayArray = new ReferenceArrayArray();
            referenceArrayArray.Append(referenceArray1);
            referenceArrayArray.Append(referenceArray2);
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(nurbsCurveRefZ);
            try
            {
                sweptForm = familyDoc.FamilyCreate.NewSweptBlendForm(true, referenceArray, referenceArrayArray);
            }
            catch (Exception)
            {
                TaskDialog.Show("温馨提示", "无法满足拟合条件");
            }

            if (sweptForm != null) BindParam(familyDoc, sweptForm);
            if (!Directory.Exists("D:\\LNRfaFolder\\"))
            {
                Directory.CreateDirectory("D:\\LNRfaFolder\\");
            }
            transaction.Commit();
            if (sweptForm != null)
            {
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                saveAsOptions.OverwriteExistingFile = true;
                // Suffix "2" marks this variant's output.
                string a = "D:\\LNRfaFolder\\" + name + "2.rfa";
                familyDoc.SaveAs(a, saveAsOptions);
                familyDoc.Close();

                if (File.Exists(a))
                {
                    zlsm.isCreated = true;
                    zlsm.rfaPath = a;
                }
            }
            else
            {
                TaskDialog.Show("温馨提示", "保存族失败");
            }
            return zlsm;
        }
        /// <summary>
        /// Sweeps the circle straight along a curve through the given points, with no plan copy,
        /// wave or offset, and saves with suffix "0"; transaction, save and close rules match
        /// Create3DFormModel.
        /// </summary>
        public static boolRfaPath Create3DFormModel00(Document doc, Document familyDoc, List<XYZ> xyzList, string name, double r, XYZ offsetXyz, double bo, double kuandu)
        {
            bo = bo / 304.8;
            kuandu = kuandu / 304.8;

            boolRfaPath zlsm = new boolRfaPath();

            Transaction transaction = new Transaction(familyDoc,"Model"+ Guid.NewGuid().ToString().Substring(0,10));
            transaction.Start();
            ReferencePointArray referencePointArray = new ReferencePointArray();
            // Here the input points become the reference points directly, so the path passes
            // through each of them in list order instead of following sampled spline positions.
            for (int i = 0; i < xyzList.Count; i++)
            {
                ReferencePoint referencePoint = familyDoc.FamilyCreate.NewReferencePoint(xyzList[i]);
                referencePointArray.Append(referencePoint);
            }


            CurveByPoints pathCurveNurbsCurve = familyDoc.FamilyCreate.NewCurveByPoints(referencePointArray);
            pathCurveNurbsCurve.Visible = false;
            Reference refere = pathCurveNurbsCurve.GeometryCurve.Reference;
            Curve curveCurve = pathCurveNurbsCurve.GeometryCurve;

            // The two profiles sit at the ends of this curve, each normal to its tangent there.
            XYZ basisX = curveCurve.ComputeDerivatives(0, true).BasisX;
            XYZ basisX1 = curveCurve.ComputeDerivatives(1, true).BasisX;
            Form sweptForm = null;
            var p1 = new Plane(basisX, curveCurve.Evaluate(0, true));
            var p2 = new Plane(basisX1, curveCurve.Evaluate(1, true));
            var arc1 = Arc.Create(p1, r, 0, 2 * Math.PI);
            var arc2 = Arc.Create(p2, r, 0, 2 * Math.PI);
            var arc1m = familyDoc.FamilyCreate.NewModelCurve(arc1, SketchPlane.Create(familyDoc, p1)) as ModelArc;
            var arc2m = familyDoc.FamilyCreate.NewModelCurve(arc2, SketchPlane.Create(familyDoc, p2)) as ModelArc;
            ReferenceArray referenceArray1 = new ReferenceArray();
            referenceArray1.Append(arc1m.GeometryCurve.Reference);
            ReferenceArray referenceArray2 = new ReferenceArray();
            referenceArray2.Append(arc2m.GeometryCurve.Reference);
            ReferenceArrayArray referenceArrayArray = new ReferenceArrayArray();
            referenceArrayArray.Append(referenceArray1);
            referenceArrayArray.Append(referenceArray2);
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(refere);
            try
            {
                sweptForm = familyDoc.FamilyCreate.NewSweptBlendForm(true, referenceArray, referenceArrayArray);
            }
            catch (Exception)
            {
                TaskDialog.Show("温馨提示", "无法满足拟合条件");
            }

            if (sweptForm != null) BindParam(familyDoc, sweptForm);
            if (!Directory.Exists("D:\\LNRfaFolder\\"))
            {
                Directory.CreateDirectory("D:\\LNRfaFolder\\");
            }
            // Committed whether or not the sweep succeeded, as in the other variants.
            transaction.Commit();
            if (sweptForm != null)
            {
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                saveAsOptions.OverwriteExistingFile = true;
                string a = "D:\\LNRfaFolder\\" + name + "0.rfa";
                familyDoc.SaveAs(a, saveAsOptions);
                familyDoc.Close();

                if (File.Exists(a))
                {
                    zlsm.isCreated = true;
                    zlsm.rfaPath = a;
                }
            }
            else
            {
                TaskDialog.Show("温馨提示", "保存族失败");
            }
            return zlsm;
        }
        /// <summary>
        /// Gives the family a current type when it has none, adds an instance material parameter,
        /// sets it to the first material found in faDoc and links the form's material parameter to
        /// it. Must run inside an open transaction on faDoc.
        /// </summary>
        private static void BindParam(Document faDoc, Form myForm)
        {
            var familyManager = faDoc.FamilyManager;
            // FamilyManager.Set acts on the current type, so a type named "CenterCurve" is created
            // first when the family has no type yet.
            if (familyManager.CurrentType == null)
            {
                familyManager.NewType("CenterCurve");
            }
            // The final true makes this an instance parameter, so each placed instance can carry
            // its own material.
            var familyParam = familyManager.AddParameter("线缆材质", BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES, ParameterType.Material, true);
            var material = myForm.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            // FirstOrDefault yields null when faDoc holds no materials; the method then returns
            // with the parameter added but unset and not linked to the form.
            ElementId mid = new FilteredElementCollector(faDoc)
                .OfCategory(BuiltInCategory.OST_Materials)
                .Select(e => e.Id).FirstOrDefault();

            if (mid == null) return;
            familyManager.Set(familyParam, mid);
            // The link is made only when Revit reports that the form's material parameter can be
            // associated; otherwise the family parameter holds the material without driving the
            // form.
            if (familyManager.CanElementParameterBeAssociated(material))
            {
                familyManager.AssociateElementParameterToFamilyParameter(material, familyParam);
            }
        }
        /// <summary>
        /// 绘制指定层高基面、指定层高、指定平面位置点的CCP模型
        /// </summary>
        public static ModelNurbSpline CreatModelNurbSpline(Document doc, List<XYZ> FlatList, double levelHeight, bool isPointToOrgin, bool isDelImportInstance)
        {
            // doc must already have a transaction open, since this method starts none; on any
            // exception a dialog shows the message and null is returned.
            ModelNurbSpline nurbsCurve = null;
            try
            {
                List<XYZ> ch = FlatList;

                // With isPointToOrgin, each point is moved so the first lands at the plan origin
                // and every Z becomes levelHeight in feet; e.g. (5,2) and (8,6) with levelHeight
                // 3000 become (0,0,9.843) and (3,4,9.843). Without it the points keep their own
                // coordinates and must already lie on the sketch plane below for NewModelCurve to
                // accept them.
                if (isPointToOrgin)
                {
                    ch = new List<XYZ>();
                    for (int i = 0; i < FlatList.Count; i++)
                    {
                        ch.Add(new XYZ(FlatList[i].X-FlatList[0].X, FlatList[i].Y - FlatList[0].Y, levelHeight/304.8));
                    }
                }

                // One weight of 1 per point makes all control points pull equally.
                List<double> weightsList = new List<double>();
                for (int i = 0; i < ch.Count; i++)
                {
                    weightsList.Add(1);
                }
                NurbSpline nurbSpline = NurbSpline.Create(ch, weightsList);

                // The sketch plane is horizontal at Z = levelHeight / 304.8 ft, the same height
                // given to the moved points.
                nurbsCurve = doc.Create.NewModelCurve(nurbSpline, SketchPlane.Create(doc, new Plane(XYZ.BasisZ, new XYZ(0, 0, levelHeight / 304.8)))) as ModelNurbSpline;
                return nurbsCurve;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("友情提示", "请联系管理员处理,信息如下：\n" + ex.Message);
            }
            return nurbsCurve;
        }
        /// <summary>
        /// Serializes pz with Json.NET and writes it as UTF-8 to ccp.dwl; returns true when the
        /// file exists after writing and false if anything in the try throws, such as a missing
        /// folder.
        /// </summary>
        public static bool writeDWL(peizhi pz)
        {
            // Deleting first matters because FileMode.OpenOrCreate writes from the start without
            // truncating, so shorter JSON over an older, longer file would leave trailing bytes
            // that break a later read.
            if (File.Exists("D:\\LNRfaFolder\\ccp.dwl"))
            {
                File.Delete("D:\\LNRfaFolder\\ccp.dwl");
            }
            bool flag = false;
            try
            {
                string a = JsonConvert.SerializeObject(pz); //将数据转化成字符串  
                byte[] byData = System.Text.Encoding.UTF8.GetBytes(a); //使用UTF-8编码  
                using (FileStream fso = new FileStream("D:\\LNRfaFolder\\ccp.dwl", FileMode.OpenOrCreate))
                {
                    fso.Write(byData, 0, byData.Length);
                    // This checks only that the file exists; the bytes are flushed when the using
                    // block disposes the stream.
                    if (File.Exists("D:\\LNRfaFolder\\ccp.dwl"))
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Same write steps as writeDWL, for a list of strings stored in rfslist.dwl; ReadRfaList
        /// reads it back.
        /// </summary>
        public static bool writeRfaList(List<string> pz)
        {
            if (File.Exists("D:\\LNRfaFolder\\rfslist.dwl"))
            {
                File.Delete("D:\\LNRfaFolder\\rfslist.dwl");
            }
            bool flag = false;
            try
            {
                string a = JsonConvert.SerializeObject(pz); //将数据转化成字符串  
                byte[] byData = System.Text.Encoding.UTF8.GetBytes(a); //使用UTF-8编码  
                using (FileStream fso = new FileStream("D:\\LNRfaFolder\\rfslist.dwl", FileMode.OpenOrCreate))
                {
                    fso.Write(byData, 0, byData.Length);
                    if (File.Exists("D:\\LNRfaFolder\\rfslist.dwl"))
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Reads ccp.dwl back into a peizhi. A missing file shows a WinForms message box and gives
        /// null; a read or JSON error is caught and also gives null, since pz is assigned only
        /// after a successful deserialize.
        /// </summary>
        public static peizhi ReadDWL()
        {
            peizhi pz = null;
            try
            {
                if (!File.Exists("D:\\LNRfaFolder\\ccp.dwl"))
                {
                    MessageBox.Show("文件D:\\LNRfaFolder\\ccp.dwl不存在", "温馨提示");
                    return null;
                }
                using (FileStream fs = new FileStream("D:\\LNRfaFolder\\ccp.dwl", FileMode.Open))
                {
                    // The buffer is sized to the whole file, which is then decoded as UTF-8 to
                    // match how writeDWL encoded it.
                    byte[] byData = new byte[fs.Length]; //文件长度  
                    fs.Read(byData, 0, byData.Length);
                    pz = JsonConvert.DeserializeObject<peizhi>(System.Text.Encoding.UTF8.GetString(byData));
                    return pz;
                }
            }
            catch (Exception)
            {
                return pz;
            }
        }
        /// <summary>
        /// Counterpart of writeRfaList, with the same null results as ReadDWL for a missing file or
        /// unreadable content.
        /// </summary>
        public static List<string> ReadRfaList()
        {
            List<string> pz = null;
            try
            {
                if (!File.Exists("D:\\LNRfaFolder\\rfslist.dwl"))
                {
                    MessageBox.Show("文件D:\\LNRfaFolder\\rfslist.dwl不存在", "温馨提示");
                    return null;
                }
                using (FileStream fs = new FileStream("D:\\LNRfaFolder\\rfslist.dwl", FileMode.Open))
                {
                    // Reads the whole file into one buffer and decodes it as UTF-8, matching
                    // writeRfaList.
                    byte[] byData = new byte[fs.Length]; //文件长度  
                    fs.Read(byData, 0, byData.Length);
                    pz = JsonConvert.DeserializeObject<List<string>>(System.Text.Encoding.UTF8.GetString(byData));
                    return pz;
                }
            }
            catch (Exception)
            {
                return pz;
            }
        }
    }
}
