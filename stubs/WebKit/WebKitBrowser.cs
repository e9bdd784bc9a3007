// Stand-in for WebKit.NET's WebKitBrowser control (WebKitBrowser.dll), a Windows-only renderer.
// It renders no page: its text is the address it was sent to, then the last script it was given.
using System.Windows.Forms;

namespace WebKit
{
    public class WebKitBrowser : Label
    {
        public object ObjectForScripting { get; set; }

        public void Navigate(string url)
        {
            Text = url;
        }

        public string StringByEvaluatingJavaScriptFromString(string script)
        {
            Text = script;
            return null;
        }
    }
}
