namespace invoice_directprint
{
    partial class frmSetting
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
            this.lblPrinter = new System.Windows.Forms.Label();
            this.cmbPrinter = new System.Windows.Forms.ComboBox();
            this.lblScale = new System.Windows.Forms.Label();
            this.numScale = new System.Windows.Forms.NumericUpDown();
            this.lblLeft = new System.Windows.Forms.Label();
            this.numLeft = new System.Windows.Forms.NumericUpDown();
            this.lblTop = new System.Windows.Forms.Label();
            this.numTop = new System.Windows.Forms.NumericUpDown();
            this.lblDataSaveFolder = new System.Windows.Forms.Label();
            this.txtDataSaveFolder = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.chkShowDialog = new System.Windows.Forms.CheckBox();
            this.chkDoAutoupdate = new System.Windows.Forms.CheckBox();
            this.chkShowAutoupdateDialog = new System.Windows.Forms.CheckBox();
            this.lblLicenseKey = new System.Windows.Forms.Label();
            this.txtLicenseKey = new System.Windows.Forms.TextBox();
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnLicenseCancel = new System.Windows.Forms.Button();
            this.btnHosts = new System.Windows.Forms.Button();
            this.lblAllowOrigin = new System.Windows.Forms.Label();
            this.txtAllowOrigin = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPrinter
            // 
            this.lblPrinter.Location = new System.Drawing.Point(12, 15);
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Text = "プリンター";
            // 
            // cmbPrinter
            // 
            this.cmbPrinter.Location = new System.Drawing.Point(150, 12);
            this.cmbPrinter.Name = "cmbPrinter";
            this.cmbPrinter.Size = new System.Drawing.Size(252, 19);
            // 
            // lblScale
            // 
            this.lblScale.Location = new System.Drawing.Point(12, 43);
            this.lblScale.AutoSize = true;
            this.lblScale.Name = "lblScale";
            this.lblScale.Text = "拡大率";
            // 
            // numScale
            // 
            this.numScale.Location = new System.Drawing.Point(150, 40);
            this.numScale.Name = "numScale";
            this.numScale.Size = new System.Drawing.Size(252, 19);
            this.numScale.DecimalPlaces = 2;
            this.numScale.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.numScale.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.numScale.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // lblLeft
            // 
            this.lblLeft.Location = new System.Drawing.Point(12, 71);
            this.lblLeft.AutoSize = true;
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Text = "移動量（横）";
            // 
            // numLeft
            // 
            this.numLeft.Location = new System.Drawing.Point(150, 68);
            this.numLeft.Name = "numLeft";
            this.numLeft.Size = new System.Drawing.Size(252, 19);
            this.numLeft.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
            this.numLeft.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // lblTop
            // 
            this.lblTop.Location = new System.Drawing.Point(12, 99);
            this.lblTop.AutoSize = true;
            this.lblTop.Name = "lblTop";
            this.lblTop.Text = "移動量（縦）";
            // 
            // numTop
            // 
            this.numTop.Location = new System.Drawing.Point(150, 96);
            this.numTop.Name = "numTop";
            this.numTop.Size = new System.Drawing.Size(252, 19);
            this.numTop.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
            this.numTop.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // lblDataSaveFolder
            // 
            this.lblDataSaveFolder.Location = new System.Drawing.Point(12, 127);
            this.lblDataSaveFolder.AutoSize = true;
            this.lblDataSaveFolder.Name = "lblDataSaveFolder";
            this.lblDataSaveFolder.Text = "印刷データ保存先";
            // 
            // txtDataSaveFolder
            // 
            this.txtDataSaveFolder.Location = new System.Drawing.Point(150, 124);
            this.txtDataSaveFolder.Name = "txtDataSaveFolder";
            this.txtDataSaveFolder.Size = new System.Drawing.Size(252, 19);
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(12, 155);
            this.lblPort.AutoSize = true;
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "ポート";
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(150, 152);
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(252, 19);
            this.numPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            // 
            // chkShowDialog
            // 
            this.chkShowDialog.Location = new System.Drawing.Point(150, 180);
            this.chkShowDialog.AutoSize = true;
            this.chkShowDialog.Name = "chkShowDialog";
            this.chkShowDialog.Text = "印刷時にダイアログを表示する";
            // 
            // chkDoAutoupdate
            // 
            this.chkDoAutoupdate.Location = new System.Drawing.Point(150, 208);
            this.chkDoAutoupdate.AutoSize = true;
            this.chkDoAutoupdate.Name = "chkDoAutoupdate";
            this.chkDoAutoupdate.Text = "自動更新する";
            // 
            // chkShowAutoupdateDialog
            // 
            this.chkShowAutoupdateDialog.Location = new System.Drawing.Point(150, 236);
            this.chkShowAutoupdateDialog.AutoSize = true;
            this.chkShowAutoupdateDialog.Name = "chkShowAutoupdateDialog";
            this.chkShowAutoupdateDialog.Text = "更新時にダイアログを表示する";
            // 
            // lblLicenseKey
            // 
            this.lblLicenseKey.Location = new System.Drawing.Point(12, 267);
            this.lblLicenseKey.AutoSize = true;
            this.lblLicenseKey.Name = "lblLicenseKey";
            this.lblLicenseKey.Text = "ライセンスキー";
            // 
            // txtLicenseKey
            // 
            this.txtLicenseKey.Location = new System.Drawing.Point(150, 264);
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.Size = new System.Drawing.Size(252, 19);
            // 
            // btnLicense
            // 
            this.btnLicense.Location = new System.Drawing.Point(150, 292);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(90, 24);
            this.btnLicense.Text = "ライセンス認証";
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnLicenseCancel
            // 
            this.btnLicenseCancel.Location = new System.Drawing.Point(246, 292);
            this.btnLicenseCancel.Name = "btnLicenseCancel";
            this.btnLicenseCancel.Size = new System.Drawing.Size(75, 24);
            this.btnLicenseCancel.Text = "認証解除";
            this.btnLicenseCancel.Click += new System.EventHandler(this.btnLicenseCancel_Click);
            // 
            // btnHosts
            // 
            this.btnHosts.Location = new System.Drawing.Point(327, 292);
            this.btnHosts.Name = "btnHosts";
            this.btnHosts.Size = new System.Drawing.Size(75, 24);
            this.btnHosts.Text = "Hosts設定";
            this.btnHosts.Click += new System.EventHandler(this.btnHosts_Click);
            // 
            // lblAllowOrigin
            // 
            this.lblAllowOrigin.Location = new System.Drawing.Point(12, 333);
            this.lblAllowOrigin.AutoSize = true;
            this.lblAllowOrigin.Name = "lblAllowOrigin";
            this.lblAllowOrigin.Text = "接続を許可するページ";
            // 
            // txtAllowOrigin
            // 
            this.txtAllowOrigin.Location = new System.Drawing.Point(150, 330);
            this.txtAllowOrigin.Name = "txtAllowOrigin";
            this.txtAllowOrigin.Size = new System.Drawing.Size(252, 19);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(246, 364);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(327, 364);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // frmSetting
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(414, 400);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtAllowOrigin);
            this.Controls.Add(this.lblAllowOrigin);
            this.Controls.Add(this.btnHosts);
            this.Controls.Add(this.btnLicenseCancel);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.txtLicenseKey);
            this.Controls.Add(this.lblLicenseKey);
            this.Controls.Add(this.chkShowAutoupdateDialog);
            this.Controls.Add(this.chkDoAutoupdate);
            this.Controls.Add(this.chkShowDialog);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtDataSaveFolder);
            this.Controls.Add(this.lblDataSaveFolder);
            this.Controls.Add(this.numTop);
            this.Controls.Add(this.lblTop);
            this.Controls.Add(this.numLeft);
            this.Controls.Add(this.lblLeft);
            this.Controls.Add(this.numScale);
            this.Controls.Add(this.lblScale);
            this.Controls.Add(this.cmbPrinter);
            this.Controls.Add(this.lblPrinter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "設定";
            this.Load += new System.EventHandler(this.frmSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblPrinter;
        private System.Windows.Forms.ComboBox cmbPrinter;
        private System.Windows.Forms.Label lblScale;
        private System.Windows.Forms.NumericUpDown numScale;
        private System.Windows.Forms.Label lblLeft;
        private System.Windows.Forms.NumericUpDown numLeft;
        private System.Windows.Forms.Label lblTop;
        private System.Windows.Forms.NumericUpDown numTop;
        private System.Windows.Forms.Label lblDataSaveFolder;
        private System.Windows.Forms.TextBox txtDataSaveFolder;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.CheckBox chkShowDialog;
        private System.Windows.Forms.CheckBox chkDoAutoupdate;
        private System.Windows.Forms.CheckBox chkShowAutoupdateDialog;
        private System.Windows.Forms.Label lblLicenseKey;
        private System.Windows.Forms.TextBox txtLicenseKey;
        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.Button btnLicenseCancel;
        private System.Windows.Forms.Button btnHosts;
        private System.Windows.Forms.Label lblAllowOrigin;
        private System.Windows.Forms.TextBox txtAllowOrigin;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
