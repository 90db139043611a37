/*
 * Runs the application's main window. The constructor loads settings, creates the file logger,
 * sizes and centers the window and applies a saved theme; once the window has loaded it can check
 * for updates and then shows the library page. Static members reach this window through Instance,
 * so other code can swap the main page, stack overlay pages with a blur behind them, set the title
 * and toolbar, and switch between normal, fullscreen and picture-in-picture views. Menus and bars
 * are shown and hidden by starting storyboards from the window's resources. Window size is saved
 * to settings on closing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using libthemes.Themes;
using Playback;
using belreren.Classes;
using belreren.Config;
using belreren.Helpers;
using belreren.Pages;
using belreren.Pages.Other;

namespace belreren
{
    public partial class MainWindow
    {
        /// <summary>
        /// Window bounds saved before entering fullscreen or PiP. A return to Normal restores
        /// height and width from it, and leaving PiP also restores its position. The constructor
        /// fills it, so it is set before ViewSwitcher first reads it.
        /// </summary>
        private WindowSnapshot _dimensions;

        public MainWindow()
        {
            InitializeComponent();
            // Instance is set before anything else, because the static helpers, including SetPage
            // in the Loaded handler below, all go through it.
            Instance = AppWindow;

            // Settings are loaded first because the logger below needs RoamingDir, and the size,
            // theme and maximized steps read ConfigMng.Instance.
            ConfigMng = new SettingsMng();
            ConfigMng.LoadConfig();
            Log = new FileLogger(ConfigMng.RoamingDir);
            // BlurShow and BlurHide are later begun with no target argument, so their target is
            // fixed to GridBlur here.
            System.Windows.Media.Animation.Storyboard.SetTarget((System.Windows.Media.Animation.Storyboard)FindResource("BlurShow"), GridBlur);
            System.Windows.Media.Animation.Storyboard.SetTarget((System.Windows.Media.Animation.Storyboard)FindResource("BlurHide"), GridBlur);

            AppWindow.Height = ConfigMng.Instance.Height;
            AppWindow.Width = ConfigMng.Instance.Width;

            // A saved theme is applied only when its name is non-empty and does not start with R
            // or r. For example, "orange" is looked up by name, while "red" or an empty name keeps
            // the default styles. FirstOrDefault gives '\0' for an empty string.
            if (ConfigMng.Instance.Theme.FirstOrDefault() != '\0' && char.ToUpperInvariant(ConfigMng.Instance.Theme.FirstOrDefault()) != 'R')
            {
                var theme = libthemes.Themes.Theme.FromName(ConfigMng.Instance.Theme);
                // FromName can return null for a name it does not know, and then the default theme
                // stays in place.
                if (theme != null)
                {
                    StyleManager.SetAppTheme(theme);
                }
            }

            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            CurrentVersion = string.Format($"{version.Major}.{version.Minor}.{version.Build}.{version.Revision} SVN");

            // The title set in XAML is used as a composite format string, so its {0} placeholder
            // is filled with the version text.
            AppWindow.Title = string.Format(AppWindow.Title, CurrentVersion);

            Rect workingArea = SystemParameters.WorkArea;
            // Centers the window in the work area. For example, a work area 1920 wide starting at
            // 0 and a window 1280 wide gives Left = (1920 - 1280) / 2 + 0 = 320.
            AppWindow.Left = ((workingArea.Width - AppWindow.Width) / 2) + workingArea.Left;
            AppWindow.Top = ((workingArea.Height - AppWindow.Height) / 2) + workingArea.Top;

            if (ConfigMng.Instance.IsMaximized)
            {
                AppWindow.WindowState = WindowState.Maximized;
            }

            SearchBoxClearCommand = new RelayCommand(SearchBoxClear);

            // The first snapshot, so a return to Normal before any fullscreen or PiP switch still
            // has bounds to restore.
            _dimensions = new WindowSnapshot { Width = AppWindow.Width, Height = AppWindow.Height, State = AppWindow.WindowState, Left = AppWindow.Left, Top = AppWindow.Top };

            // Work is deferred until Loaded, and the update check is awaited before the library
            // page is set, so the page appears only after the check finishes.
            AppWindow.Loaded += async (s, e) =>
            {
                await DispatcherHelper.InvokeSynchronouslyOnUI( async () =>
                {
                    if (ConfigMng.Instance.AutoUpdate)
                    {
                        await UpdateChecker.CheckForUpdatesAsync();
                    }
                    SetPage(new LibraryPage(true, true));
                }, System.Windows.Threading.DispatcherPriority.Send);
            };
        }

        public static MainWindow Instance { get; set; }
        public static SettingsMng ConfigMng;
        public static FileLogger Log;

        private string CurrentVersion { get; set; }

        public IRelayCommand SearchBoxClearCommand { get; }

        #region Window Events


        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Switching to Normal first means a window closed in PiP or fullscreen saves its
            // normal size. If the window is already Normal, the call only clears the fullscreen
            // and PiP flags.
            ViewSwitcher(ViewState.Normal);
            ConfigMng.Instance.IsMaximized = (AppWindow.WindowState == WindowState.Maximized);
            ConfigMng.Instance.Width = AppWindow.Width;
            ConfigMng.Instance.Height = AppWindow.Height;

            ConfigMng.SaveConfig();
            Log.WriteLog("Shutting down...");
            Thread.Sleep(200);
        }

        /// <summary>
        /// Resources that are not storyboards are ignored. FindResource itself throws if the key is
        /// missing.
        /// </summary>
        private void StartAnimation(string resourceName, FrameworkElement fe)
        {
            if (FindResource(resourceName) is System.Windows.Media.Animation.Storyboard da)
            {
                da.Begin(fe);
            }
        }

        private void HiderGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The overlay click closes the side menu only while the menu is at least partly on
            // screen; a left margin of -200 or less counts as already hidden.
            if (SideMenu.Margin.Left > -200)
            {
                HideSideBar();
            }
        }

        private void SideButton_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The overlay is made visible before its fade-in so it can take the click that closes
            // the menu.
            HiderGrid.Visibility = Visibility.Visible;
            StartAnimation("StartSidebarAnimation", SideMenu);
            StartAnimation("HiderShow", HiderGrid);
        }

        #region Sidebar
        private void HideSideBar()
        {
            StartAnimation("EndSidebarAnimation", SideMenu);
            StartAnimation("FadeOut", HiderGrid);
            // Collapsing the overlay takes it out of hit testing at once.
            HiderGrid.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region SearchBar

        private void HideSearchBar()
        {
            // Clearing the text raises TextChanged when there was text, so the current page's
            // search handler sees an empty query.
            SearchBoxClear();
            StartAnimation("AnimationSearchBarClose", SearchBar);
            StartAnimation("FadeOut", SearchBar);
            StartAnimation("SearchButtonClose", SearchButton);
        }

        public void SearchBoxClear()
        {
            SearchBox.Text = string.Empty;
        }

        private void SearchButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an opacity of exactly 1 counts as open. Any other value, including one partway
            // through an animation, opens the bar.
            if (SearchBar.Opacity != 1)
            {
                StartAnimation("AnimationSearchBarOpen", SearchBar);
                StartAnimation("HiderShow", SearchBar);
                StartAnimation("SearchButtonOpen", SearchButton);
            }
            else if (SearchBar.Opacity != 0)
            {
                HideSearchBar();
            }
        }

        #endregion

        private void MoreButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the right-hand strip. Closing plays RightButtonsShowAnimation and fades out
            // the notification area. Opening shifts the strip left past the page's custom buttons
            // and fades the notification area in.
            if (_rightsidevisible)
            {
                StartAnimation("RightButtonsShowAnimation", RightButtons);

                var fadeOut = (System.Windows.Media.Animation.Storyboard)FindResource("FadeOut");
                // The shared resource is cloned so the Completed handler goes on a copy and does
                // not pile up on the storyboard across clicks.
                var fadeOutCopy = fadeOut.Clone();
                fadeOutCopy.Completed += (s, args) => { NotificationArea.Visibility = Visibility.Collapsed; };
                fadeOutCopy.Begin(NotificationArea);

                _rightsidevisible = false;
            }
            else
            {
                // When the custom area holds exactly one child, the margin is that child's
                // ActualWidth plus 40; e.g. buttons 200 wide give 240. Otherwise, or if the parse
                // fails, the margin is 40.
                double rightMargin = (CustomContent.Children.Count == 1 && double.TryParse(CustomContent.Children[0].GetValue(ActualWidthProperty).ToString(), out var result)) ? result + 40 : 40;
                var marginAnimation = new System.Windows.Media.Animation.ThicknessAnimation(new Thickness(0, 0, rightMargin, 0), TimeSpan.FromMilliseconds(250));
                RightButtons.BeginAnimation(MarginProperty, marginAnimation);

                NotificationArea.Visibility = Visibility.Visible;
                StartAnimation("FadeIn", NotificationArea);

                _rightsidevisible = true;
            }
        }

        /// <summary>
        /// True while the strip is shifted and the notification area is shown.
        /// PageCustomizationSetter resets it to false.
        /// </summary>
        private bool _rightsidevisible;

        #endregion

        /// <summary>
        /// The search handler attached by the previous customization, kept so it can be detached
        /// before the next page's handler is added and old pages stop receiving search text.
        /// </summary>
        private System.Windows.Controls.TextChangedEventHandler _lastHandler;

        /// <summary>
        /// The view most recently applied by ViewSwitcher.
        /// </summary>
        private ViewState _currentState = ViewState.Normal;

        public enum ViewState
        {
            PiP = 0,
            Fullscreen = 1,
            Normal = 2
        }

        /// <summary>
        /// Returns the state actually reached, which is Normal when the requested state was already
        /// active, because a repeated request toggles it off.
        /// </summary>
        public static ViewState SwitchState(ViewState state)
        {
            Instance.ViewSwitcher(state);
            return Instance._currentState;
        }

        public void ViewSwitcher(ViewState state)
        {
            // Requesting the active state again toggles back to Normal.
            if(_currentState == state)
            {
                state = ViewState.Normal;
            }

            // A Normal-to-Normal request skips to the else branch, which only clears the
            // fullscreen and PiP flags.
            if (_currentState != ViewState.Normal || state != ViewState.Normal)
            {
                // A direct switch between Fullscreen and PiP goes through Normal first. Trace for
                // PiP to Fullscreen: the inner call saves the PiP geometry, restores the normal
                // size and sets the current state to Normal. The PiP block below is then skipped,
                // and the Fullscreen case takes its snapshot of the normal window.
                if (_currentState == ViewState.Fullscreen && state == ViewState.PiP || _currentState == ViewState.PiP && state == ViewState.Fullscreen)
                {
                    ViewSwitcher(ViewState.Normal);
                }

                // On leaving PiP, its size and position are stored in settings for next time, and
                // the position saved before PiP is restored.
                if (_currentState == ViewState.PiP)
                {
                    ConfigMng.Instance.PipWidth = AppWindow.Width;
                    ConfigMng.Instance.PipHeight = AppWindow.Height;
                    ConfigMng.Instance.PipLeft = AppWindow.Left;
                    ConfigMng.Instance.PipTop = AppWindow.Top;
                    AppWindow.Top = _dimensions.Top;
                    AppWindow.Left = _dimensions.Left;
                }
                switch (state)
                {
                    case ViewState.Fullscreen:
                        // A snapshot is taken only when the window is not maximized, so a
                        // maximized window keeps the bounds from the earlier snapshot.
                        if (AppWindow.WindowState != WindowState.Maximized)
                        {
                            _dimensions = new WindowSnapshot { Width = AppWindow.Width, Height = AppWindow.Height, State = AppWindow.WindowState, Left = AppWindow.Left, Top = AppWindow.Top };
                        }
                        AppWindow.IsFullscreen = true;
                        break;
                    case ViewState.PiP:
                        _dimensions = new WindowSnapshot { Width = AppWindow.Width, Height = AppWindow.Height, State = AppWindow.WindowState, Left = AppWindow.Left, Top = AppWindow.Top };

                        // The saved PiP position is read before the window is resized.
                        double tempPipLeft = ConfigMng.Instance.PipLeft;
                        double tempPipTop = ConfigMng.Instance.PipTop;

                        if (AppWindow.IsFullscreen)
                        {
                            AppWindow.IsFullscreen = false;
                        }

                        AppWindow.IsPiPChanged = true;
                        AppWindow.MinWidth = 320;
                        AppWindow.Width = ConfigMng.Instance.PipWidth;
                        AppWindow.MinHeight = 180;
                        AppWindow.Height = ConfigMng.Instance.PipHeight;

                        // A non-positive saved coordinate means no usable position, so the window
                        // goes 20 pixels in from the top right of the primary screen; e.g. a
                        // screen 1920 wide and PiP width 480 give Left 1420 and Top 20.
                        if (tempPipLeft <= 0 || tempPipTop <= 0)
                        {
                            tempPipLeft = SystemParameters.PrimaryScreenWidth - (ConfigMng.Instance.PipWidth + 20);
                            tempPipTop = 20;
                        }

                        AppWindow.Left = tempPipLeft;
                        AppWindow.Top = tempPipTop;

                        break;

                    case ViewState.Normal:
                        if (AppWindow.IsFullscreen)
                        {
                            AppWindow.IsFullscreen = false;
                        }
                        if (AppWindow.IsPiPChanged)
                        {
                            AppWindow.IsPiPChanged = false;
                        }
                        AppWindow.MinHeight = 180;
                        AppWindow.MinWidth = 320;
                        // Only the size is restored here; the position is restored in the PiP
                        // block above, and only when leaving PiP.
                        AppWindow.Height = _dimensions.Height;
                        AppWindow.Width = _dimensions.Width;

                        break;
                }

                _currentState = state;
            }
            else
            {
                if (AppWindow.IsPiPChanged)
                {
                    AppWindow.IsPiPChanged = false;
                }
                if (AppWindow.IsFullscreen)
                {
                    AppWindow.IsFullscreen = false;
                }
            }
        }

        #region Custom Methods
        /// <summary>
        /// Each static helper below goes through Instance, so it needs the constructor to have run.
        /// </summary>
        public static string GetSearchBarText()
        {
            return Instance.SearchBox.Text;
        }

        public static void AddPage(Page page)
        {
            Instance.PageCreator(page);
        }

        public static void SetBlurEffect()
        {
            Instance.PageBlurEffect();
        }

        public static void RemovePage()
        {
            Instance.PageRemover();
        }

        public static void RemoveAllPages()
        {
            Instance.PageRemoverFull();
        }

        /// <summary>
        /// After the page is set, the toolbar is reset to a default customization so the previous
        /// page's title, search handler and buttons do not carry over. A customization set before
        /// this call returns is overwritten.
        /// </summary>
        public static void SetPage(FrameworkElement page)
        {
            Instance.PageSetter(page);
            SetPageCustomization(new PageCustomization());
        }

        public static void HideContent()
        {
            // Any exception here, such as Instance not yet being set, is swallowed.
            try
            {
                Instance.BaseGrid.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        public static void ShowContent()
        {
            try
            {
                Instance.BaseGrid.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        public static void SetPageCustomization(PageCustomization custom)
        {
            Instance.PageCustomizationSetter(custom);
        }

        public static void SetTitleCountItems(int count)
        {
            Instance.TitleCountItemsSetter(count);
        }
        #endregion

        #region PageDefinitions
        private void TitleCountItemsSetter(int count)
        {
            // A positive count is appended to the title, e.g. 5 gives "torvizo › 5" with a
            // matching tooltip. Zero or a negative count shows the plain title with no tooltip.
            if(count > 0)
            {
                PageTitle.Text = "torvizo › " + count;
                PageTitle.ToolTip = string.Format("Your Playlist contains:\n• {0} valid items", count);
            }
            else
            {
                PageTitle.Text = "torvizo";
                PageTitle.ToolTip = string.Empty;
            }
            
        }

        private void PageCustomizationSetter(PageCustomization custom)
        {
            // Each new customization also collapses the right-hand strip and hides the
            // notification area.
            StartAnimation("RightButtonsShowAnimation", RightButtons);
            var fadeOut = (System.Windows.Media.Animation.Storyboard)FindResource("FadeOut");

            var fadeOutCopy = fadeOut.Clone();
            fadeOutCopy.Completed += (s, e) => { NotificationArea.Visibility = Visibility.Collapsed; };
            fadeOutCopy.Begin(NotificationArea);

            _rightsidevisible = false;
            PageTitle.Text = custom.MainTitle;


            if (_lastHandler != null)
                SearchBox.TextChanged -= _lastHandler;

            // The search button is shown only when the page supplies a search handler.
            if (custom.SearchBarEvent != null)
            {
                SearchButton.Visibility = Visibility.Visible;
                _lastHandler = custom.SearchBarEvent;
                SearchBox.TextChanged += custom.SearchBarEvent;
            }
            else
            {
                SearchButton.Visibility = Visibility.Collapsed;
            }

            if (custom.Buttons != null)
            {
                // The custom area is always emptied, and then holds at most the one Buttons
                // element, with its width matched to the element's Width.
                CustomContent.Children.RemoveRange(0, CustomContent.Children.Count);
                CustomContent.Width = custom.Buttons.Width;
                CustomContent.Children.Add(custom.Buttons);
            }
            else
            {
                CustomContent.Children.RemoveRange(0, CustomContent.Children.Count);
            }
        }

        private void PageSetter(FrameworkElement page)
        {
            // The current content fades out, the new page is swapped in when the fade completes,
            // and then it fades in.
            var fadeOut = (System.Windows.Media.Animation.Storyboard)FindResource("FadeOut");
            var fadeOutCopy = fadeOut.Clone();
            fadeOutCopy.Completed += (s, e) =>
            {
                // Clearing the content first makes the property really change when the same
                // element is set again.
                if (ActiveContent.Content == page)
                {
                    ActiveContent.Content = null;
                }
                ActiveContent.Content = page;
                StartAnimation("FadeIn", ActiveContent);
            };
            fadeOutCopy.Begin(ActiveContent);
        }

        private void PageCreator(Page page)
        {
            // The overlay page is wrapped in a transparent frame spanning two grid rows. It starts
            // at opacity 0 so it does not flash before HiderShow fades it in.
            var frame = new Frame() { Opacity = 0, Content = page };
            frame.Background = System.Windows.Media.Brushes.Transparent;
            Grid.SetRowSpan(frame, 2);

            var hider = FindResource("HiderShow") as System.Windows.Media.Animation.Storyboard;
            var blurShow = (System.Windows.Media.Animation.Storyboard)FindResource("BlurShow");
            // The blur behind the overlay and the dimming overlay start before the frame is added
            // on top.
            blurShow?.Begin();
            HiderGrid.Visibility = Visibility.Visible;

            StartAnimation("HiderShow", HiderGrid);

            ContentOnTop.Children.Add(frame);
            hider?.Begin(frame);
        }

        private void PageBlurEffect()
        {
            var blurShow = (System.Windows.Media.Animation.Storyboard)FindResource("BlurShow");
            blurShow?.Begin();
        }

        private void PageRemoverFull()
        {
            // Starts removal of the topmost overlay, then removes every child of ContentOnTop
            // except index 0, the base content that removal never touches.
            for (int i = 0; i < ContentOnTop.Children.Count; i++)
            {
                PageRemover();
            }
            ContentOnTop.Children.RemoveRange(1, ContentOnTop.Children.Count - 1);
        }

        private void PageRemover()
        {
            // With fewer than two children there is no overlay above the base content, so nothing
            // is removed.
            if (ContentOnTop.Children.Count < 2)
            {
                return;
            }
            HiderGrid.Visibility = Visibility.Collapsed;
            StartAnimation("FadeOut", HiderGrid);

            System.Windows.Media.Animation.Storyboard fadeOut;
            var element = ContentOnTop.Children[ContentOnTop.Children.Count - 1] as FrameworkElement;
            if (element != null && (fadeOut = FindResource("FadeOut") as System.Windows.Media.Animation.Storyboard) != null)
            {
                var fadeOutCopy = fadeOut.Clone();
                var blurHide = (System.Windows.Media.Animation.Storyboard)FindResource("BlurHide");
                blurHide.Begin();
                // The element stays in the tree until its fade-out completes and only then is
                // removed. The blur fades out at the same time.
                fadeOutCopy.Completed += (s, e) => FinishedRemove(element);
                fadeOutCopy.Begin(element);
            }
        }

        private void FinishedRemove(UIElement element)
        {
            ContentOnTop.Children.Remove(element);
        }
        #endregion

        #region Button Events

        private void ThemeSwitch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Moves to the next theme, chosen by the first letter of the current theme name:
            // white, red, orange, pink, green, teal, blue, light, then back to white. "light" and
            // any unknown letter fall to the default, white. The choice is made on a background
            // task and the UI work is sent back to the dispatcher.
            Task.Run(async () =>
            {
                string themeName;
                Theme theme;
                switch (char.ToUpperInvariant(ConfigMng.Instance.Theme.FirstOrDefault()))
                {
                    case 'W':
                        themeName = "red";
                        theme = ThemesStyle.Red;
                        break;

                    case 'R':
                        themeName = "orange";
                        theme = ThemesStyle.Orange;
                        break;

                    case 'O':
                        themeName = "pink";
                        theme = ThemesStyle.Pink;

                        break;

                    case 'P':
                        themeName = "green";
                        theme = ThemesStyle.Green;

                        break;

                    case 'G':
                        themeName = "teal";
                        theme = ThemesStyle.Teal;
                        break;

                    case 'T':
                        themeName = "blue";
                        theme = ThemesStyle.Blue;
                        break;

                    case 'B':
                        themeName = "light";
                        theme = ThemesStyle.Light;
                        break;

                    default:
                        themeName = "white";
                        theme = ThemesStyle.White;
                        break;
                }



                await DispatcherHelper.InvokeSynchronouslyOnUI(async () =>
                {
                    // While the settings page is open, the new name goes only to that page's
                    // ThemeSelectedItem property, and the theme is not applied here.
                    if (ActiveContent.Content is SettingsPage settings)
                    {
                        settings.ThemeSelectedItem = themeName;
                    }
                    else
                    {
                        ConfigMng.Instance.Theme = themeName;
                        // Otherwise the name is saved, and a please-wait overlay with its cancel
                        // button hidden covers the window while the styles change, for at least
                        // 500 ms, before it is removed.
                        var pleaseWait = new PleaseWait() { CancelButton = { Visibility = Visibility.Hidden } };
                        AddPage(pleaseWait);
                        StyleManager.SetAppTheme(theme);
                        await Task.Delay(500);
                        pleaseWait.IsArcsActive = false;
                        RemovePage();
                    }


                    InvalidateVisual();


                }, System.Windows.Threading.DispatcherPriority.Background);
            });
        }


        private void Logo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a web address through the shell so the default browser handles it.
            Process.Start(new ProcessStartInfo("https://media-portal.example") { UseShellExecute = true });
        }

        #region Sidebar

        private void AboutSideBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each side-menu entry sets its page, closes the side menu and the search bar, and
            // marks itself selected by showing only its own indicator.
            SetPage(new AboutView(CurrentVersion));
            HideSideBar();
            HideSearchBar();
            LibrarySelected.Opacity = 0;
            SettingsSelected.Opacity = 0;
            AboutSelected.Opacity = 1;
        }

        private void SettingsSideBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPage(new SettingsPage());
            HideSideBar();
            HideSearchBar();
            LibrarySelected.Opacity = 0;
            AboutSelected.Opacity = 0;
            SettingsSelected.Opacity = 1;
        }

        public void SetLibrary()
        {
            SetPage(new LibraryPage(false, true));
            HideSideBar();
            HideSearchBar();
            LibrarySelected.Opacity = 1;
            AboutSelected.Opacity = 0;
            SettingsSelected.Opacity = 0;
        }

        private void LibrarySidebar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetLibrary();
        }

        private void PlayerSidebar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The library page is set only if it is not already selected. The player page is then
            // stacked on top of it as an overlay through AddPage.
            if (LibrarySelected.Opacity < 1)
            {
                SetPage(new LibraryPage(false, true));
            }
            HideSideBar();

            LibrarySelected.Opacity = 1;
            AboutSelected.Opacity = 0;
            SettingsSelected.Opacity = 0;
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            AddPage(new PlayerPage(null, null));
        }
        #endregion
        #endregion
        #region Windows State Manager

        /// <summary>
        /// Passes false to the shared shell helper to turn the screen saver off; EnableScreenSaver
        /// passes true.
        /// </summary>
        public static void DisableScreenSaver()
        {
            libthemes.Shells.SysCommands.ToogleScreenSaver(false);
        }

        public static void EnableScreenSaver()
        {
            libthemes.Shells.SysCommands.ToogleScreenSaver(true);
        }
        #endregion

        /// <summary>
        /// Holder for the window bounds and state that ViewSwitcher captures before a view change.
        /// </summary>
        internal sealed class WindowSnapshot
        {
            public double Width { get; set; }

            public double Height { get; set; }

            public WindowState State { get; set; }

            public double Left { get; set; }

            public double Top { get; set; }
        }
    }
}
