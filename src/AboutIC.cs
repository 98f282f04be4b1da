using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace GIF2SOL
{
    /// <summary>
    /// The About dialog: name, version and homepage link.
    /// </summary>
    public class AboutIC : Form
    {
        // Placeholder: the real homepage address is not known.
        private const string HomePage = "https://example.com/";

        public AboutIC()
        {
            Text = "About ImgConvert";
            Label info = new Label();
            info.Text = "GIF2SOL - Image Convert\nVersion " + Assembly.GetExecutingAssembly().GetName().Version;
            info.Dock = DockStyle.Top;
            info.Height = 40;
            LinkLabel link = new LinkLabel();
            link.Text = HomePage;
            link.Dock = DockStyle.Top;
            link.LinkClicked += (sender, e) => Process.Start(HomePage);
            Controls.Add(link);
            Controls.Add(info);
            Height = 120;
        }
    }
}
