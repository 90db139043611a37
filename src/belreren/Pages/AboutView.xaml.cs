/*
 * A page that shows the given version after the word "Version" and opens any hyperlink outside the
 * app.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace belreren.Pages
{
    public partial class AboutView : Page
    {
        public AboutView(string version)
        {
            InitializeComponent();
            TbVersion.Text = "Version " + version;
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute is false by default on .NET Core, and starting a URL without it
            // fails.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
