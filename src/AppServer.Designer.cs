namespace invoice_directprint
{
    partial class AppServer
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppServer));
            this.pictGreen = new System.Windows.Forms.PictureBox();
            this.pictRed = new System.Windows.Forms.PictureBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.btnLog = new System.Windows.Forms.Button();
            this.btnMenu = new System.Windows.Forms.Button();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictRed)).BeginInit();
            this.SuspendLayout();
            // 
            // pictGreen
            // 
            this.pictGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictGreen.Location = new System.Drawing.Point(319, 8);
            this.pictGreen.Margin = new System.Windows.Forms.Padding(2);
            this.pictGreen.Name = "pictGreen";
            this.pictGreen.Size = new System.Drawing.Size(19, 20);
            this.pictGreen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictGreen.TabIndex = 12;
            this.pictGreen.TabStop = false;
            // 
            // pictRed
            // 
            this.pictRed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictRed.Location = new System.Drawing.Point(341, 8);
            this.pictRed.Margin = new System.Windows.Forms.Padding(2);
            this.pictRed.Name = "pictRed";
            this.pictRed.Size = new System.Drawing.Size(19, 20);
            this.pictRed.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictRed.TabIndex = 11;
            this.pictRed.TabStop = false;
            // 
            // txtMessage
            // 
            this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessage.Location = new System.Drawing.Point(7, 35);
            this.txtMessage.Margin = new System.Windows.Forms.Padding(2);
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new System.Drawing.Size(353, 19);
            this.txtMessage.TabIndex = 13;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipTitle = "送り状自動印刷";
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "送り状自動印刷";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // btnLog
            // 
            this.btnLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLog.Location = new System.Drawing.Point(241, 72);
            this.btnLog.Margin = new System.Windows.Forms.Padding(2);
            this.btnLog.Name = "btnLog";
            this.btnLog.Size = new System.Drawing.Size(55, 24);
            this.btnLog.TabIndex = 15;
            this.btnLog.Text = "ログ";
            this.btnLog.UseVisualStyleBackColor = true;
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // btnMenu
            // 
            this.btnMenu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMenu.Location = new System.Drawing.Point(301, 72);
            this.btnMenu.Margin = new System.Windows.Forms.Padding(2);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(55, 24);
            this.btnMenu.TabIndex = 14;
            this.btnMenu.Text = "設定";
            this.btnMenu.UseVisualStyleBackColor = true;
            this.btnMenu.Click += new System.EventHandler(this.btnMenu_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 19200;
            this.serialPort1.DtrEnable = true;
            // 
            // AppServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 107);
            this.Controls.Add(this.btnLog);
            this.Controls.Add(this.btnMenu);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.pictGreen);
            this.Controls.Add(this.pictRed);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "AppServer";
            this.ShowInTaskbar = false;
            this.Text = "送り状自動印刷";
            this.Load += new System.EventHandler(this.AppServer_Load);
            this.Shown += new System.EventHandler(this.AppServer_Shown);
            this.SizeChanged += new System.EventHandler(this.AppServer_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pictGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictRed)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictGreen;
        private System.Windows.Forms.PictureBox pictRed;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Button btnLog;
        private System.Windows.Forms.Button btnMenu;
        private System.IO.Ports.SerialPort serialPort1;
    }
}
