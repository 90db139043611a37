using System.Windows.Controls;
using libthemes.Themes;

namespace belreren.Pages
{
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
            DataContext = MainWindow.ConfigMng.Instance;
            // Only names that Theme.FromName recognises take effect. Any other name is ignored by
            // the setter.
            ThemeBox.ItemsSource = new[] { "red", "orange", "pink", "green", "teal", "blue", "light", "white" };
            ThemeBox.SelectedItem = MainWindow.ConfigMng.Instance.Theme;
            // Settings bound through DataContext are saved when the page leaves the tree.
            Unloaded += (s, e) => MainWindow.ConfigMng.SaveConfig();
        }

        public string ThemeSelectedItem
        {
            get { return ThemeBox.SelectedItem as string; }
            set
            {
                Theme theme = Theme.FromName(value);
                // Unknown names leave the config, the theme and the selection unchanged.
                if (theme == null)
                {
                    return;
                }
                MainWindow.ConfigMng.Instance.Theme = value;
                MainWindow.ConfigMng.SaveConfig();
                StyleManager.SetAppTheme(theme);
                ThemeBox.SelectedItem = value;
            }
        }

        private void ThemeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem in the setter raises SelectionChanged again. This comparison
            // stops the repeat and skips a redundant save on the initial selection.
            if (ThemeBox.SelectedItem is string themeName && themeName != MainWindow.ConfigMng.Instance.Theme)
            {
                ThemeSelectedItem = themeName;
            }
        }
    }
}
