/*
 * Reads the cable settings and lets the user box-select elements. For each model curve among them,
 * it samples 11 points along the curve and has comMeth build three mass families from those
 * points, each in a new family document from the metric conceptual mass template, using the
 * settings' r, offset, bo and kuan values. The paths of the families reported as created are
 * collected over all curves and written once with comMeth.writeRfaList.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using talvirel.common;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：框选线缆路径，按配置生成每根线缆的三股线缆族，并记录族文件列表
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class xianlan : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            try
            {
                //读取配置，没有配置时ReadDWL已提示
                peizhi pz = comMeth.ReadDWL();
                // A null settings object ends the command before any pick and still reports
                // Succeeded.
                if (pz == null)
                {
                    return Result.Succeeded;
                }
                // Anything that is not a model curve is skipped below, and cancelling the box
                // selection lands in the catch.
                IList<Element> elems = uidoc.Selection.PickElementsByRectangle("请框选线缆路径");
                //概念体量族样板
                string rftPath = commandData.Application.Application.FamilyTemplatePath + "\\概念体量\\公制体量.rft";
                List<string> rfaList = new List<string>();
                foreach (Element elem in elems)
                {
                    ModelCurve curve = elem as ModelCurve;
                    if (curve == null)
                    {
                        continue;
                    }
                    //沿路径取点
                    List<XYZ> xyzList = new List<XYZ>();
                    // The normalized parameters 0, 0.1, ... 1.0 give 11 points that include both
                    // ends of the curve.
                    for (int i = 0; i <= 10; i++)
                    {
                        xyzList.Add(curve.GeometryCurve.Evaluate(0.1 * i, true));
                    }
                    // Putting the curve's id in the name keeps each curve's families apart; for
                    // example, curve 42 gives 线缆42_.
                    string name = "线缆" + curve.Id.IntegerValue + "_";
                    XYZ offsetXyz = new XYZ(pz.x, pz.y, 0);
                    List<boolRfaPath> rfas = new List<boolRfaPath>();
                    rfas.Add(comMeth.Create3DFormModel1(doc, commandData.Application.Application.NewFamilyDocument(rftPath), xyzList, name, pz.r, offsetXyz, pz.bo, pz.kuan));
                    rfas.Add(comMeth.Create3DFormModel2(doc, commandData.Application.Application.NewFamilyDocument(rftPath), xyzList, name, pz.r, offsetXyz, pz.bo, pz.kuan));
                    rfas.Add(comMeth.Create3DFormModel(doc, commandData.Application.Application.NewFamilyDocument(rftPath), xyzList, name, pz.r, offsetXyz, pz.bo, pz.kuan));
                    foreach (boolRfaPath rfa in rfas)
                    {
                        if (rfa.isCreated)
                        {
                            rfaList.Add(rfa.rfaPath);
                        }
                    }
                }
                // The list is written only after every curve has been processed, so an exception
                // midway skips this step and no list is written.
                comMeth.writeRfaList(rfaList);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
            }
            return Result.Succeeded;
        }
    }
}
