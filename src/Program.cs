/*
 * Starts a single-instance WinForms client that opens its main form only when running with
 * administrator rights, and otherwise relaunches itself through the shell's runas verb. myClass is
 * COM-visible so script in an embedded WebKit browser can call it. Its Upload method posts one
 * form field plus a user-chosen file through VelvenoHttpClass and returns the response text. Its
 * Download method saves a URL to a path and reports progress back to the same browser.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
namespace WindowsClient
{
    [System.Runtime.InteropServices.ComVisible(true)]
    class myClass
    {
        WebKit.WebKitBrowser webKitBrowser;

        public myClass(WebKit.WebKitBrowser webkit)
        {
            this.webKitBrowser = webkit;
        }

        public void Test()
        {
            MessageBox.Show("alert:test");
        }

        public string Upload(string url, string key, string value)
        {
            OpenFileDialog file = new OpenFileDialog();
            // Cancelling the dialog returns an empty string and sends no request.
            if (file.ShowDialog() != DialogResult.OK)
            {
                return "";
            }
            // The constructor already opens the request body, so the field, then the file, then
            // GetResponse must follow in this order; GetResponse writes the closing boundary
            // before sending.
            VelvenoHttpClass http = new VelvenoHttpClass(url);
            http.AddParam(key, value);
            http.AddParam(file);
            using (System.IO.StreamReader reader = new System.IO.StreamReader(http.GetResponse().GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public string Download(string url, string path)
        {
            return new VelvenoHttpClass().HttpDownloadFile(url, path, webKitBrowser);
        }
    }
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // A second instance shows a notice and exits before any window or elevation prompt
            // appears.
            if (VelvenoCommon.IsExeRunning())
            {
                MessageBox.Show("系统已经运行!", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Environment.Exit(0);
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);

            if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                // 当前处于管理员权限运行
                Application.Run(new frmMain());
            }

            else
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                // UseShellExecute 属性指示是否使用操作系统外壳程序启动进程。    
                startInfo.UseShellExecute = true;
                // 获取或设置包含进程的工作目录完整路径的值。
                startInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                startInfo.FileName = Application.ExecutablePath;
                // 设置启动动作,确保以管理员权限启动
                startInfo.Verb = "runas";
                // If the elevation prompt is refused or the launch fails, Main returns and nothing
                // runs; on success this unelevated instance ends and the elevated copy takes over.
                try
                {
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch
                {
                    return;
                }
                Application.Exit();

            }
        }
    }
}
