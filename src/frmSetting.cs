/*
 * Edits the saved settings in a dialog: Load fills each control from Properties.Settings.Default,
 * OK copies them back, saves, and closes with DialogResult.OK, and Cancel closes without writing.
 * The license and hosts buttons call delegates that the opener has to assign before they are
 * clicked, and is_licensed records the outcome of the last license action.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace invoice_directprint
{
    public partial class frmSetting : Form
    {
        public delegate bool license_delegate(string license_key);
        public delegate void setting_hosts_delegate();

        /// <summary>
        /// Starts false even when a key is saved; only the two license buttons change it.
        /// </summary>
        public bool is_licensed = false;
        public license_delegate check_license_callback;
        public license_delegate cancel_license_callback;
        public setting_hosts_delegate setting_hosts_callback;

        public frmSetting()
        {
            InitializeComponent();
        }

        private void frmSetting_Load(object sender, EventArgs e)
        {
            // プリンター一覧（空欄は通常使うプリンター）
            cmbPrinter.Items.Add("");
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                cmbPrinter.Items.Add(printer);
            }
            // Setting Text instead of selecting an item keeps a saved name even when that printer
            // is no longer in the list.
            cmbPrinter.Text = Properties.Settings.Default.printer_name_1;
            // Each value must lie within its control's range, 0.01 to 10 here and -1000 to 1000
            // for the two offsets, or NumericUpDown throws ArgumentOutOfRangeException.
            numScale.Value = Properties.Settings.Default.pdf_scale;
            numLeft.Value = Properties.Settings.Default.pdf_left;
            numTop.Value = Properties.Settings.Default.pdf_top;
            txtDataSaveFolder.Text = Properties.Settings.Default.data_save_folder;
            numPort.Value = Properties.Settings.Default.port;
            chkShowDialog.Checked = Properties.Settings.Default.show_dialog;
            chkDoAutoupdate.Checked = Properties.Settings.Default.do_autoupdate;
            chkShowAutoupdateDialog.Checked = Properties.Settings.Default.show_autoupdate_dialog;
            txtLicenseKey.Text = Properties.Settings.Default.license_key;
            txtAllowOrigin.Text = Properties.Settings.Default.allow_origin;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.printer_name_1 = cmbPrinter.Text;
            Properties.Settings.Default.pdf_scale = numScale.Value;
            Properties.Settings.Default.pdf_left = numLeft.Value;
            Properties.Settings.Default.pdf_top = numTop.Value;
            Properties.Settings.Default.data_save_folder = txtDataSaveFolder.Text;
            Properties.Settings.Default.port = (int)numPort.Value;
            Properties.Settings.Default.show_dialog = chkShowDialog.Checked;
            Properties.Settings.Default.do_autoupdate = chkDoAutoupdate.Checked;
            Properties.Settings.Default.show_autoupdate_dialog = chkShowAutoupdateDialog.Checked;
            Properties.Settings.Default.allow_origin = txtAllowOrigin.Text;
            Properties.Settings.Default.Save();

            DialogResult = DialogResult.OK;
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            // ライセンス認証
            if (check_license_callback(txtLicenseKey.Text))
            {
                // The key is saved at once on success, whatever button later closes the dialog.
                is_licensed = true;
                Properties.Settings.Default.license_key = txtLicenseKey.Text;
                Properties.Settings.Default.Save();
            }
        }

        private void btnLicenseCancel_Click(object sender, EventArgs e)
        {
            // ライセンス認証解除
            if (cancel_license_callback(txtLicenseKey.Text))
            {
                // The saved license_key is kept.
                is_licensed = false;
            }
        }

        private void btnHosts_Click(object sender, EventArgs e)
        {
            // ローカル証明書のホスト名をhostsファイルに登録（未登録の場合のみ）
            string hosts_path = Environment.SystemDirectory + @"\drivers\etc\hosts";
            string entry = "127.0.0.1 " + License._cert_local_host;
            // If reading or appending throws, for example without write access to the system
            // folder, the callback below is not reached.
            if (!File.ReadAllText(hosts_path).Contains(entry))
            {
                // Newlines on both sides keep the entry on its own line even when the file lacks a
                // final newline.
                File.AppendAllText(hosts_path, Environment.NewLine + entry + Environment.NewLine);
            }

            setting_hosts_callback();
        }
    }
}
