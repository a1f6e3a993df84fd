/*
 * Reads the family list and the settings, then in one transaction loads each family file, places
 * an instance of its first type at the origin and sets the instance's 线缆材质 parameter to one of
 * three material names from the settings. A missing list or settings object ends the command
 * quietly with Succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using talvirel.common;

namespace CatenaryTools
{
    /// <summary>
    /// 功能：载入框选生成的线缆族，放置到项目原点并设置线缆材质
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class zairu : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            try
            {
                List<string> rfaList = comMeth.ReadRfaList();
                peizhi pz = comMeth.ReadDWL();
                if (rfaList == null || pz == null)
                {
                    return Result.Succeeded;
                }
                // Start needs a non-empty name; "1" plus the first ten GUID characters gives a new
                // name on each run.
                Transaction trans = new Transaction(doc, "1" + Guid.NewGuid().ToString().Substring(0, 10));
                trans.Start();
                foreach (string rfaPath in rfaList)
                {
                    Family family;
                    // Files that fail to load, including ones whose family name is already loaded,
                    // are skipped, so a second run places nothing for them.
                    if (!doc.LoadFamily(rfaPath, out family))
                    {
                        continue;
                    }
                    FamilySymbol fs = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                    // A type has to be activated before it can be placed.
                    fs.Activate();
                    //族按项目坐标生成，放在原点
                    FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                    //文件名以1、2、3结尾的分别用材质1、2、3
                    string m = rfaPath.EndsWith("1.rfa") ? pz.m1 : rfaPath.EndsWith("2.rfa") ? pz.m2 : pz.m3;
                    // The material name must match exactly; when no material matches, the
                    // parameter keeps its value.
                    Material material = new FilteredElementCollector(doc).OfClass(typeof(Material)).FirstOrDefault(e => e.Name == m) as Material;
                    if (material != null)
                    {
                        fi.LookupParameter("线缆材质").Set(material.Id);
                    }
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                TaskDialog.Show("发生异常", ex.Message + ex.InnerException + ex.Source);
            }
            return Result.Succeeded;
        }
    }
}
