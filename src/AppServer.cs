/*
 * Runs a tray-resident Windows Forms app that hosts a WebSocket server on the loopback address and
 * prints PDFs sent to it by allowed web pages. On load it may start auto-update, then calls
 * setup_server. setup_server reads the decrypted license, starts the server through
 * setup_server_start and sets _is_licensed from the expiration check; if every attempt fails, the
 * app falls back to a trial status. Socket events arrive on server threads and are passed to the
 * form through the static frm reference, which must be set before any logging or session handling.
 * The settings dialog can update or cancel the license and then start the server.
 */
using SuperSocket.SocketBase.Protocol;
using SuperSocket.SocketBase;
using SuperSocket.WebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Drawing;
using PdfiumViewer;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Web;
using System.Timers;
using SuperSocket.SocketBase.Config;
using CloseReason = SuperSocket.SocketBase.CloseReason;

namespace invoice_directprint
{
    public partial class AppServer : Form
    {
        /// <summary>
        /// UI states passed to set_ui_status. Init, Running and LicenseNeed set the message text
        /// and both signal images; the other six show a five-second tray balloon, and some of them
        /// also change the message.
        /// </summary>
        private enum EnmUiStatus
        {
            Init,
            Running,
            LicenseNeed,
            LicenseUpdated,
            LicenseUpdate_Failed,
            LicenseCanceled,
            LicenseCancel_Failed,
            SettingHosts,
            LicenseExpireSoon,
        }

        public static readonly string client_version_url = "https://updates.example/directprint/release/client_version.xml";

        /// <summary>
        /// Open sessions keyed by SessionID. They are added on connect and removed on close, each
        /// under a lock on this dictionary, because those handlers run on socket threads.
        /// </summary>
        public Dictionary<string, WebSocketSession> session_ary = new Dictionary<string, WebSocketSession>();

        /// <summary>
        /// Shared buffer of formatted log lines, capped at 1000 entries by add_log.
        /// </summary>
        public static List<string> log_ary = new List<string>();

        /// <summary>
        /// The single form instance, set in AppServer_Load; the static socket handlers and add_log
        /// depend on it.
        /// </summary>
        public static AppServer frm;

        private WebSocketServer server_ssl;

        public delegate void add_log_delegate(string log);
        /// <summary>
        /// Optional sink for new log lines; add_log calls it on the form's UI thread.
        /// </summary>
        public static add_log_delegate add_log_callback;

        private delegate void print_delegate(string printer_name, WebSocketSession session, Stream stream, PdfData pdf_data);

        private PdfDocument _pdfDoc;
        private int _page;

        /// <summary>
        /// Handed to each PrintProcPdf and to the settings dialog. It is set from the expiration
        /// check and from the license update and cancel callbacks.
        /// </summary>
        private bool _is_licensed = false;


        public AppServer()
        {
            InitializeComponent();
        }

        private void AppServer_Load(object sender, EventArgs e)
        {
            // frm is assigned before anything logs, because add_log calls frm.Invoke whenever a
            // callback is registered.
            frm = this;

            // インストールパスを設定
            DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory);
            if(di.Parent != null)
            {
                // The updater installs into the parent of the working directory; if that directory
                // is a root it has no parent, and the updater's default is kept.
                AutoUpdaterDotNET.AutoUpdater.InstallationPath = di.Parent.FullName;
            }

            if (Properties.Settings.Default.do_autoupdate == true)
            {
                AutoUpdaterDotNET.AutoUpdater.Start(client_version_url, Assembly.GetExecutingAssembly());
            }

            // バージョン取得
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            Text = "送り状自動印刷 "+v.ToString();

            // Settings.Upgrade copies user settings from a previous application version; the saved
            // IsUpgrade flag makes this run only once.
            if (!Properties.Settings.Default.IsUpgrade)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.IsUpgrade = true;
                Properties.Settings.Default.Save();
            }

            List<string> param_ary = new List<string>(Environment.GetCommandLineArgs());

            // PCログオン時（スタートアップ）
            if (param_ary.Count >= 2 && param_ary.Contains("-startup"))
            {
                add_log("スタートアップ起動");

                // 6回リトライする
                int retry = 6;

                // A Forms timer ticks on the UI thread, so setup_server can touch the controls
                // directly.
                System.Windows.Forms.Timer tm = new System.Windows.Forms.Timer();
                tm.Interval = 10*1000;  // 10secおき
                tm.Tick += (tm_s, tm_e) =>
                {
                    // Stopped on every tick so that a successful attempt ends the loop; only the
                    // failure path starts the timer again.
                    tm.Stop();

                    try
                    {
                        setup_server();
                    }
                    catch (Exception)
                    {
                        // リトライ回数以内ならまだ継続
                        if (--retry >= 0)
                        {
                            tm.Start();
                            return;
                        }

                        set_ui_status(EnmUiStatus.LicenseNeed);
                    }
                };
                tm.Start();
            }
            // 通常起動時
            else
            {
                add_log("通常起動");

                try
                {
                    setup_server();
                }
                catch (Exception)
                {
                    // Any startup failure, including a port already in use, is shown as trial mode
                    // rather than ending the app.
                    set_ui_status(EnmUiStatus.LicenseNeed);
                }
            }
        }

        /// <summary>
        /// Maps each state to message text, signal images and/or a 5000 ms tray balloon, and logs
        /// the state name.
        /// </summary>
        private void set_ui_status(EnmUiStatus status)
        {
            switch (status)
            {
                case EnmUiStatus.Init:
                    {
                        txtMessage.Text = "ライセンス認証を行ってください。";
                        pictGreen.Image = Properties.Resources.signal_green_off;
                        pictRed.Image = Properties.Resources.signal_red_on;
                        add_log("UI:Init");
                    }
                    break;
                case EnmUiStatus.Running:
                    {
                        txtMessage.Text = "開始しました。";
                        pictGreen.Image = Properties.Resources.signal_green_on;
                        pictRed.Image = Properties.Resources.signal_red_off;
                        add_log("UI:Running");
                    }
                    break;
                case EnmUiStatus.LicenseNeed:
                    {
                        txtMessage.Text = "試用中です。印刷時に透かしが表示されます。";
                        pictGreen.Image = Properties.Resources.signal_green_on;
                        pictRed.Image = Properties.Resources.signal_red_off;
                        add_log("UI:LicenseNeed");
                    }
                    break;
                case EnmUiStatus.LicenseUpdated:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "ライセンス認証を行いました。";
                        notifyIcon1.ShowBalloonTip(5000);
                        txtMessage.Text = "開始しました。";
                        add_log("UI:LicenseUpdated");
                    }
                    break;
                case EnmUiStatus.LicenseUpdate_Failed:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "ライセンス認証に失敗しました。";
                        notifyIcon1.ShowBalloonTip(5000);
                        add_log("UI:LicenseUpdate_Failed");
                    }
                    break;
                case EnmUiStatus.LicenseCanceled:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "ライセンス認証解除を行いました。";
                        notifyIcon1.ShowBalloonTip(5000);
                        txtMessage.Text = "試用中です。印刷時にウォーターマークが表示されます。";
                        add_log("UI:LicenseCanceled");
                    }
                    break;
                case EnmUiStatus.LicenseCancel_Failed:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "ライセンス認証解除に失敗しました。";
                        notifyIcon1.ShowBalloonTip(5000);
                        add_log("UI:LicenseCancel_Failed");
                    }
                    break;
                case EnmUiStatus.SettingHosts:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "Hostsファイルを設定しました。";
                        notifyIcon1.ShowBalloonTip(5000);
                        add_log("UI:SettingHosts");
                    }
                    break;
                case EnmUiStatus.LicenseExpireSoon:
                    {
                        notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                        notifyIcon1.BalloonTipTitle = "送り状自動印刷";
                        notifyIcon1.BalloonTipText = "ライセンス認証期限が間近です。\nインターネットに接続しライセンス認証を行ってください。";
                        notifyIcon1.ShowBalloonTip(5000);
                        add_log("UI:LicenseExpireSoon");
                    }
                    break;
            }
        }
        private void setup_server()
        {
            // Both signals are switched off first, so neither is lit while the license is read and
            // the server starts.
            pictGreen.Image = Properties.Resources.signal_green_off;
            pictRed.Image = Properties.Resources.signal_red_off;

            // ライセンス証明書取得エラー時は2回リトライする
            for (int i = 0; i < 3; i++)
            {
                License license = new License();
                try
                {
                    LicenseInfo info = license.get_decrypted_license_info();

                    var serverConfig = get_server_config(Properties.Settings.Default.port);
                    // setup_server_start replaces server_ssl through ref, stopping any server left
                    // over from an earlier attempt.
                    setup_server_start(ref server_ssl, serverConfig);

                    // 一時ファイルに作成したcertファイルを削除
                    if (File.Exists(info.cert_file_path))
                    {
                        File.Delete(info.cert_file_path);
                    }

                    // setup_server_start has already shown Running. An expired license overrides
                    // that with LicenseNeed while the server keeps running, so requests are still
                    // accepted but handled with _is_licensed false.
                    if (license.check_license_expiration(info.expiration_date))
                    {
                        set_ui_status(EnmUiStatus.Running);

                        _is_licensed = true;
                    }
                    else
                    {
                        set_ui_status(EnmUiStatus.LicenseNeed);

                        _is_licensed = false;
                    }
                }
                catch (Exception)
                {
                    if (i < 2)
                    {
                        license.reflesh_cert(Properties.Settings.Default.license_key);
                        continue;
                    }

                    stop_server(server_ssl);
                    throw;
                }
                // Reached only on success, which ends the retries.
                break;
            }
        }
        private ServerConfig get_server_config(int port)
        {
            var serverConfig = new ServerConfig
            {
                Port = port,
                Ip = "127.0.0.1",
                MaxConnectionNumber = 100,
                Mode = SocketMode.Tcp,
                Name = "SuperSocket.WebSocket Sample Server",
                MaxRequestLength = (1024 * 1024 * 10),
            };

            return serverConfig;
        }
        /// <summary>
        /// Builds a new server with a default RootConfig, wires the three session handlers and
        /// starts it.
        /// </summary>
        private void setup_server_start(ref WebSocketServer server, ServerConfig serverConfig)
        {
            RootConfig rootConfig = new RootConfig();

            // リトライ時は前に開始したサーバーを止めてから作り直す
            stop_server(server);

            server = new WebSocketServer();
            server.Setup(rootConfig, serverConfig);

            server.NewSessionConnected += HandleServerNewSessionConnected;
            server.NewMessageReceived += HandleServerNewMessageReceived;
            server.SessionClosed += HandleServerSessionClosed;

            // ポート使用中などで開始できない場合はエラー
            if (!server.Start())
            {
                throw new Exception("サーバーを開始できません。ポート:" + serverConfig.Port);
            }
            add_log("サーバー開始");

            set_ui_status(EnmUiStatus.Running);
        }

        // 開始しているサーバーを止める
        private void stop_server(WebSocketServer server)
        {
            // Only a running server is stopped; null or non-running servers are ignored, so this
            // can be called before any server exists.
            if (server != null && server.State == ServerState.Running)
            {
                server.Stop();
                add_log("サーバー停止");
            }
        }

        /// <summary>
        /// Prefixes the time, appends the line to log_ary, drops the oldest entry once the buffer
        /// is over 1000, and forwards the line to add_log_callback on the UI thread.
        /// </summary>
        public static void add_log(string time, string log)
        {
            // 現在時間を付与
            log = "[" + time + "] " + log;
            log_ary.Add(log);
            // 過去ログは1000件まで保持
            if(log_ary.Count > 1000)
            {
                // After an add that brings the count to 1001, index 0 is removed, which leaves
                // 1000 entries.
                log_ary.RemoveAt(0);
            }

            if (add_log_callback != null)
            {
                // フォームの表示スレッドから実行する
                frm.Invoke(new MethodInvoker(() =>
                {
                    add_log_callback(log);
                }));
            }
        }

        public static void add_log(string log)
        {
            // The timestamp uses the format yyyy/MM/dd HH:mm:ss.
            add_log(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), log);
        }

        /// <summary>
        /// Runs on a socket thread, so logging goes through frm.Invoke.
        /// </summary>
        private static void HandleServerNewSessionConnected(WebSocketSession session)
        {
            // 許可していないWebページ（オリジン）からの接続は切断する
            if (!string.IsNullOrEmpty(session.Origin) && !Properties.Settings.Default.allow_origin.Split(' ').Contains(session.Origin))
            {
                session.Close();
                frm.Invoke(new MethodInvoker(() =>
                {
                    add_log("接続拒否:" + session.Origin);
                }));
                return;
            }

            lock (frm.session_ary)
            {
                frm.session_ary.Add(session.SessionID, session);
            }
            frm.Invoke(new MethodInvoker(() =>
            {
                add_log(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "接続");
            }));
        }

        private static void HandleServerNewMessageReceived(WebSocketSession session, string message)
        {
            // The whole message is handled on the UI thread through Invoke, so the socket thread
            // waits until printing returns.
            frm.Invoke(new MethodInvoker(() =>
            {
                var message_data = JsonConvert.DeserializeObject<MessageData>(message);

                // Only the print_ehiden3 command is acted on; other commands are ignored without a
                // reply.
                if(message_data.command == "print_ehiden3")
                {
                    try
                    {
                        add_log("print_start");

                        // The message field holds a nested JSON PdfData whose pdf_data is the PDF
                        // in Base64, decoded here in full.
                        PdfData pdf_data = JsonConvert.DeserializeObject<PdfData>(message_data.message);
                        var pdf_byte = Convert.FromBase64String(pdf_data.pdf_data);

                        // Printer, scale and offsets come from user settings; the license flag is
                        // read from the form when each request arrives.
                        PrintProc pp = new PrintProcPdf(Properties.Settings.Default.printer_name_1, session, frm._is_licensed);
                        pp.scale = Properties.Settings.Default.pdf_scale;
                        pp.top = Properties.Settings.Default.pdf_top;
                        pp.left = Properties.Settings.Default.pdf_left;
                        // The memory stream is disposed as soon as print returns.
                        using (Stream stream = new MemoryStream(pdf_byte))
                        {
                            // 印刷要求
                            pp.print(stream, pdf_data);
                        }
                    }
                    catch (Exception ex)
                    {
                        // エラー
                        var result = JsonConvert.SerializeObject(new MessageData
                        {
                            command = "error",
                            message = ex.ToString(),
                        });

                        session.Send(result);
                        add_log("error:print_finished");
                        return;
                    }
                }
            }));
        }
        private static void HandleServerSessionClosed(WebSocketSession session, CloseReason e)
        {
            if(frm != null)
            {
                // Removes the session under the same lock used on connect; Dictionary.Remove
                // ignores a key that is not present.
                lock (frm.session_ary)
                {
                    frm.session_ary.Remove(session.SessionID);
                }

                frm.Invoke(new MethodInvoker(() =>
                {
                }));
            }
        }

        /// <summary>
        /// Opens the settings dialog with callbacks that run license operations and report their
        /// results through set_ui_status.
        /// </summary>
        private void btnMenu_Click(object sender, EventArgs e)
        {
            add_log("設定画面");

            frmSetting fs = new frmSetting();
            fs.is_licensed = _is_licensed;
            // On a successful check the certificate is refreshed and _is_licensed is set true; the
            // callback returns the check result either way.
            fs.check_license_callback = (string license_key) =>
            {
                License license = new License();
                bool ret = license.check_license(license_key);
                if(ret)
                {
                    license.reflesh_cert(license_key);

                    set_ui_status(EnmUiStatus.LicenseUpdated);
                    this._is_licensed = true;

                    return ret;
                }
                else
                {
                    set_ui_status(EnmUiStatus.LicenseUpdate_Failed);
                }

                return ret;
            };
            // On a successful cancellation the certificate is deleted and _is_licensed is cleared.
            fs.cancel_license_callback = (string license_key) =>
            {
                License license = new License();
                bool ret = license.cancel_license(license_key);
                if (ret)
                {
                    license.delete_cert();

                    set_ui_status(EnmUiStatus.LicenseCanceled);
                    this._is_licensed = false;

                    return ret;
                }
                else
                {
                    set_ui_status(EnmUiStatus.LicenseCancel_Failed);
                }

                return ret;
            };
            fs.setting_hosts_callback = () =>
            {
                set_ui_status(EnmUiStatus.SettingHosts);
            };

            // The dialog's final is_licensed value is used only when the result is OK.
            if (fs.ShowDialog() == DialogResult.OK)
            {
                // ライセンスしている場合はサーバー立ち上げを開始
                if (fs.is_licensed == true)
                {
                    try
                    {
                        // A server that is already running is kept rather than restarted.
                        if (server_ssl == null || server_ssl.State != ServerState.Running)
                        {
                            setup_server();
                        }
                    }
                    catch (Exception)
                    {
                        set_ui_status(EnmUiStatus.LicenseNeed);
                    }
                }
                // ライセンスしていない場合はライセンス促す
                else
                {
                    set_ui_status(EnmUiStatus.LicenseNeed);
                }
            }
        }

        /// <summary>
        /// Opens a new log window on each click.
        /// </summary>
        private void btnLog_Click(object sender, EventArgs e)
        {
            Log frmlog = new Log();
            frmlog.Show();
        }

        /// <summary>
        /// Minimizing hides the form; because ShowInTaskbar starts false, only the tray icon
        /// remains.
        /// </summary>
        private void AppServer_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Visible = false;
            }
        }

        /// <summary>
        /// Restores the window from the tray and, from then on, shows it in the taskbar.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            Visible = true;
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;
        }

        private void AppServer_Shown(object sender, EventArgs e)
        {
            // 最小化して開始
            WindowState = FormWindowState.Minimized;
            Visible = false;

            if (Properties.Settings.Default.do_autoupdate == true)
            {
                // One-shot timer with AutoReset false; SynchronizingObject makes Elapsed run on
                // the form's thread, 10 seconds after the form is shown.
                System.Timers.Timer t = new System.Timers.Timer();
                t.Interval = 10 * 1000;
                t.SynchronizingObject = this;
                t.AutoReset = false;
                t.Elapsed += (t_s, t_e) =>
                {
                    // 自動更新開始
                    AutoUpdaterDotNET.AutoUpdater.AppTitle = "送り状自動印刷";
                    AutoUpdaterDotNET.AutoUpdater.CheckForUpdateEvent += AutoUpdater_CheckForUpdateEvent;
                    AutoUpdaterDotNET.AutoUpdater.Start(client_version_url, Assembly.GetExecutingAssembly());
                };
                t.Start();
            }
        }

        private void AutoUpdater_CheckForUpdateEvent(AutoUpdaterDotNET.UpdateInfoEventArgs args)
        {
            // The handler unsubscribes itself first, so it handles only the result of this one
            // check.
            AutoUpdaterDotNET.AutoUpdater.CheckForUpdateEvent -= AutoUpdater_CheckForUpdateEvent;
            if (args.IsUpdateAvailable)
            {
                // ダイアログを表示して更新を促す場合は画面を表示する
                if (Properties.Settings.Default.show_autoupdate_dialog == true)
                {
                    Visible = true;
                    WindowState = FormWindowState.Normal;
                    ShowInTaskbar = true;

                    AutoUpdaterDotNET.AutoUpdater.ShowUpdateForm(args);
                }
                // 自動的にアップデートを開始
                else
                {
                    // Otherwise the update downloads silently, and the app exits when
                    // DownloadUpdate returns true.
                    if (AutoUpdaterDotNET.AutoUpdater.DownloadUpdate(args))
                    {
                        Application.Exit();
                    }
                }
            }
        }
    }
}
