/*
 * Holds a settings form. Form1_Load creates a fixed settings folder if it is missing and, when the
 * settings file is present there, fills the boxes from the object returned by comMeth.ReadDWL.
 * button1_Click reads the boxes back into a new peizhi and passes it to comMeth.writeDWL. The five
 * numeric boxes map to bo, kuan, x, y and r, and the free-text boxes b1 to b3 map to m1 to m3.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CatenaryTools
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
         
        }

        private void button1_Click(object sender, EventArgs e)
        {
            talvirel.common.peizhi pz = new talvirel.common.peizhi();
            try
            {
                pz.bo = Convert.ToDouble(textBox_bo.Text.Trim());
                pz.kuan = Convert.ToDouble(textBox_width.Text.Trim());
                pz.x = Convert.ToDouble(textBox_x.Text.Trim());
                pz.y = Convert.ToDouble(textBox_Y.Text.Trim());
                pz.r= Convert.ToDouble(textBox_r.Text.Trim());
            }
            catch (Exception)
            {
                MessageBox.Show("宽度、波长、偏移X、偏移Y和半径必须是数字", "温馨提示");
                return;
            }
            pz.m1 = b1.Text.Trim();
            pz.m2 = b2.Text.Trim();
            pz.m3 = b3.Text.Trim();
            talvirel.common.comMeth.writeDWL(pz);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            if (!Directory.Exists("D:\\LNRfaFolder\\"))
            {
                Directory.CreateDirectory("D:\\LNRfaFolder\\");
            }
            string fpath = "D:\\LNRfaFolder\\ccp.dwl";
            if (System.IO.File.Exists(fpath))
            {

                talvirel.common.peizhi pred = talvirel.common.comMeth.ReadDWL();
                textBox_bo.Text = pred.bo.ToString();
                textBox_width.Text = pred.kuan.ToString();
                textBox_x.Text = pred.x.ToString();
                textBox_Y.Text = pred.y.ToString();
                textBox_r.Text = pred.r.ToString();
                b1.Text = pred.m1;
                b2.Text = pred.m2;
                b3.Text = pred.m3;
            }
        }
    }
}
