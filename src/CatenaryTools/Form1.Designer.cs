namespace CatenaryTools
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_width = new System.Windows.Forms.TextBox();
            this.textBox_bo = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_x = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_Y = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox_r = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.b3 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.b2 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.b1 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "宽度";
            // 
            // textBox_width
            // 
            this.textBox_width.Location = new System.Drawing.Point(48, 28);
            this.textBox_width.Name = "textBox_width";
            this.textBox_width.Size = new System.Drawing.Size(100, 21);
            this.textBox_width.TabIndex = 1;
            // 
            // textBox_bo
            // 
            this.textBox_bo.Location = new System.Drawing.Point(48, 55);
            this.textBox_bo.Name = "textBox_bo";
            this.textBox_bo.Size = new System.Drawing.Size(100, 21);
            this.textBox_bo.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "波长";
            // 
            // textBox_x
            // 
            this.textBox_x.Location = new System.Drawing.Point(48, 82);
            this.textBox_x.Name = "textBox_x";
            this.textBox_x.Size = new System.Drawing.Size(100, 21);
            this.textBox_x.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 85);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "偏移X";
            // 
            // textBox_Y
            // 
            this.textBox_Y.Location = new System.Drawing.Point(48, 109);
            this.textBox_Y.Name = "textBox_Y";
            this.textBox_Y.Size = new System.Drawing.Size(100, 21);
            this.textBox_Y.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "偏移Y";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(57, 159);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "保存配置";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox_r
            // 
            this.textBox_r.Location = new System.Drawing.Point(48, 136);
            this.textBox_r.Name = "textBox_r";
            this.textBox_r.Size = new System.Drawing.Size(100, 21);
            this.textBox_r.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 139);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 12);
            this.label5.TabIndex = 9;
            this.label5.Text = "半径";
            // 
            // b3
            // 
            this.b3.Location = new System.Drawing.Point(200, 112);
            this.b3.Name = "b3";
            this.b3.Size = new System.Drawing.Size(100, 21);
            this.b3.TabIndex = 16;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(165, 115);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 12);
            this.label6.TabIndex = 15;
            this.label6.Text = "材质3：";
            // 
            // b2
            // 
            this.b2.Location = new System.Drawing.Point(200, 85);
            this.b2.Name = "b2";
            this.b2.Size = new System.Drawing.Size(100, 21);
            this.b2.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(165, 88);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 12);
            this.label7.TabIndex = 13;
            this.label7.Text = "材质2：";
            // 
            // b1
            // 
            this.b1.Location = new System.Drawing.Point(200, 58);
            this.b1.Name = "b1";
            this.b1.Size = new System.Drawing.Size(100, 21);
            this.b1.TabIndex = 12;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(165, 61);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(47, 12);
            this.label8.TabIndex = 11;
            this.label8.Text = "材质1：";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(312, 194);
            this.Controls.Add(this.b3);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.b2);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.b1);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.textBox_r);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox_Y);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_x);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_bo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_width);
            this.Controls.Add(this.label1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_width;
        private System.Windows.Forms.TextBox textBox_bo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_x;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_Y;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBox_r;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox b3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox b2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox b1;
        private System.Windows.Forms.Label label8;
    }
}
