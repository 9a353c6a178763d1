/*
 * End-to-end tests that drive the running app shared by the fixture. Print requests go over
 * WebSocket as JSON, a PdfData with base64 PDF serialized into the message string of a
 * MessageData, and each test reads the first reply within 60 seconds. Other tests click buttons on
 * the main, log and settings forms and check the status text, balloon text, saved settings, log
 * lines and files written. Because the app and its settings live on between tests, each test that
 * changes a setting sets it back in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

namespace invoice_directprint.Tests
{
    [Collection("app")]
    public class JobTests
    {
        /// <summary>
        /// The status text shown while no license is active; several tests check it is still shown
        /// after settings or license actions.
        /// </summary>
        private const string trial_text = "試用中です。印刷時に透かしが表示されます。";

        private readonly AppFixture app;

        public JobTests(AppFixture app)
        {
            this.app = app;
        }

        private static string print_request(string pdf_data)
        {
            // Serialized twice: the inner JSON becomes an escaped string value inside the outer
            // object's message field.
            string message = JsonConvert.SerializeObject(new PdfData { pdf_data = pdf_data });
            return JsonConvert.SerializeObject(new MessageData { command = "print_ehiden3", message = message });
        }

        private static string take(BlockingCollection<string> received)
        {
            // TryTake waits up to 60000 ms and returns false on timeout, which fails the assertion
            // instead of hanging the test.
            Assert.True(received.TryTake(out string reply, 60 * 1000), "応答がありません。");
            return reply;
        }

        [Fact]
        public void start_reaches_trial_with_server_accepting()
        {
            // The space after the title prefix is part of the expected text.
            Assert.StartsWith("送り状自動印刷 ", app.ui(() => app.frm.Text));
            Assert.Equal(trial_text, app.ui(() => app.find<TextBox>(app.frm, "txtMessage").Text));
            using (var ws = app.connect(new BlockingCollection<string>()))
            {
                Assert.True(ws.IsAlive);
            }
        }

        [Fact]
        public void start_fails_when_port_is_in_use()
        {
            // Port 0 makes the OS choose a free port, and the started listener keeps it bound so
            // setup_server cannot bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            MethodInfo setup_server = typeof(AppServer).GetMethod("setup_server", BindingFlags.Instance | BindingFlags.NonPublic);
            // The count taken before the call lets the check look only at log lines written by
            // this failed start.
            int log_count = AppServer.log_ary.Count;
            int port = Properties.Settings.Default.port;
            Properties.Settings.Default.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // setup_server is private and runs on the UI thread; Invoke wraps its exception in
                // TargetInvocationException, which ThrowsAny accepts because it matches any
                // exception type.
                Assert.ThrowsAny<Exception>(() => app.ui(() => setup_server.Invoke(app.frm, null)));
                Assert.DoesNotContain(app.ui(() => AppServer.log_ary.Skip(log_count).ToList()), (line) => line.EndsWith("] サーバー開始"));
            }
            finally
            {
                // 元のポートでサーバーを開始し直す
                listener.Stop();
                Properties.Settings.Default.port = port;
                // Restarting on the saved port lets later tests in the collection connect again.
                app.ui(() => setup_server.Invoke(app.frm, null));
            }
        }

        [Fact]
        public void print_prints_every_page_saves_copy_and_replies_success()
        {
            string printed_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // The files present before the request are recorded, so only a new file in this folder
            // counts as the print output.
            string[] before = Directory.Exists(printed_folder) ? Directory.GetFiles(printed_folder) : new string[0];
            // A new GUID-named folder starts empty, so Single later finds the one saved copy.
            string save_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(save_folder);
            Properties.Settings.Default.data_save_folder = save_folder;
            byte[] pdf = AppFixture.make_pdf(2);
            var received = new BlockingCollection<string>();
            try
            {
                using (var ws = app.connect(received))
                {
                    ws.Send(print_request(Convert.ToBase64String(pdf)));
                    // The whole reply is compared as text, including the empty message field.
                    Assert.Equal("{\"command\":\"success\",\"message\":\"\"}", take(received));
                }
            }
            finally
            {
                // The setting is cleared in finally so a failed send does not leave later prints
                // saving into this folder.
                Properties.Settings.Default.data_save_folder = "";
            }
            // The saved copy must be byte for byte the PDF that was sent.
            Assert.Equal(pdf, File.ReadAllBytes(Directory.GetFiles(save_folder).Single()));

            // cups-pdf の出力が2ページになる
            AppFixture.wait(() =>
            {
                string printed = Directory.Exists(printed_folder) ? Directory.GetFiles(printed_folder).Except(before).FirstOrDefault() : null;
                try
                {
                    // A file that is still being written can fail to open or parse; IOException
                    // counts as "not yet" and the poll tries again.
                    return printed != null && PdfiumViewer.PdfDocument.Load(File.OpenRead(printed)).PageCount == 2;
                }
                catch (IOException)
                {
                    return false;
                }
            }, 60);
        }

        [Fact]
        public void print_bad_input_gets_error_and_server_goes_on()
        {
            var received = new BlockingCollection<string>();
            using (var ws = app.connect(received))
            {
                // One input is not valid base64, the other is valid base64 of bytes that are not a
                // PDF; each must get an error reply on its own.
                foreach (string bad in new[] { "not base64!", Convert.ToBase64String(Encoding.ASCII.GetBytes("not a pdf")) })
                {
                    ws.Send(print_request(bad));
                    Assert.Equal("error", JsonConvert.DeserializeObject<MessageData>(take(received)).command);
                }
                // A valid print on the same connection must then succeed, so neither bad input
                // broke the connection or the server.
                ws.Send(print_request(Convert.ToBase64String(AppFixture.make_pdf(1))));
                Assert.Equal("success", JsonConvert.DeserializeObject<MessageData>(take(received)).command);
            }
        }

        [Fact]
        public void print_is_refused_from_page_not_allowed()
        {
            // Set in memory only, without Save, and cleared again in finally.
            Properties.Settings.Default.allow_origin = "https://shop.example";
            var received = new BlockingCollection<string>();
            try
            {
                // 許可していないページからの接続はサーバーが切断する
                using (var ws = app.connect(received, "https://other.example"))
                {
                    // Only the server can close this connection, because the test sends nothing on
                    // it.
                    AppFixture.wait(() => !ws.IsAlive, 10);
                }
                using (var ws = app.connect(received, "https://shop.example"))
                {
                    ws.Send(print_request(Convert.ToBase64String(AppFixture.make_pdf(1))));
                    Assert.Equal("success", JsonConvert.DeserializeObject<MessageData>(take(received)).command);
                }
            }
            finally
            {
                Properties.Settings.Default.allow_origin = "";
            }
        }

        [Fact]
        public void log_window_shows_existing_and_new_lines()
        {
            // The click and the lookup run in one UI-thread call, so the log form opened by the
            // handler is already in OpenForms; Single fails if none or several are open.
            Log log = app.ui(() =>
            {
                AppFixture.click(app.find<Button>(app.frm, "btnLog"));
                return Application.OpenForms.OfType<Log>().Single();
            });
            ListBox lst = app.find<ListBox>(log, "lstLog");
            // The startup line shows that lines logged before the window opened are loaded into
            // the list.
            Assert.Contains(app.ui(() => lst.Items.Cast<string>().ToList()), (line) => line.EndsWith("] 通常起動"));

            // Called from the test thread; the next check reads the list on the UI thread and must
            // see the new line.
            AppServer.add_log("ログ表示テスト");
            Assert.Contains(app.ui(() => lst.Items.Cast<string>().ToList()), (line) => line.EndsWith("] ログ表示テスト"));

            app.ui(() => { log.Close(); return 0; });
            // Closing the window must clear the callback, so later add_log calls do not go to the
            // closed list.
            Assert.Null(AppServer.add_log_callback);
        }

        [Fact]
        public void setting_ok_saves_settings()
        {
            frmSetting fs = app.open_setting();
            app.ui(() =>
            {
                app.find<ComboBox>(fs, "cmbPrinter").Text = "PDF";
                app.find<NumericUpDown>(fs, "numScale").Value = 0.5m;
                AppFixture.click(app.find<Button>(fs, "btnOK"));
                return 0;
            });
            // OK hides the form, which is polled from the test thread through ui.
            AppFixture.wait(() => !app.ui(() => fs.Visible), 10);

            // 保存された設定を読み直す（再起動と同じ）
            Properties.Settings.Default.Reload();
            Assert.Equal("PDF", Properties.Settings.Default.printer_name_1);
            Assert.Equal(0.5m, Properties.Settings.Default.pdf_scale);
            // Saving settings must not change the license status text.
            Assert.Equal(trial_text, app.ui(() => app.find<TextBox>(app.frm, "txtMessage").Text));
        }

        [Fact]
        public void licence_activate_and_cancel_are_refused_and_trial_stays()
        {
            frmSetting fs = app.open_setting();
            app.ui(() =>
            {
                app.find<TextBox>(fs, "txtLicenseKey").Text = "TEST-KEY";
                AppFixture.click(app.find<Button>(fs, "btnLicense"));
                return 0;
            });
            // Both the refused activation and the refused cancellation are checked through the
            // balloon text set by the click handlers.
            Assert.Equal("ライセンス認証に失敗しました。", app.balloon_text());
            Assert.False(fs.is_licensed);
            Assert.Equal("", Properties.Settings.Default.license_key);

            app.ui(() => { AppFixture.click(app.find<Button>(fs, "btnLicenseCancel")); return 0; });
            Assert.Equal("ライセンス認証解除に失敗しました。", app.balloon_text());

            app.ui(() => { AppFixture.click(app.find<Button>(fs, "btnOK")); return 0; });
            AppFixture.wait(() => !app.ui(() => fs.Visible), 10);
            // After the form closes, the status text must still show the trial message.
            Assert.Equal(trial_text, app.ui(() => app.find<TextBox>(app.frm, "txtMessage").Text));
        }

        [Fact]
        public void hosts_entry_is_added_once()
        {
            // The hosts file is overwritten with one localhost line, which needs write access to
            // the system directory.
            string hosts_path = Environment.SystemDirectory + @"\drivers\etc\hosts";
            File.WriteAllText(hosts_path, "127.0.0.1 localhost\n");
            frmSetting fs = app.open_setting();
            app.ui(() =>
            {
                AppFixture.click(app.find<Button>(fs, "btnHosts"));
                // The second click must not add another line; Multiline anchors count only lines
                // that are exactly the entry, and Assert.Single requires one such line.
                AppFixture.click(app.find<Button>(fs, "btnHosts"));
                fs.Close();
                return 0;
            });
            Assert.Single(Regex.Matches(File.ReadAllText(hosts_path), @"^127\.0\.0\.1 local\.directprint\.example$", RegexOptions.Multiline));
            Assert.Equal("Hostsファイルを設定しました。", app.balloon_text());
        }

        [Fact]
        public void newer_version_reaches_handler_and_opens_update_dialog()
        {
            // 起動時の確認（ハンドラーなし）で1つ、表示10秒後の AppServer のハンドラーが画面を出してもう1つ
            // （Mono は画面を出すときにウィンドウを作り直すため、その間の Invoke は失敗する）
            AppFixture.wait(() =>
            {
                try
                {
                    return app.ui(() => app.frm.Visible && Application.OpenForms.Cast<Form>().Count((f) => f.Name == "UpdateForm") >= 2);
                }
                catch (InvalidOperationException)
                {
                    // Each failed poll is simply retried until the 40-second limit.
                    return false;
                }
            }, 40);
        }
    }
}
