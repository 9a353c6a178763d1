/*
 * Displays the program's log lines: on load it copies the lines already kept in AppServer.log_ary,
 * then installs AppServer.add_log_callback to append each new line, and removes that callback when
 * the form closes.
 */
using System;
using System.Windows.Forms;

namespace invoice_directprint
{
    public partial class Log : Form
    {
        public Log()
        {
            InitializeComponent();
        }

        private void Log_Load(object sender, EventArgs e)
        {
            // これまでのログを表示
            lstLog.Items.AddRange(AppServer.log_ary.ToArray());

            // 表示中は新しいログを追加
            AppServer.add_log_callback = (string log) =>
            {
                lstLog.Items.Add(log);
            };
        }

        private void Log_FormClosed(object sender, FormClosedEventArgs e)
        {
            AppServer.add_log_callback = null;
        }
    }
}
