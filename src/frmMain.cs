/*
 * Hosts a WebKit browser filling the whole window, hands the page a myClass bound to that same
 * browser, and then opens the page named by the url app setting.
 */
using System.Configuration;
using System.Windows.Forms;
namespace WindowsClient
{
    public class frmMain : Form
    {
        WebKit.WebKitBrowser webKitBrowser;

        public frmMain()
        {
            webKitBrowser = new WebKit.WebKitBrowser();
            webKitBrowser.Dock = DockStyle.Fill;
            // The page reaches myClass as window.external.
            webKitBrowser.ObjectForScripting = new myClass(webKitBrowser);
            Controls.Add(webKitBrowser);
            webKitBrowser.Navigate(ConfigurationManager.AppSettings["url"]);
        }
    }
}
