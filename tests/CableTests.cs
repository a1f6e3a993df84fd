/*
 * Drives the cable panel through the host. One test fills the settings window Form1 and saves it,
 * then checks that a new window shows the same values. Another writes settings with
 * comMeth.writeDWL, runs the box-select command xianlan, which leaves a list of saved family files
 * that ReadRfaList returns, and then runs the load command zairu, which must place one strand per
 * family with the right material. The rest call comMeth's model and spline helpers directly. The
 * settings go to D:\LNRfaFolder\ccp.dwl, so a settings file that cannot be read must stop xianlan
 * before it writes D:\LNRfaFolder\rfslist.dwl.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using talvirel.common;
using Xunit;

namespace talvirel.Tests
{
    /// <summary>The cable panel: 配置 (Form1 under Xvfb), 框选, 载入 and comMeth's public calls.</summary>
    public class CableTests : HostTest
    {
        /// <summary>
        /// Fields and Values are parallel: Values[i] goes into the control named Fields[i]. The
        /// three material names sit at indices 5 to 7, and the load test reaches them by a strand
        /// name's last character.
        /// </summary>
        static readonly string[] Fields = { "textBox_bo", "textBox_width", "textBox_x", "textBox_Y", "textBox_r", "b1", "b2", "b3" };
        static readonly string[] Values = { "2000", "300", "1", "0.5", "0.1", "铜", "铝", "钢" };

        /// <summary>
        /// NewFamilyDocument in the host does not read the template, so this is an empty family
        /// document whatever the file name.
        /// </summary>
        static Document FamilyDocument() { return new Autodesk.Revit.ApplicationServices.Application().NewFamilyDocument("公制体量.rft"); }

        [Fact]
        public void SettingsSavedWithTheButtonComeBackInANewWindow()
        {
            // shown gets the title of any other open form that the timer finds, and that form is
            // closed so the test can carry on. Here this catches the message raised by saving with
            // empty boxes.
            string shown = null;
            using (CatenaryTools.Form1 form = new CatenaryTools.Form1())
            using (Timer timer = new Timer { Interval = 100 })
            {
                form.Show();
                // Saving with the boxes still empty shows a message (closed here) and writes nothing.
                timer.Tick += (s, e) => { foreach (System.Windows.Forms.Form box in Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != form).ToList()) { shown = box.Text; box.Close(); } };
                timer.Start();
                ((Button)form.Controls.Find("button1", false)[0]).PerformClick();
                Assert.Equal("温馨提示", shown);
                Assert.False(File.Exists("D:\\LNRfaFolder\\ccp.dwl"));
                // The second click saves these strings, and the second window must read them all
                // back in Fields order.
                for (int i = 0; i < Fields.Length; i++) form.Controls.Find(Fields[i], false)[0].Text = Values[i];
                ((Button)form.Controls.Find("button1", false)[0]).PerformClick();
            }
            using (CatenaryTools.Form1 form = new CatenaryTools.Form1())
            {
                form.Show();
                Assert.Equal(Values, Fields.Select(f => form.Controls.Find(f, false)[0].Text));
            }
        }

        [Fact]
        public void BoxSelectBuildsThreeStrandsACableAndLoadPlacesThemWithTheirMaterials()
        {
            // The settings are written straight to the file, not through the form; the numbers and
            // materials match Values.
            comMeth.writeDWL(new peizhi { bo = 2000, kuan = 300, x = 1, y = 0.5, r = 0.1, m1 = "铜", m2 = "铝", m3 = "钢" });
            Run("xianlan", 7, 8);
            List<string> rfas = comMeth.ReadRfaList();
            Assert.Equal(6, rfas.Count);
            // Each listed family must exist on disk; the path is the failure message, so a failed
            // check names the missing file.
            Assert.All(rfas, r => Assert.True(File.Exists(r), r));

            Document doc = Run("zairu");
            // Only instances that have a Symbol are counted as strands.
            List<FamilyInstance> strands = doc.Elements.OfType<FamilyInstance>().Where(f => f.Symbol != null).ToList();
            Assert.Equal(6, strands.Count);
            foreach (FamilyInstance strand in strands)
            {
                Near(XYZ.Zero, At(strand));
                string material = doc.GetElement(strand.LookupParameter("线缆材质").AsElementId()).Name;
                // A strand whose name ends in '2' gives index 1 in "123", so its material must be
                // Values[6], 铝. Any other last character gives -1, which points at Values[4],
                // "0.1", and the check fails.
                Assert.Equal(Values[5 + "123".IndexOf(strand.Name.Last())], material);
            }
        }

        [Fact]
        public void BoxSelectBuildsNothingWhenTheSettingsCannotBeRead()
        {
            // A lone brace is a settings file that cannot be parsed; the command must stop before
            // it writes the family list.
            File.WriteAllText("D:\\LNRfaFolder\\ccp.dwl", "{");
            Run("xianlan", 7, 8);
            Assert.False(File.Exists("D:\\LNRfaFolder\\rfslist.dwl"));
        }

        [Fact]
        public void Model00SavesTheSweptFamilyWithItsMaterialParameter()
        {
            List<XYZ> path = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 1, 0), new XYZ(20, 0, 1) };
            // The first model saved under the name 线缆 gets 0 in its file name, which the path
            // assertion pins.
            boolRfaPath rfa = comMeth.Create3DFormModel00(Scene(), FamilyDocument(), path, "线缆", 0.1, XYZ.Zero, 2000, 300);
            Assert.True(rfa.isCreated);
            Assert.Equal("D:\\LNRfaFolder\\线缆0.rfa", rfa.rfaPath);
            Document doc = Scene();
            Family family;
            // LoadFamily runs inside a started transaction; the loaded symbol's parameter names
            // must then include the material parameter.
            using (Transaction t = new Transaction(doc, "load"))
            {
                t.Start();
                Assert.True(doc.LoadFamily(rfa.rfaPath, out family));
                t.Commit();
            }
            Assert.Contains("线缆材质", ((FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First())).ParameterNames);
        }

        [Fact]
        public void NurbSplineIsDrawnAtTheLevelHeightFromTheOriginAndReportsAFailure()
        {
            Document doc = Scene();
            List<XYZ> flat = new List<XYZ> { new XYZ(10, 5, 0), new XYZ(12, 7, 0), new XYZ(15, 6, 0), new XYZ(20, 9, 0) };
            // Without an open transaction, the call returns null and the contact-administrator
            // message appears in Output.
            Assert.Null(comMeth.CreatModelNurbSpline(doc, flat, 3048, true, false));
            Assert.Contains("友情提示: 请联系管理员处理", Output.ToString());

            using (Transaction t = new Transaction(doc, "spline"))
            {
                t.Start();
                Curve curve = comMeth.CreatModelNurbSpline(doc, flat, 3048, true, false).GeometryCurve;
                // The points are shifted by the first one and raised to the level height: 3048 mm
                // is 10 ft. So (10, 5, 0) maps to (0, 0, 10), and (20, 9, 0) maps to (10, 4, 10).
                Near(new XYZ(0, 0, 10), curve.Evaluate(0, true));
                Near(new XYZ(10, 4, 10), curve.Evaluate(1, true));
            }
        }
    }
}
