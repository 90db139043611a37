namespace Playback {
    public sealed partial class PlayerPage : System.Windows.Controls.Page, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        private void OnPageSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            double width = e.NewSize.Width;
            ButtonPanel.Margin = width < 770d ? new System.Windows.Thickness(0d, 0d, width / 10d, 10d) : new System.Windows.Thickness(0d, 0d, 0d, 10d);
            FullscreenButton.Visibility = width < 640d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            MuteButton.Visibility = width < 555d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            PlaylistButton.Visibility = width < 475d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            AspectButton.Visibility = width < 395d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            SubtitleButton.Visibility = width < 305d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            ToggleButton.Visibility = width < 580d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            VolumeSlider.Visibility = width < 480d ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        ~PlayerPage() {
            if (!isShutDown) {
                ShutdownPlayer();
            }
        }
        private void OnDragGridMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.Grid grid = sender as System.Windows.Controls.Grid;
            if (grid != null) {
                isDragging = true;
                grid.CaptureMouse();
            }
        }
        private void OnDragGridMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.Grid grid = sender as System.Windows.Controls.Grid;
            if (grid != null) {
                isDragging = false;
                grid.ReleaseMouseCapture();
            }
        }
        private void OnWindowDragMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            if (isDragging) {
                System.Windows.Controls.Grid grid = sender as System.Windows.Controls.Grid;
                if (grid != null) {
                    System.Windows.Point position = e.GetPosition(belreren.MainWindow.Instance);
                    double width = position.X;
                    double height = position.Y;
                    grid.CaptureMouse();
                    width += 5d;
                    if (width > 5d) belreren.MainWindow.Instance.Width = width;
                    height += 5d;
                    if (height > 5d) belreren.MainWindow.Instance.Height = height;
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                } while (current != previous);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler remaining = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, remaining, previous);
                } while (current != previous);
            }
        }
        protected void RaisePropertyChanged(string propertyName) {
            propertyChangedHandler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocator = new System.Uri(StringResolver.Resolve(-370807617), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                RootPage = (PlayerPage)target;
                RootPage.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleKeyDown);
                RootPage.SizeChanged += new System.Windows.SizeChangedEventHandler(OnPageSizeChanged);
                break;
            case 2:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetClockAlignment);
                break;
            case 3:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetClockAlignment);
                break;
            case 4:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetClockAlignment);
                break;
            case 5:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetClockAlignment);
                break;
            case 6:
                RootGrid = (System.Windows.Controls.Grid)target;
                break;
            case 7:
                VideoView = (libmpv.Host.VideoView)target;
                VideoView.Loaded += new System.Windows.RoutedEventHandler(OnVideoViewLoaded);
                VideoView.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleKeyDown);
                break;
            case 8:
                ContextMenu = (System.Windows.Controls.ContextMenu)target;
                break;
            case 9:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OpenPlaylistFile);
                break;
            case 10:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(PasteFromClipboard);
                break;
            case 11:
                RefreshMenuItem = (System.Windows.Controls.MenuItem)target;
                RefreshMenuItem.Click += new System.Windows.RoutedEventHandler(CopyCurrentUrl);
                break;
            case 12:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OnPlayPauseClick);
                break;
            case 13:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OnPageUnloaded);
                break;
            case 14:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OnFullscreenClick);
                break;
            case 15:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(TakeSnapshot);
                break;
            case 16:
                AspectMenu = (System.Windows.Controls.MenuItem)target;
                break;
            case 17:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 18:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 19:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 20:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 21:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 22:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 23:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 24:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 25:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 26:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(SetAspectRatioFromMenu);
                break;
            case 27:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(CycleAspectRatio);
                break;
            case 28:
                OpenMenuItem = (System.Windows.Controls.MenuItem)target;
                break;
            case 29:
                RecordMenuItem = (System.Windows.Controls.MenuItem)target;
                RecordMenuItem.Click += new System.Windows.RoutedEventHandler(PrepareRecordingSchedule);
                break;
            case 30:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(StopRecording);
                break;
            case 31:
                ScheduleMenuItem = (System.Windows.Controls.MenuItem)target;
                break;
            case 32:
                MuteMenuItem = (System.Windows.Controls.MenuItem)target;
                break;
            case 33:
                RemoveMenuItem = (System.Windows.Controls.MenuItem)target;
                break;
            case 34:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OpenSubtitleFile);
                break;
            case 35:
                MoveUpMenuItem = (System.Windows.Controls.MenuItem)target;
                break;
            case 36:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ToggleInfoOverlay);
                break;
            case 37:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OnPlaylistButtonClick);
                break;
            case 38:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ToggleDigitalClock);
                break;
            case 39:
                InfoMenuItem = (System.Windows.Controls.MenuItem)target;
                InfoMenuItem.Click += new System.Windows.RoutedEventHandler(ShowInfoOverlay);
                break;
            case 40:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ToggleKeyboardPanel);
                break;
            case 41:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OnControlsShown);
                break;
            case 42:
                ChannelsGrid = (System.Windows.Controls.Grid)target;
                break;
            case 43:
                DetailsGrid = (System.Windows.Controls.Grid)target;
                DetailsGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnFullscreenDoubleClick);
                break;
            case 44:
                LogoImage = (System.Windows.Controls.Image)target;
                break;
            case 45:
                TitleText = (System.Windows.Controls.TextBlock)target;
                break;
            case 46:
                BackButton = (System.Windows.Controls.Button)target;
                BackButton.Click += new System.Windows.RoutedEventHandler(ToggleEpgPanel);
                break;
            case 47:
                OverlayBorder = (System.Windows.Controls.Border)target;
                OverlayBorder.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnPlaylistMouseDown);
                break;
            case 48:
                BackIconPath = (System.Windows.Shapes.Path)target;
                break;
            case 49:
                ControlsGrid = (System.Windows.Controls.Grid)target;
                break;
            case 50:
                SearchButton = (System.Windows.Controls.Button)target;
                SearchButton.Click += new System.Windows.RoutedEventHandler(ClosePlaylist);
                break;
            case 51:
                EmptyText = (System.Windows.Controls.TextBlock)target;
                break;
            case 52:
                AccountNameText = (System.Windows.Controls.TextBlock)target;
                break;
            case 53:
                RefreshButton = (System.Windows.Controls.Button)target;
                RefreshButton.Click += new System.Windows.RoutedEventHandler(OnRenewTokenClick);
                break;
            case 54:
                RefreshIconPath = (System.Windows.Shapes.Path)target;
                break;
            case 55:
                LiveTab = (System.Windows.Controls.TabItem)target;
                break;
            case 56:
                LiveEmptyButton = (System.Windows.Controls.Button)target;
                LiveEmptyButton.Click += new System.Windows.RoutedEventHandler(ReloadSelectedTab);
                break;
            case 57:
                ChannelGrid = (System.Windows.Controls.DataGrid)target;
                break;
            case 58:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(OpenPlaylistFile);
                break;
            case 59:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(RemoveLiveItem);
                break;
            case 60:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ClearLiveItems);
                break;
            case 61:
                LiveColumn = (System.Windows.Controls.DataGridTemplateColumn)target;
                break;
            case 62:
                VodTab = (System.Windows.Controls.TabItem)target;
                break;
            case 63:
                VodEmptyButton = (System.Windows.Controls.Button)target;
                VodEmptyButton.Click += new System.Windows.RoutedEventHandler(ReloadSelectedTab);
                break;
            case 64:
                MovieGrid = (System.Windows.Controls.DataGrid)target;
                break;
            case 65:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(RemoveVodItem);
                break;
            case 66:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ClearVodItems);
                break;
            case 67:
                VodColumn = (System.Windows.Controls.DataGridTemplateColumn)target;
                break;
            case 68:
                SeriesTab = (System.Windows.Controls.TabItem)target;
                break;
            case 69:
                SeriesEmptyButton = (System.Windows.Controls.Button)target;
                SeriesEmptyButton.Click += new System.Windows.RoutedEventHandler(ReloadSelectedTab);
                break;
            case 70:
                SeriesGrid = (System.Windows.Controls.DataGrid)target;
                break;
            case 71:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(RemoveSeriesItem);
                break;
            case 72:
                ((System.Windows.Controls.MenuItem)target).Click += new System.Windows.RoutedEventHandler(ClearSeriesItems);
                break;
            case 73:
                SeriesColumn = (System.Windows.Controls.DataGridTemplateColumn)target;
                break;
            case 74:
                LoadingIndicator = (libthemes.Controls.Loaders.LoadingIndicator)target;
                break;
            case 75:
                NotificationText = (System.Windows.Controls.TextBlock)target;
                break;
            case 76:
                BottomBar = (System.Windows.Controls.Grid)target;
                BottomBar.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(FocusPageOnClick);
                break;
            case 77:
                PositionSlider = (System.Windows.Controls.Slider)target;
                PositionSlider.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(OnSeekBarPressed);
                PositionSlider.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(OnSeekBarReleased);
                break;
            case 78:
                ((System.Windows.Controls.Grid)target).PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(FocusPageOnClick);
                break;
            case 79:
                VolumeSlider = (System.Windows.Controls.Slider)target;
                break;
            case 80:
                ToggleButton = (System.Windows.Controls.Button)target;
                ToggleButton.Click += new System.Windows.RoutedEventHandler(OnMuteToggled);
                break;
            case 81:
                ButtonPanel = (System.Windows.Controls.StackPanel)target;
                break;
            case 82:
                PreviousButton = (System.Windows.Controls.Button)target;
                PreviousButton.Click += new System.Windows.RoutedEventHandler(OnPreviousClick);
                break;
            case 83:
                NextButton = (System.Windows.Controls.Button)target;
                NextButton.Click += new System.Windows.RoutedEventHandler(OnPlayPauseClick);
                break;
            case 84:
                RewindButton = (System.Windows.Controls.Button)target;
                RewindButton.Click += new System.Windows.RoutedEventHandler(OnNextClick);
                break;
            case 85:
                ForwardButton = (System.Windows.Controls.Button)target;
                ForwardButton.Click += new System.Windows.RoutedEventHandler(OnPageUnloaded);
                break;
            case 86:
                FullscreenButton = (System.Windows.Controls.Button)target;
                FullscreenButton.Click += new System.Windows.RoutedEventHandler(CycleRepeatMode);
                break;
            case 87:
                FullscreenIconPath = (System.Windows.Shapes.Path)target;
                break;
            case 88:
                MuteButton = (System.Windows.Controls.Button)target;
                MuteButton.Click += new System.Windows.RoutedEventHandler(ToggleRecording);
                break;
            case 89:
                MuteIconPath = (System.Windows.Shapes.Path)target;
                break;
            case 90:
                PlaylistButton = (System.Windows.Controls.Button)target;
                PlaylistButton.Click += new System.Windows.RoutedEventHandler(ToggleSettingsPopup);
                break;
            case 91:
                SettingsPopup = (System.Windows.Controls.Primitives.Popup)target;
                break;
            case 92:
                BrightnessSlider = (System.Windows.Controls.Slider)target;
                BrightnessSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(OnContrastChanged);
                break;
            case 93:
                ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(ResetContrast);
                break;
            case 94:
                BrightnessSlider2 = (System.Windows.Controls.Slider)target;
                BrightnessSlider2.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(OnBrightnessChanged);
                break;
            case 95:
                ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(ResetBrightness);
                break;
            case 96:
                SaturationSlider = (System.Windows.Controls.Slider)target;
                SaturationSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(OnSaturationChanged);
                break;
            case 97:
                ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(ResetSaturation);
                break;
            case 98:
                HueSlider = (System.Windows.Controls.Slider)target;
                HueSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(OnHueChanged);
                break;
            case 99:
                ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(ResetHue);
                break;
            case 100:
                AspectButton = (System.Windows.Controls.Button)target;
                AspectButton.Click += new System.Windows.RoutedEventHandler(UpdateFullscreenUi);
                break;
            case 101:
                SubtitleButton = (System.Windows.Controls.Button)target;
                SubtitleButton.Click += new System.Windows.RoutedEventHandler(OnFullscreenClick);
                break;
            case 102:
                OverlayGrid = (System.Windows.Controls.Grid)target;
                OverlayGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnDragGridMouseDown);
                OverlayGrid.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnDragGridMouseUp);
                OverlayGrid.MouseMove += new System.Windows.Input.MouseEventHandler(OnWindowDragMouseMove);
                break;
            case 103:
                DigitalClock = (belreren.Controls.Clock.DigitalClock)target;
                break;
            case 104:
                Notifications = (belreren.Controls.Notification.PlayerNotifications)target;
                break;
            case 105:
                KeyboardControl = (belreren.Controls.Notification.KeyboardControl)target;
                break;
            case 106:
                GuideChannelView = (belreren.Controls.Epg.GuideChannelView)target;
                break;
            case 107:
                GuideView = (belreren.Controls.Epg.GuideView)target;
                break;
            case 108:
                RecordingSchedule = (belreren.Controls.Schedule.RecordingSchedule)target;
                break;
            case 109:
                InfoOverlay = (SubtitleSearchView)target;
                break;
            case 110:
                SecondaryLoader = (libthemes.Controls.Loaders.LoadingIndicator)target;
                break;
            case 111:
                PageHost = (System.Windows.Controls.Grid)target;
                break;
            default:
                contentLoaded = true;
                break;
            }
        }

        private bool MatchTitleFilterPrimary(object item) => libmpv.Extensions.StringExtensions.FastIndexOfStringInsensitive(((belreren.M3U.Models.M3UEntry)item).Title, filterText) != -1;

        private bool MatchTitleFilterSecondary(object item) => libmpv.Extensions.StringExtensions.FastIndexOfStringInsensitive(((belreren.M3U.Models.M3UEntry)item).Title, filterText) != -1;

        private bool MatchTitleFilterTertiary(object item) => libmpv.Extensions.StringExtensions.FastIndexOfStringInsensitive(((belreren.M3U.Models.M3UEntry)item).Title, filterText) != -1;

        private void ShowNotificationBanner() {
            if (libmpv.Extensions.StringExtensions.IsNullOrEmpty(notificationText)) {
                Notifications.Opacity = 0d;
            }
            else {
                if (GetVodBusy()) {
                    System.Windows.Media.Animation.Storyboard storyboard = this.GetResource<System.Windows.Media.Animation.Storyboard>(StringResolver.Resolve(-370828661));
                    storyboard.Begin(Notifications);
                }
                else {
                    System.Windows.Media.Animation.Storyboard storyboard = this.GetResource<System.Windows.Media.Animation.Storyboard>(StringResolver.Resolve(-370807568));
                    storyboard.Begin(Notifications);
                }
                RaisePropertyChanged(StringResolver.Resolve(-370807033));
            }
        }
        private void LoadMedia(string path, int index) {
            PlayerPage.LoadRequest request = new PlayerPage.LoadRequest();
            request.Page = this;
            request.FilePath = path;
            request.Index = index;
            request.Extension = libmpv.Extensions.StringExtensions.FastToUpper(libmpv.Extensions.StringExtensions.SafeExtension(request.FilePath));
            PlayerPage.LiveContext context = new PlayerPage.LiveContext();
            context.Request = request;
            string extension = context.Request.Extension;
            if (extension == StringResolver.Resolve(-370830758)
                || extension == StringResolver.Resolve(-370830763)) {
                loadCancellation = new System.Threading.CancellationTokenSource();
                context.WaitPage = new belreren.Pages.Other.PleaseWait();
                context.WaitPage.CancelClick += new System.Windows.RoutedEventHandler(context.OnCancelClick);
                ShowPage(context.WaitPage);
                ((System.Collections.ObjectModel.Collection<belreren.M3U.Models.M3UEntry>)liveItems).Clear();
                System.Threading.Tasks.Task.Run(new System.Func<System.Threading.Tasks.Task>(context.RunAsync), loadCancellation.Token);
                return;
            }
            if (extension == StringResolver.Resolve(-370830751)
                || extension == StringResolver.Resolve(-370830724)
                || extension == StringResolver.Resolve(-370830729)
                || extension == StringResolver.Resolve(-370830718)
                || extension == StringResolver.Resolve(-370807007)
                || extension == StringResolver.Resolve(-370806980)) {
                if (Player.IsMediaLoaded) {
                    Player.RemoveSubtitle();
                    Player.AddSubtitle(context.Request.FilePath);
                    NotificationMessage = StringResolver.Resolve(-370829971) + libmpv.Extensions.StringExtensions.SafeFileName(context.Request.FilePath);
                }
                return;
            }
            bool isKnownMedia = libmpv.Extensions.AsyncEnumerableExtensions.AnyEnumerable<string>(LookupStrings.MediaExtensions, new System.Func<string, bool>(context.Request.Matches));
            if (isKnownMedia) {
                PlayerPage.LiveEntryBuilder builder = new PlayerPage.LiveEntryBuilder();
                builder.Context = context;
                builder.Title = libmpv.Extensions.StringExtensions.SafeFileName(builder.Context.Request.FilePath);
                builder.LogoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(new System.Action(builder.AddLiveEntry));
            }
        }
        private void LoadTrackLists() {
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> trackList = Player.TrackList;
            if (trackList != null && trackList.Count > 0) {
                System.Collections.Generic.Dictionary<string, string> videoTracks, audioTracks, subtitleTracks;
                if (trackList.TryGetValue(StringResolver.Resolve(-370806985), out videoTracks) && videoTracks != null && videoTracks.Count > 1) {
                    PlayerPage.VideoTrackMenuContext videoContext = new PlayerPage.VideoTrackMenuContext();
                    videoContext.owner = this;
                    videoContext.currentValue = Player.VideoTrack;
                    libmpv.Extensions.AsyncEnumerableExtensions.ForEachEnumerable<System.Collections.Generic.KeyValuePair<string, string>>(videoTracks, new System.Action<System.Collections.Generic.KeyValuePair<string, string>>(videoContext.AddMenuItem), default(System.Threading.CancellationToken));
                    RemoveMenuItem.IsEnabled = true;
                }
                if (trackList.TryGetValue(StringResolver.Resolve(-370806973), out audioTracks) && audioTracks != null && audioTracks.Count > 1) {
                    PlayerPage.AudioTrackMenuContext audioContext = new PlayerPage.AudioTrackMenuContext();
                    audioContext.Owner = this;
                    audioContext.SelectedValue = Player.AudioTrack;
                    libmpv.Extensions.AsyncEnumerableExtensions.ForEachEnumerable<System.Collections.Generic.KeyValuePair<string, string>>(audioTracks, new System.Action<System.Collections.Generic.KeyValuePair<string, string>>(audioContext.AddOptionItem), default(System.Threading.CancellationToken));
                    ScheduleMenuItem.IsEnabled = true;
                }
                if (trackList.TryGetValue(StringResolver.Resolve(-370806945), out subtitleTracks) && subtitleTracks != null && subtitleTracks.Count > 1) {
                    PlayerPage.SubtitleTrackContext subtitleContext = new PlayerPage.SubtitleTrackContext();
                    subtitleContext.owner = this;
                    subtitleContext.currentTrack = Player.SubtitleTrack;
                    libmpv.Extensions.AsyncEnumerableExtensions.ForEachEnumerable<System.Collections.Generic.KeyValuePair<string, string>>(subtitleTracks, new System.Action<System.Collections.Generic.KeyValuePair<string, string>>(subtitleContext.AddTrackItem), default(System.Threading.CancellationToken));
                    MoveUpMenuItem.IsEnabled = true;
                }
            }
        }
        private void ClearTrackMenus() {
            int count = RemoveMenuItem.Items.Count;
            System.Windows.Controls.MenuItem item;
            if (count > 0) {
                for (int i = 0; i < count; i++) {
                    item = RemoveMenuItem.Items[i] as System.Windows.Controls.MenuItem;
                    if (item != null) {
                        item.Click -= new System.Windows.RoutedEventHandler(OnVideoTrackMenuClick);
                    }
                }
                RemoveMenuItem.Items.Clear();
                RemoveMenuItem.IsEnabled = false;
            }
            count = ScheduleMenuItem.Items.Count;
            if (count > 0) {
                for (int i = 0; i < count; i++) {
                    item = ScheduleMenuItem.Items[i] as System.Windows.Controls.MenuItem;
                    if (item != null) {
                        item.Click -= new System.Windows.RoutedEventHandler(OnAudioTrackMenuClick);
                    }
                }
                ScheduleMenuItem.Items.Clear();
                ScheduleMenuItem.IsEnabled = false;
            }
            count = MoveUpMenuItem.Items.Count;
            if (count > 0) {
                for (int i = 0; i < count; i++) {
                    item = MoveUpMenuItem.Items[i] as System.Windows.Controls.MenuItem;
                    if (item != null) {
                        item.Click -= new System.Windows.RoutedEventHandler(OnSubtitleTrackMenuClick);
                    }
                }
                MoveUpMenuItem.Items.Clear();
                MoveUpMenuItem.IsEnabled = false;
            }
        }
        private void StopPlayback() {
            TitleText.Text = libmpv.Extensions.StringExtensions.Empty;
            NotificationMessage = StringResolver.Resolve(-370806935);
            Player.Stop();
            ResetPlaybackState();
        }
        private void StopPlaybackWithLog() {
            TitleText.Text = libmpv.Extensions.StringExtensions.Empty;
            NotificationMessage = StringResolver.Resolve(-370806919);
            belreren.MainWindow.Log.WriteLog(StringResolver.Resolve(-370806910));
            Player.Stop();
            ResetPlaybackState();
        }
        private void ReplaySelectedEntry() {
            InfoMenuItem.IsEnabled = false;
            PlayEntryAsync(GetSelectedEntry());
            NotificationMessage = StringResolver.Resolve(-370830022);
        }
        private void PlayNextEntry() {
            InfoMenuItem.IsEnabled = false;
            MoveToNextItem(true);
            NotificationMessage = StringResolver.Resolve(-370830004);
        }
        private void OnMediaLoaded() {
            OpenMenuItem.IsEnabled = true;
            MediaLoadedVisibility = System.Windows.Visibility.Visible;
            if (currentEpgItem != null) {
                EpgNotification = currentEpgItem;
            }
            NotificationMessage = StringResolver.Resolve(-370806833) + Player.MediaTitle;
            InfoMenuItem.IsEnabled = true;
            belreren.MainWindow.Log.WriteLog(StringResolver.Resolve(-370806818) + Player.MediaTitle);
        }
        private void UpdatePlaybackProgress() {
            bool pausedForCache = Player.IsPausedForCache;
            if (pausedForCache) {
                IsBuffering = true;
            }
            else if (IsBuffering) {
                IsBuffering = false;
            }
            DurationPlayer = Player.Duration;
            PositionPlayer = Player.Position;
            DurationTime = libmpv.Player.FormatTimeHelper.ConvertSecToTime(DurationPlayer);
            PositionTime = libmpv.Player.FormatTimeHelper.ConvertSecToTime(PositionPlayer);
        }
        private void ShowMediaInfo() {
            if (Player.IsMediaLoaded) {
                Player.ShowInfo();
            }
            else {
                mediaInfoTimer.Stop();
                Player.ShowText(libmpv.Extensions.StringExtensions.Empty, StringResolver.Resolve(-370830386));
            }
        }
        private void EnableToggleIsPlaying() {
            if (!ToggleIsPlaying) {
                ToggleIsPlaying = true;
                NotificationMessage = StringResolver.Resolve(-370807292);
            }
        }
        private void DisableToggleIsPlaying() {
            if (ToggleIsPlaying) {
                ToggleIsPlaying = false;
                NotificationMessage = StringResolver.Resolve(-370807252);
            }
        }
        private void AddEpgListing(belreren.M3U.Xtream.Entities.XtreamEpgListings listing) {
            EpgListItems.Add(new belreren.M3U.Xtream.Entities.MagEpgItem() {
                name = listing.title,
                descr = listing.description,
                start_timestamp = listing.start_timestamp,
                stop_timestamp = listing.stop_timestamp,
                t_time = listing.start,
                t_time_to = listing.end,
            });
        }

        private void OnPositionTick(object sender, System.EventArgs e) {
            belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(new System.Action(SeekToPosition));
        }

        private void SeekToPosition() {
            Player.Position = PositionPlayer;
        }

        private void EndScheduledRecording() {
            belreren.MainWindow.Log.WriteLog(StringResolver.Resolve(-370807245));
            StopRecording(null, new System.Windows.RoutedEventArgs());
        }
    }
}
