namespace ValvoRa
{
    partial class frmAbout
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
            this.btnClose = new System.Windows.Forms.Button();
            this.lnkWeb = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblNetVerTxt = new System.Windows.Forms.Label();
            this.lblDotNetVerVal = new System.Windows.Forms.Label();
            this.lblOsTxt = new System.Windows.Forms.Label();
            this.lblPlattformTxt = new System.Windows.Forms.Label();
            this.lblOsVal = new System.Windows.Forms.Label();
            this.lblPlatformVal = new System.Windows.Forms.Label();
            this.lblNoProcTxt = new System.Windows.Forms.Label();
            this.lblNoProcVal = new System.Windows.Forms.Label();
            this.lblGsTbVer = new System.Windows.Forms.Label();
            this.lbAssemblies = new System.Windows.Forms.ListBox();
            this.lblAssemblies = new System.Windows.Forms.Label();
            this.lnkSaveConfig = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(110, 395);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Schliessen";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // lnkWeb
            // 
            this.lnkWeb.AutoSize = true;
            this.lnkWeb.Location = new System.Drawing.Point(91, 358);
            this.lnkWeb.Name = "lnkWeb";
            this.lnkWeb.Size = new System.Drawing.Size(113, 13);
            this.lnkWeb.TabIndex = 15;
            this.lnkWeb.TabStop = true;
            this.lnkWeb.Text = "VelsaVik im Web";
            this.lnkWeb.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWeb_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(-1, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(320, 59);
            this.pictureBox1.TabIndex = 16;
            this.pictureBox1.TabStop = false;
            // 
            // lblNetVerTxt
            // 
            this.lblNetVerTxt.AutoSize = true;
            this.lblNetVerTxt.Location = new System.Drawing.Point(12, 180);
            this.lblNetVerTxt.Name = "lblNetVerTxt";
            this.lblNetVerTxt.Size = new System.Drawing.Size(62, 13);
            this.lblNetVerTxt.TabIndex = 17;
            this.lblNetVerTxt.Text = ".NetVersion";
            // 
            // lblDotNetVerVal
            // 
            this.lblDotNetVerVal.AutoSize = true;
            this.lblDotNetVerVal.Location = new System.Drawing.Point(98, 180);
            this.lblDotNetVerVal.Name = "lblDotNetVerVal";
            this.lblDotNetVerVal.Size = new System.Drawing.Size(63, 13);
            this.lblDotNetVerVal.TabIndex = 18;
            this.lblDotNetVerVal.Text = ".net Version";
            // 
            // lblOsTxt
            // 
            this.lblOsTxt.AutoSize = true;
            this.lblOsTxt.Location = new System.Drawing.Point(12, 102);
            this.lblOsTxt.Name = "lblOsTxt";
            this.lblOsTxt.Size = new System.Drawing.Size(22, 13);
            this.lblOsTxt.TabIndex = 19;
            this.lblOsTxt.Text = "OS";
            // 
            // lblPlattformTxt
            // 
            this.lblPlattformTxt.AutoSize = true;
            this.lblPlattformTxt.Location = new System.Drawing.Point(12, 132);
            this.lblPlattformTxt.Name = "lblPlattformTxt";
            this.lblPlattformTxt.Size = new System.Drawing.Size(48, 13);
            this.lblPlattformTxt.TabIndex = 20;
            this.lblPlattformTxt.Text = "Plattform";
            // 
            // lblOsVal
            // 
            this.lblOsVal.Location = new System.Drawing.Point(98, 102);
            this.lblOsVal.Name = "lblOsVal";
            this.lblOsVal.Size = new System.Drawing.Size(199, 30);
            this.lblOsVal.TabIndex = 21;
            this.lblOsVal.Text = "label3";
            // 
            // lblPlatformVal
            // 
            this.lblPlatformVal.AutoSize = true;
            this.lblPlatformVal.Location = new System.Drawing.Point(98, 132);
            this.lblPlatformVal.Name = "lblPlatformVal";
            this.lblPlatformVal.Size = new System.Drawing.Size(35, 13);
            this.lblPlatformVal.TabIndex = 22;
            this.lblPlatformVal.Text = "label4";
            // 
            // lblNoProcTxt
            // 
            this.lblNoProcTxt.AutoSize = true;
            this.lblNoProcTxt.Location = new System.Drawing.Point(12, 155);
            this.lblNoProcTxt.Name = "lblNoProcTxt";
            this.lblNoProcTxt.Size = new System.Drawing.Size(52, 13);
            this.lblNoProcTxt.TabIndex = 24;
            this.lblNoProcTxt.Text = "No. Proc.";
            // 
            // lblNoProcVal
            // 
            this.lblNoProcVal.AutoSize = true;
            this.lblNoProcVal.Location = new System.Drawing.Point(98, 155);
            this.lblNoProcVal.Name = "lblNoProcVal";
            this.lblNoProcVal.Size = new System.Drawing.Size(35, 13);
            this.lblNoProcVal.TabIndex = 25;
            this.lblNoProcVal.Text = "label4";
            // 
            // lblGsTbVer
            // 
            this.lblGsTbVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGsTbVer.Location = new System.Drawing.Point(15, 67);
            this.lblGsTbVer.Name = "lblGsTbVer";
            this.lblGsTbVer.Size = new System.Drawing.Size(282, 19);
            this.lblGsTbVer.TabIndex = 26;
            this.lblGsTbVer.Text = "label1";
            this.lblGsTbVer.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lbAssemblies
            // 
            this.lbAssemblies.FormattingEnabled = true;
            this.lbAssemblies.Location = new System.Drawing.Point(15, 227);
            this.lbAssemblies.Name = "lbAssemblies";
            this.lbAssemblies.Size = new System.Drawing.Size(282, 95);
            this.lbAssemblies.TabIndex = 27;
            // 
            // lblAssemblies
            // 
            this.lblAssemblies.AutoSize = true;
            this.lblAssemblies.Location = new System.Drawing.Point(12, 211);
            this.lblAssemblies.Name = "lblAssemblies";
            this.lblAssemblies.Size = new System.Drawing.Size(59, 13);
            this.lblAssemblies.TabIndex = 28;
            this.lblAssemblies.Text = "Assemblies";
            // 
            // lnkSaveConfig
            // 
            this.lnkSaveConfig.AutoSize = true;
            this.lnkSaveConfig.Location = new System.Drawing.Point(242, 325);
            this.lnkSaveConfig.Name = "lnkSaveConfig";
            this.lnkSaveConfig.Size = new System.Drawing.Size(53, 13);
            this.lnkSaveConfig.TabIndex = 29;
            this.lnkSaveConfig.TabStop = true;
            this.lnkSaveConfig.Text = "speichern";
            this.lnkSaveConfig.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSaveConfig_LinkClicked);
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(318, 472);
            this.Controls.Add(this.lnkSaveConfig);
            this.Controls.Add(this.lblAssemblies);
            this.Controls.Add(this.lbAssemblies);
            this.Controls.Add(this.lblGsTbVer);
            this.Controls.Add(this.lblNoProcVal);
            this.Controls.Add(this.lblNoProcTxt);
            this.Controls.Add(this.lblPlatformVal);
            this.Controls.Add(this.lblOsVal);
            this.Controls.Add(this.lblPlattformTxt);
            this.Controls.Add(this.lblOsTxt);
            this.Controls.Add(this.lblDotNetVerVal);
            this.Controls.Add(this.lblNetVerTxt);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lnkWeb);
            this.Controls.Add(this.btnClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Info";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.LinkLabel lnkWeb;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblNetVerTxt;
        private System.Windows.Forms.Label lblDotNetVerVal;
        private System.Windows.Forms.Label lblOsTxt;
        private System.Windows.Forms.Label lblPlattformTxt;
        private System.Windows.Forms.Label lblOsVal;
        private System.Windows.Forms.Label lblPlatformVal;
        private System.Windows.Forms.Label lblNoProcTxt;
        private System.Windows.Forms.Label lblNoProcVal;
        private System.Windows.Forms.Label lblGsTbVer;
        private System.Windows.Forms.ListBox lbAssemblies;
        private System.Windows.Forms.Label lblAssemblies;
        private System.Windows.Forms.LinkLabel lnkSaveConfig;
    }
}
