// 代用: AutoUpdater.NET（src/ が使うメンバーのみ）。更新サーバーの XML（item/version, item/url）を読み、
// 新しい版があれば更新ダイアログを出すか、更新ファイル（ここではシェルスクリプト）をダウンロードして起動する。
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }
        public string CurrentVersion { get; set; }
        public string DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public static string InstallationPath;
        public static string AppTitle;

        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);
        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        // Mono の TLS は最初の接続が別スレッドと重なると証明書の検証に失敗し続けるため、確認は呼び出したスレッドで行い、
        // 結果は呼び出し元の処理が済んでから画面のスレッドに返す
        public static void Start(string url, Assembly assembly)
        {
            var args = new UpdateInfoEventArgs();
            try
            {
                XElement item = XDocument.Parse(new WebClient().DownloadString(url)).Root;
                args.CurrentVersion = (string)item.Element("version");
                args.DownloadURL = (string)item.Element("url");
                args.IsUpdateAvailable = new Version(args.CurrentVersion) > assembly.GetName().Version;
            }
            catch (Exception)
            {
                // 確認できないときは更新なし
            }
            SynchronizationContext.Current.Post((state) =>
            {
                if (CheckForUpdateEvent != null)
                {
                    CheckForUpdateEvent(args);
                }
                else if (args.IsUpdateAvailable)
                {
                    ShowUpdateForm(args);
                }
            }, null);
        }

        public static void ShowUpdateForm(UpdateInfoEventArgs args)
        {
            var form = new Form { Name = "UpdateForm", Text = AppTitle + " 更新", Width = 360, Height = 140 };
            var label = new Label { Text = "新しいバージョン " + args.CurrentVersion + " があります。更新しますか？", Left = 12, Top = 12, Width = 320 };
            var update = new Button { Text = "更新", Left = 160, Top = 56 };
            var later = new Button { Text = "後で", Left = 250, Top = 56 };
            update.Click += (s, e) =>
            {
                if (DownloadUpdate(args))
                {
                    Application.Exit();
                }
            };
            later.Click += (s, e) => form.Close();
            form.Controls.AddRange(new Control[] { label, update, later });
            // Shown modeless and returns at once, unlike AutoUpdater.NET, whose ShowUpdateForm
            // waits on a modal dialog.
            form.Show();
        }

        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            try
            {
                string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
                new WebClient().DownloadFile(args.DownloadURL, file);
                // Runs the download through /bin/sh with no progress dialog, unlike
                // AutoUpdater.NET, which shows a download dialog and then starts the installer
                // itself.
                Process.Start("/bin/sh", "\"" + file + "\"");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AppTitle);
                return false;
            }
        }
    }
}
