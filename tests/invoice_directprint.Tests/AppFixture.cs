/*
 * Runs the application's real entry point on a background STA thread and shares that one running
 * instance with every test in the "app" collection. Before starting, it puts a newer version in
 * the update manifest, resets the saved settings and deletes the license file. Tests reach the
 * form through ui, which runs code on the UI thread, and through helpers that click, find
 * controls, read the tray balloon, open the settings form and connect over WebSocket. wait polls a
 * condition and fails the test at its deadline, and make_pdf builds small PDFs for print requests.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace invoice_directprint.Tests
{
    // Program と同じように AppServer を起動し、全テストで共有する
    public class AppFixture : IDisposable
    {
        /// <summary>
        /// Taken from AppServer.frm only after its handle exists; every ui call invokes on it, so
        /// Invoke cannot run before then.
        /// </summary>
        public AppServer frm;
        private readonly Thread thread;

        public AppFixture()
        {
            // 更新サーバーに新しい版を置き、更新時はダイアログを出す設定にする
            string xml_path = Path.Combine(Environment.GetEnvironmentVariable("DIRECTPRINT_UPDATES"), "directprint", "release", "client_version.xml");
            File.WriteAllText(xml_path, File.ReadAllText(xml_path).Replace("<version>1.0.0.0</version>", "<version>99.0.0.0</version>"));
            // 設定は既定値から始め、ライセンスファイルは毎回なしで始める
            string cert_path = Path.Combine(Path.GetTempPath(), "directprint-test-cert.dat");
            // File.Delete does not throw when the file is already absent, so a clean first run
            // works.
            File.Delete(cert_path);
            // Reset, the two overrides and Save all finish before the thread starts, so the
            // started app sees only these values.
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.cert_file_path = cert_path;
            Properties.Settings.Default.show_autoupdate_dialog = true;
            Properties.Settings.Default.Save();

            thread = new Thread(() => typeof(AppServer).Assembly.EntryPoint.Invoke(null, null));
            // Windows Forms needs an STA thread, and a background thread cannot keep the test
            // process alive if the message loop never ends.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // The handle must exist before ui can Invoke on the form; the next wait then needs
            // that handle.
            wait(() => AppServer.frm != null && AppServer.frm.IsHandleCreated, 60);
            frm = AppServer.frm;
            // 表示後に隠れるまで（起動処理の終わり）待つ
            wait(() => !ui(() => frm.Visible), 60);
        }

        public void Dispose()
        {
            // Application.Exit runs on the UI thread through Invoke; the Join result is ignored,
            // so a loop that is still running is left to end with the process.
            frm.Invoke(new MethodInvoker(Application.Exit));
            thread.Join(30 * 1000);
        }

        /// <summary>
        /// The condition is checked before any sleep, so one that is already true returns at once;
        /// with seconds = 10 it polls about 100 times at 100 ms.
        /// </summary>
        public static void wait(Func<bool> condition, int seconds)
        {
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < limit, "時間内に条件を満たしませんでした。");
                Thread.Sleep(100);
            }
        }

        public T ui<T>(Func<T> func)
        {
            // Control.Invoke returns object and rethrows any exception from func on the calling
            // thread, so test assertions see failures raised on the UI thread.
            return (T)frm.Invoke(func);
        }

        // ボタンのクリック（非表示のフォームでも Click イベントを起こす）
        public static void click(Control control)
        {
            // Runs on the calling thread, so callers wrap it in ui or BeginInvoke to stay on the
            // UI thread.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public T find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls; Single throws when no control, or more than one, has
            // that name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public string balloon_text()
        {
            // Reads the private notifyIcon1 field by reflection, so the result is the balloon text
            // most recently set, not only one shown by the current test.
            return ui(() => ((NotifyIcon)typeof(AppServer).GetField("notifyIcon1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frm)).BalloonTipText);
        }

        // 「設定」を押して開いた設定画面
        public frmSetting open_setting()
        {
            // BeginInvoke returns without waiting for the click handler, so a handler that blocks
            // while a form is open does not stall the test; the form is then found by polling.
            frm.BeginInvoke(new MethodInvoker(() => click(find<Button>(frm, "btnMenu"))));
            frmSetting fs = null;
            // The assignment inside the lambda keeps the form found on the last poll, and the wait
            // allows up to 10 seconds.
            wait(() => (fs = ui(() => Application.OpenForms.OfType<frmSetting>().FirstOrDefault())) != null, 10);
            return fs;
        }

        // origin: ブラウザーのページからの接続として送る Origin ヘッダー
        public WebSocketSharp.WebSocket connect(BlockingCollection<string> received, string origin = null)
        {
            var ws = new WebSocketSharp.WebSocket("ws://127.0.0.1:" + Properties.Settings.Default.port + "/");
            ws.Origin = origin;
            // The handler is attached before Connect so that no message sent right after the
            // handshake is lost.
            ws.OnMessage += (s, e) => received.Add(e.Data);
            ws.Connect();
            return ws;
        }

        // ページ番号だけを書いたPDF
        public static byte[] make_pdf(int pages)
        {
            // Object numbers follow list position (i + 1): catalog 1, page tree 2, font 3, then
            // page k at 4 + 2k with contents at 5 + 2k; for two pages Kids is [4 0 R 6 0 R] and
            // the contents are 5 and 7.
            var objects = new System.Collections.Generic.List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(i => (4 + i * 2) + " 0 R")) + "] /Count " + pages + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            for (int i = 0; i < pages; i++)
            {
                string text = "BT /F1 48 Tf 100 700 Td (Page " + (i + 1) + ") Tj ET";
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + i * 2) + " 0 R >>");
                // text.Length counts chars, which equal bytes here because the whole file is
                // encoded as ASCII.
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new System.Collections.Generic.List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Char positions serve as byte offsets for the xref table for the same ASCII
                // reason.
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            // Entry 0 is the free entry, and every entry is exactly 20 bytes: a 10-digit offset, a
            // space, a 5-digit generation, a space, n or f, and a space plus newline.
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10") + " 00000 n \n"));
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }

    /// <summary>
    /// The name matches Collection("app"), so xUnit creates one AppFixture for all classes in the
    /// collection and does not run them in parallel.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
