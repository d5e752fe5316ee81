namespace ValvoRa
{
  public partial class frmVelsaVik : System.Windows.Forms.Form
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.NotifyIcon notifyIcon1;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ListBox listBox1;
    private System.IO.Ports.SerialPort serialPort1;
    private System.Windows.Forms.Button btnRead;
    private System.Windows.Forms.Button btnSetDateTime;
    private System.Windows.Forms.Button btnSaveAs;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.Button btnReadFile;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.Button btnClear;
    private System.Windows.Forms.ComboBox cbVelsaVik;
    private System.Windows.Forms.Button btnSearchGS;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.Button btnSaveDmp;
    private System.Windows.Forms.Button btnHide;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    private System.Windows.Forms.ToolStripStatusLabel txtStatus;
    private System.Windows.Forms.ToolStripProgressBar tsProgressBar;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.LinkLabel lnkInfo;
    private System.Windows.Forms.CheckBox cbAutoRead;
    private System.Windows.Forms.LinkLabel lnkOpenFolder;
    private System.Windows.Forms.LinkLabel lnkSelectAutoFolder;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing && ( components != null ))
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }
      catch
      {
      }
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVelsaVik));
      this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
      this.btnRead = new System.Windows.Forms.Button();
      this.btnSetDateTime = new System.Windows.Forms.Button();
      this.btnSaveAs = new System.Windows.Forms.Button();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.btnReadFile = new System.Windows.Forms.Button();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.btnClear = new System.Windows.Forms.Button();
      this.cbVelsaVik = new System.Windows.Forms.ComboBox();
      this.btnSearchGS = new System.Windows.Forms.Button();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.txtStatus = new System.Windows.Forms.ToolStripStatusLabel();
      this.tsProgressBar = new System.Windows.Forms.ToolStripProgressBar();
      this.btnSaveDmp = new System.Windows.Forms.Button();
      this.btnHide = new System.Windows.Forms.Button();
      this.btnClose = new System.Windows.Forms.Button();
      this.lnkInfo = new System.Windows.Forms.LinkLabel();
      this.cbAutoRead = new System.Windows.Forms.CheckBox();
      this.lnkOpenFolder = new System.Windows.Forms.LinkLabel();
      this.lnkSelectAutoFolder = new System.Windows.Forms.LinkLabel();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.contextMenuStrip1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // notifyIcon1
      // 
      this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
      this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
      this.notifyIcon1.Text = "kein VelsaVik verbunden";
      this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem,
            this.exitToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(135, 48);
      // 
      // showToolStripMenuItem
      // 
      this.showToolStripMenuItem.Name = "showToolStripMenuItem";
      this.showToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
      this.showToolStripMenuItem.Text = "Anzeigen";
      this.showToolStripMenuItem.Click += new System.EventHandler(this.showToolStripMenuItem_Click);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
      this.exitToolStripMenuItem.Text = "Schliessen";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // listBox1
      // 
      this.listBox1.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point(206, 22);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(556, 355);
      this.listBox1.TabIndex = 2;
      this.listBox1.TabStop = false;
      // 
      // serialPort1
      // 
      this.serialPort1.DataBits = 7;
      this.serialPort1.Parity = System.IO.Ports.Parity.Even;
      this.serialPort1.PortName = "COM4";
      this.serialPort1.ReadBufferSize = 8192;
      this.serialPort1.WriteBufferSize = 1024;
      this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
      this.serialPort1.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.serialPort1_ErrorReceived);
      // 
      // btnRead
      // 
      this.btnRead.Location = new System.Drawing.Point(14, 72);
      this.btnRead.Name = "btnRead";
      this.btnRead.Size = new System.Drawing.Size(148, 23);
      this.btnRead.TabIndex = 3;
      this.btnRead.Text = "Einlesen";
      this.btnRead.UseVisualStyleBackColor = true;
      this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
      // 
      // btnSetDateTime
      // 
      this.btnSetDateTime.Location = new System.Drawing.Point(13, 189);
      this.btnSetDateTime.Name = "btnSetDateTime";
      this.btnSetDateTime.Size = new System.Drawing.Size(149, 23);
      this.btnSetDateTime.TabIndex = 7;
      this.btnSetDateTime.Text = "Datum/Uhrzeit setzen";
      this.btnSetDateTime.UseVisualStyleBackColor = true;
      this.btnSetDateTime.Click += new System.EventHandler(this.btnSetDateTime_Click);
      // 
      // btnSaveAs
      // 
      this.btnSaveAs.Location = new System.Drawing.Point(15, 101);
      this.btnSaveAs.Name = "btnSaveAs";
      this.btnSaveAs.Size = new System.Drawing.Size(147, 23);
      this.btnSaveAs.TabIndex = 4;
      this.btnSaveAs.Text = "Speichern als";
      this.btnSaveAs.UseVisualStyleBackColor = true;
      this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
      // 
      // saveFileDialog1
      // 
      this.saveFileDialog1.DefaultExt = "txt";
      // 
      // btnReadFile
      // 
      this.btnReadFile.Location = new System.Drawing.Point(13, 130);
      this.btnReadFile.Name = "btnReadFile";
      this.btnReadFile.Size = new System.Drawing.Size(149, 23);
      this.btnReadFile.TabIndex = 5;
      this.btnReadFile.Text = "Dmp einlesen";
      this.btnReadFile.UseVisualStyleBackColor = true;
      this.btnReadFile.Click += new System.EventHandler(this.btnReadFile_Click);
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.Filter = "Raw data (*.dmp)|*.dmp|Raw data (*.dat)|*.dat";
      this.openFileDialog1.Title = "Dmp-Datei laden";
      // 
      // btnClear
      // 
      this.btnClear.Location = new System.Drawing.Point(14, 218);
      this.btnClear.Name = "btnClear";
      this.btnClear.Size = new System.Drawing.Size(148, 23);
      this.btnClear.TabIndex = 8;
      this.btnClear.Text = "GS löschen";
      this.btnClear.UseVisualStyleBackColor = true;
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // cbVelsaVik
      // 
      this.cbVelsaVik.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbVelsaVik.FormattingEnabled = true;
      this.cbVelsaVik.Location = new System.Drawing.Point(14, 22);
      this.cbVelsaVik.Name = "cbVelsaVik";
      this.cbVelsaVik.Size = new System.Drawing.Size(146, 21);
      this.cbVelsaVik.TabIndex = 1;
      // 
      // btnSearchGS
      // 
      this.btnSearchGS.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchGS.Image")));
      this.btnSearchGS.Location = new System.Drawing.Point(167, 22);
      this.btnSearchGS.Name = "btnSearchGS";
      this.btnSearchGS.Size = new System.Drawing.Size(33, 21);
      this.btnSearchGS.TabIndex = 2;
      this.btnSearchGS.UseVisualStyleBackColor = true;
      this.btnSearchGS.Click += new System.EventHandler(this.btnSearchGS_Click);
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.txtStatus,
            this.tsProgressBar});
      this.statusStrip1.Location = new System.Drawing.Point(0, 411);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(775, 22);
      this.statusStrip1.TabIndex = 11;
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
      // 
      // txtStatus
      // 
      this.txtStatus.AutoSize = false;
      this.txtStatus.Name = "txtStatus";
      this.txtStatus.Size = new System.Drawing.Size(275, 17);
      this.txtStatus.Text = "Bereit";
      this.txtStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tsProgressBar
      // 
      this.tsProgressBar.Name = "tsProgressBar";
      this.tsProgressBar.Size = new System.Drawing.Size(300, 16);
      this.tsProgressBar.Visible = false;
      // 
      // btnSaveDmp
      // 
      this.btnSaveDmp.Location = new System.Drawing.Point(13, 160);
      this.btnSaveDmp.Name = "btnSaveDmp";
      this.btnSaveDmp.Size = new System.Drawing.Size(149, 23);
      this.btnSaveDmp.TabIndex = 6;
      this.btnSaveDmp.Text = "Dmp speichern";
      this.btnSaveDmp.UseVisualStyleBackColor = true;
      this.btnSaveDmp.Click += new System.EventHandler(this.btnSaveDmp_Click);
      // 
      // btnHide
      // 
      this.btnHide.Location = new System.Drawing.Point(15, 296);
      this.btnHide.Name = "btnHide";
      this.btnHide.Size = new System.Drawing.Size(145, 23);
      this.btnHide.TabIndex = 12;
      this.btnHide.Text = "Verstecken";
      this.btnHide.UseVisualStyleBackColor = true;
      this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
      // 
      // btnClose
      // 
      this.btnClose.Location = new System.Drawing.Point(16, 325);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(145, 23);
      this.btnClose.TabIndex = 13;
      this.btnClose.Text = "Schliessen";
      this.btnClose.UseVisualStyleBackColor = true;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // lnkInfo
      // 
      this.lnkInfo.AutoSize = true;
      this.lnkInfo.Location = new System.Drawing.Point(734, 6);
      this.lnkInfo.Name = "lnkInfo";
      this.lnkInfo.Size = new System.Drawing.Size(25, 13);
      this.lnkInfo.TabIndex = 15;
      this.lnkInfo.TabStop = true;
      this.lnkInfo.Text = "Info";
      this.lnkInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkInfo_LinkClicked);
      // 
      // cbAutoRead
      // 
      this.cbAutoRead.AutoSize = true;
      this.cbAutoRead.Location = new System.Drawing.Point(14, 49);
      this.cbAutoRead.Name = "cbAutoRead";
      this.cbAutoRead.Size = new System.Drawing.Size(100, 17);
      this.cbAutoRead.TabIndex = 16;
      this.cbAutoRead.Text = "autom. einlesen";
      this.cbAutoRead.UseVisualStyleBackColor = true;
      this.cbAutoRead.CheckedChanged += new System.EventHandler(this.cbAutoRead_CheckedChanged);
      // 
      // lnkOpenFolder
      // 
      this.lnkOpenFolder.AutoSize = true;
      this.lnkOpenFolder.Location = new System.Drawing.Point(203, 6);
      this.lnkOpenFolder.Name = "lnkOpenFolder";
      this.lnkOpenFolder.Size = new System.Drawing.Size(112, 13);
      this.lnkOpenFolder.TabIndex = 17;
      this.lnkOpenFolder.TabStop = true;
      this.lnkOpenFolder.Text = "Ausgabeordner öffnen";
      this.lnkOpenFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOpenFolder_LinkClicked);
      // 
      // lnkSelectAutoFolder
      // 
      this.lnkSelectAutoFolder.AutoSize = true;
      this.lnkSelectAutoFolder.Location = new System.Drawing.Point(424, 6);
      this.lnkSelectAutoFolder.Name = "lnkSelectAutoFolder";
      this.lnkSelectAutoFolder.Size = new System.Drawing.Size(125, 13);
      this.lnkSelectAutoFolder.TabIndex = 18;
      this.lnkSelectAutoFolder.TabStop = true;
      this.lnkSelectAutoFolder.Text = "Ausgabeordner festlegen";
      this.lnkSelectAutoFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectAutoFolder_LinkClicked);
      // 
      // frmVelsaVik
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(775, 433);
      this.Controls.Add(this.lnkSelectAutoFolder);
      this.Controls.Add(this.lnkOpenFolder);
      this.Controls.Add(this.cbAutoRead);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.lnkInfo);
      this.Controls.Add(this.btnSaveDmp);
      this.Controls.Add(this.btnHide);
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.btnSearchGS);
      this.Controls.Add(this.cbVelsaVik);
      this.Controls.Add(this.btnReadFile);
      this.Controls.Add(this.btnSaveAs);
      this.Controls.Add(this.btnRead);
      this.Controls.Add(this.btnClear);
      this.Controls.Add(this.listBox1);
      this.Controls.Add(this.btnSetDateTime);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "frmVelsaVik";
      this.ShowInTaskbar = false;
      this.Text = "VelsaVik";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVelsaVik_FormClosing);
      this.Resize += new System.EventHandler(this.frmVelsaVik_Resize);
      this.contextMenuStrip1.ResumeLayout(false);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
