/*
 * Turns mouse clicks, menu picks and key presses on the player page into calls on Player, on the
 * three list views (live, VOD, series) and on the window's view state. The menu handlers each
 * build a small helper object, update the check marks across a submenu, and then post the track or
 * device change to the UI thread. The row clicks, Enter, and the next/previous keys share one
 * rule: an entry with no Url is a category whose contents get loaded, and any other entry is
 * played through PlayEntryAsync. Several members are shared across these paths: switchState (the
 * window's view state), pageNumber (how deep series browsing has gone), and the position and hold
 * timers that the seek bar pauses and restarts.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.Pages.Other;


namespace Playback
{
    public sealed partial class PlayerPage : INotifyPropertyChanged
    {
        /// <summary>
        /// Switches the video track when a track item in the menu is clicked. A click on the item
        /// that is already checked does nothing, so the same track is never applied twice.
        /// </summary>
        private void OnVideoTrackMenuClick(object sender, RoutedEventArgs e)
        {
            var handler = new VideoTrackMenuHandler();
            handler.Page = this;
            var item = (MenuItem) sender;
            // The cast is a direct cast, so a sender of another type throws before this check is
            // reached. Only a null sender is filtered out here.
            if (item == null || item.IsChecked)
            {
                return;
            }

            handler.TrackName = (string) item.Header;
            // Runs the handler's UpdateMenuCheck over every item in RemoveMenuItem.Items. The
            // handler carries the new TrackName, which it uses to set the check marks.
            AsyncEnumerableExtensions.ForEachEnumerable(RemoveMenuItem.Items, handler.UpdateMenuCheck, CancellationToken.None);
            // The track change is posted to the UI thread only after the check marks are set.
            DispatcherHelper.CheckBeginInvokeOnUI(handler.ApplyVideoTrack);
        }
        /// <summary>
        /// Same flow as the video handler, but for audio tracks, using the items of
        /// ScheduleMenuItem.
        /// </summary>
        private void OnAudioTrackMenuClick(object sender, RoutedEventArgs e)
        {
            var state = new AudioTrackMenuState();
            state.Page = this;
            var item = (MenuItem) sender;
            if (item == null || item.IsChecked)
            {
                return;
            }

            state.TrackName = (string) item.Header;
            AsyncEnumerableExtensions.ForEachEnumerable(ScheduleMenuItem.Items, state.CheckMenuItem, CancellationToken.None);
            DispatcherHelper.CheckBeginInvokeOnUI(state.SelectTrack);
        }
        /// <summary>
        /// Selects an audio output device. The device is taken from the menu item's Uid, not from
        /// its Header.
        /// </summary>
        private void OnAudioDeviceMenuClick(object sender, RoutedEventArgs e)
        {
            var selector = new AudioDeviceSelector();
            selector.Page = this;
            var item = (MenuItem) sender;
            if (item == null || item.IsChecked)
            {
                return;
            }

            selector.DeviceId = item.Uid;
            AsyncEnumerableExtensions.ForEachEnumerable(MuteMenuItem.Items, selector.SetMenuItemChecked, CancellationToken.None);
            // The chosen device is saved to the shared config before it is applied, so the choice
            // is kept even if applying it fails later.
            belreren.MainWindow.ConfigMng.Instance.AudioDevice = selector.DeviceId;
            DispatcherHelper.CheckBeginInvokeOnUI(selector.ApplyAudioDevice);
        }
        /// <summary>
        /// Same flow as the other track handlers, for subtitles. Here the helper gets the page
        /// through Owner, and the items walked are those of MoveUpMenuItem.
        /// </summary>
        private void OnSubtitleTrackMenuClick(object sender, RoutedEventArgs e)
        {
            var state = new SubtitleTrackMenuState();
            state.Owner = this;
            var item = (MenuItem) sender;
            if (item == null || item.IsChecked)
            {
                return;
            }

            state.TrackName = (string) item.Header;
            AsyncEnumerableExtensions.ForEachEnumerable(MoveUpMenuItem.Items, state.MarkCheckedMenuItem, CancellationToken.None);
            DispatcherHelper.CheckBeginInvokeOnUI(state.ApplySubtitleTrack);
        }
        /// <summary>
        /// Toggles fullscreen through the main window and then moves keyboard focus back onto this
        /// page.
        /// </summary>
        private void ToggleFullscreenMode()
        {
            OverlayGrid.Visibility = Visibility.Collapsed;
            // The message is picked from ToggleFullscreenState before the switch happens, so it
            // describes the state being entered.
            NotificationMessage = !ToggleFullscreenState ? StringResolver.Resolve(-370830471) : StringResolver.Resolve(-370830509);
            // SwitchState's result is kept in switchState. A value of 1 counts as fullscreen here,
            // and HandleKeyDown reads the same field to decide whether Escape should leave
            // fullscreen.
            switchState = (int)belreren.MainWindow.SwitchState(belreren.MainWindow.ViewState.Fullscreen);
            ToggleFullscreenState = switchState == 1;
            // Makes the page its own focus scope and focuses it, so focus is not left on an
            // overlay that was just collapsed.
            FocusManager.SetIsFocusScope(this, true);
            FocusManager.SetFocusedElement(this, this);
        }
        public void ClearFilter()
        {
            FilterText = libmpv.Extensions.StringExtensions.Empty;
        }

        /// <summary>
        /// Plays the hide storyboard on the EPG panel. The same resource key is used to hide the
        /// keyboard panel.
        /// </summary>
        private void HideGuideChannelPanel(object sender, RoutedEventArgs e)
        {
            var storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
            storyboard.Begin(GuideChannelView);
        }
        /// <summary>
        /// Shows the EPG panel only when it is hidden and EpgListItems holds at least one entry. If
        /// the panel is already visible, it is hidden instead. When it is hidden and the list is
        /// empty or null, nothing happens.
        /// </summary>
        private void ToggleEpgPanel(object sender, RoutedEventArgs e)
        {
            if (EpgListItems != null && GuideChannelView.Visibility != Visibility.Visible && EpgListItems.Count > 0)
            {
                // The panel's title is a resolved prefix followed by the title of the media that
                // is playing now.
                GuideChannelView.EpgChannelName = StringResolver.Resolve(-370830453) + Player.MediaTitle;
                var storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370830440));
                storyboard.Begin(GuideChannelView);
            }
            else if (GuideChannelView.Visibility == Visibility.Visible)
            {
                HideGuideChannelPanel(sender, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Takes the piece of text that starts at the first space and trims it. If there is no
        /// space, the whole text is trimmed. For "ab cd", index is 2, so the call asks for 4 - 2 =
        /// 2 characters from position 2, which covers the space and everything after it.
        /// </summary>
        private static string TrimAfterFirstSpace(string text)
        {
            var index = text.IndexOf(' ');
            if (index != -1)
            {
                var tail = libmpv.Extensions.StringExtensions.UnsafeSubstring(text, index, text.Length - index);
                return libmpv.Extensions.StringExtensions.SafeTrim(tail);
            }

            return libmpv.Extensions.StringExtensions.SafeTrim(text);
        }
        /// <summary>
        /// A click on a live row acts only when exactly one row is selected. It acts on the
        /// collection view's current item, not on the clicked cell.
        /// </summary>
        private void OnLiveRowClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (sender is DataGrid grid && grid.SelectedItems.Count == 1)
                {
                    if (LiveSourceCollectionView.CurrentItem is M3UEntry entry)
                    {
                        // An entry without a Url stands for a category, so its contents are loaded
                        // rather than played.
                        if (string.IsNullOrEmpty(entry.Url))
                        {
                            LoadLiveCategoryAsync(entry.Id, entry.Title);
                        }
                        else
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The same rule as the live row click, for the VOD list and its category loader.
        /// </summary>
        private void OnVodRowClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (sender is DataGrid grid && grid.SelectedItems.Count == 1)
                {
                    if (VodSourceCollectionView.CurrentItem is M3UEntry entry)
                    {
                        if (string.IsNullOrEmpty(entry.Url))
                        {
                            LoadVodCategoryAsync(entry.Id, entry.Title);
                        }
                        else
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Series rows go down through nested lists, and pageNumber counts the levels loaded so
        /// far. Each load raises it by one.
        /// </summary>
        private void OnSeriesRowClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (sender is DataGrid grid && grid.SelectedItems.Count == 1)
                {
                    if (SeriesSourceCollectionView.CurrentItem is M3UEntry entry)
                    {
                        // For sourceKind 'X', entry.Id is passed both as the id and as the second
                        // argument, and drilling down stops once pageNumber reaches 3. For
                        // example, with pageNumber at 2, clicking an entry without a Url loads it
                        // and raises pageNumber to 3. The next click on such an entry goes to
                        // PlayEntryAsync instead.
                        if (sourceKind == 'X')
                        {
                            if (string.IsNullOrEmpty(entry.Url) && pageNumber < 3)
                            {
                                LoadSeriesListAsync(entry.Id, entry.Id, entry.Title, pageNumber);
                                pageNumber += 1;
                            }
                            else
                            {
                                PlayEntryAsync(entry);
                            }
                        }
                        else
                        {
                            // For other source kinds, the entry's StreamType is passed as the
                            // second argument. A list load is chosen while pageNumber is below 4
                            // or the entry has no Url.
                            if ((string.IsNullOrEmpty(entry.Url) || pageNumber < 4))
                            {
                                LoadSeriesListAsync(entry.Id, entry.StreamType, entry.Title, pageNumber);
                                pageNumber += 1;
                            }
                            else
                            {
                                PlayEntryAsync(entry);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Pressing the seek bar stops the position timer, so progress updates stop moving the
        /// thumb during the drag. It also pauses playback and starts a 500 ms hold timer.
        /// </summary>
        private void OnSeekBarPressed(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            positionTimer.Stop();

            // The hold timer is created once and reused. On later presses it is stopped and then
            // started again, which restarts its interval.
            if (holdTimer == null)
            {
                holdTimer = new System.Windows.Threading.DispatcherTimer()
                {
                    Interval = new TimeSpan(0, 0, 0, 0, 500), IsEnabled = false
                };
                // Each tick of the hold timer runs OnPositionTick while the bar is held down.
                holdTimer.Tick += OnPositionTick;
            }
            else
            {
                holdTimer.Stop();
            }

            Player.Pause();
            holdTimer.Start();
        }
        /// <summary>
        /// On release, the value from the seek bar is written to Player.Position. Then the hold
        /// timer is stopped, playback resumes, and the position timer is started again.
        /// </summary>
        private void OnSeekBarReleased(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Player.Position = PositionPlayer;
            holdTimer?.Stop();
            Player.Resume();
            positionTimer.Start();
        }


        /// <summary>
        /// The new state is computed from Player.IsMuted, not from ToggleIsMuted, so the two stay
        /// in step even if the player was muted some other way.
        /// </summary>
        private void OnMuteToggled(object sender, RoutedEventArgs e)
        {
            ToggleIsMuted = !Player.IsMuted;
            Player.IsMuted = ToggleIsMuted;
            NotificationMessage = ToggleIsMuted ? StringResolver.Resolve(-370830415) : StringResolver.Resolve(-370830430);
        }
        /// <summary>
        /// A single button that pauses when media is playing and resumes otherwise.
        /// </summary>
        private void OnPlayPauseClick(object sender, RoutedEventArgs e)
        {
            if (Player.IsPlaying)
            {
                Player.Pause();
            }
            else
            {
                Player.Resume();
            }
        }
        /// <summary>
        /// Wrappers that let other code check, pause or resume playback without reaching into
        /// Player.
        /// </summary>
        public bool IsPlaying()
        {
            return Player.IsPlaying;
        }
        public void Pause()
        {
            Player.Pause();
        }
        public void Play()
        {
            Player.Resume();
        }
        /// <summary>
        /// The page's keyboard shortcuts. Keys are ignored while typing in a text box or password
        /// box, while the page host is shown, or while the info overlay, the recording schedule or
        /// the settings popup has focus.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase || e.OriginalSource is PasswordBox || PageHost.IsVisible || InfoOverlay.IsKeyboardFocusWithin || RecordingSchedule.IsKeyboardFocusWithin || SettingsPopup.Child.IsKeyboardFocusWithin)
            {
                return;
            }

            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            // The key is marked handled up front. The default branch clears the flag again, so
            // keys with no shortcut still reach other handlers.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Enter: PlaySelectedItem(); break;
                case Key.Space: OnPlayPauseClick(sender, e); break;
                // S without Ctrl runs the same teardown as unloading the page, which stops
                // playback.
                case Key.S when !ctrl: OnPageUnloaded(sender, e); break;
                // Up and Down only move the selection, while PageUp and PageDown move and also
                // play.
                case Key.Down: MoveToNextItem(false); break;
                case Key.Up: MoveToPreviousItem(false); break;
                case Key.PageDown: MoveToNextItem(true); break;
                case Key.PageUp: MoveToPreviousItem(true); break;
                // The arrow keys change Player.Position by 10.0 in either direction.
                case Key.Right: Player.Position = Player.Position + 10.0; break;
                case Key.Left: Player.Position = Player.Position - 10.0; break;
                case Key.Add:
                // Both the numeric keypad and the main keyboard plus and minus keys change
                // VolumePlayer by 5.0.
                case Key.OemPlus: VolumePlayer += 5.0; break;
                case Key.Subtract:
                case Key.OemMinus: VolumePlayer -= 5.0; break;
                case Key.M: OnMuteToggled(sender, e); break;
                case Key.F:
                case Key.F11: ToggleFullscreenMode(); break;
                // Escape leaves fullscreen only when switchState is 1. Otherwise it falls through
                // to the default branch and stays unhandled.
                case Key.Escape when switchState == 1: ToggleFullscreenMode(); break;
                case Key.P: UpdateFullscreenUi(sender, e); break;
                case Key.L: SlidePlaylist(); break;
                case Key.I: ToggleInfoOverlay(sender, e); break;
                case Key.T: TakeSnapshot(sender, e); break;
                case Key.R: ToggleRecording(sender, e); break;
                case Key.A: CycleAspectRatio(sender, e); break;
                // C, O and V are split on Ctrl. Ctrl+C copies the current URL, and plain C toggles
                // the clock.
                case Key.C when !ctrl: ToggleDigitalClock(sender, e); break;
                case Key.G: ToggleEpgPanel(sender, e); break;
                case Key.K:
                case Key.F1: ToggleKeyboardPanel(sender, e); break;
                case Key.O when ctrl: OpenPlaylistFile(sender, e); break;
                case Key.V when ctrl: PasteFromClipboard(sender, e); break;
                case Key.C when ctrl: CopyCurrentUrl(sender, e); break;
                default: e.Handled = false; break;
            }
        }
        /// <summary>
        /// Plays or opens the current item of whichever tab is selected. It does nothing when that
        /// item is already the selected entry and is still playing, so pressing Enter does not
        /// restart the stream that is playing.
        /// </summary>
        private void PlaySelectedItem()
        {
            M3UEntry entry;

            if (LiveTab.IsSelected)
            {
                if (ChannelGrid.Items.Count > 0)
                {
                    entry = LiveSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        if (!(GetSelectedEntry() != null && entry.Index == GetSelectedEntry().Index) || entry.Index == GetSelectedEntry().Index && !Player.IsPlaying)
                        {
                            if (string.IsNullOrEmpty(entry.Url))
                            {
                                LoadLiveCategoryAsync(entry.Id, entry.Title);
                            }
                            else
                            {
                                PlayEntryAsync(entry);
                            }
                        }
                    }
                }
            }
            else if (VodTab.IsSelected)
            {
                if (MovieGrid.Items.Count > 0)
                {
                    entry = VodSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        if (!(GetSelectedEntry() != null && entry.Index == GetSelectedEntry().Index) || entry.Index == GetSelectedEntry().Index && !Player.IsPlaying)
                        {
                            if (string.IsNullOrEmpty(entry.Url))
                            {
                                LoadVodCategoryAsync(entry.Id, entry.Title);
                            }
                            else
                            {
                                PlayEntryAsync(entry);
                            }
                        }
                    }
                }
            }
            else if (SeriesTab.IsSelected && SeriesGrid.Items.Count > 0)
            {
                entry = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                if (entry != null)
                {
                    if (!(GetSelectedEntry() != null && entry.Index == GetSelectedEntry().Index) || entry.Index == GetSelectedEntry().Index && !Player.IsPlaying)
                    {
                        // This mirrors the series row click. Source 'X' drills down while
                        // pageNumber is below 3, other sources while it is below 4 or the entry
                        // has no Url, and anything left over is played.
                        if ((sourceKind == 'X' && pageNumber < 3) && string.IsNullOrEmpty(entry.Url))
                        {
                            LoadSeriesListAsync(entry.Id, entry.Id, entry.Title, pageNumber);
                            pageNumber += 1;
                        }
                        else
                        {
                            if (sourceKind != 'X' && (string.IsNullOrEmpty(entry.Url) || pageNumber < 4))
                            {
                                LoadSeriesListAsync(entry.Id, entry.StreamType, entry.Title, pageNumber);
                                pageNumber += 1;
                            }
                            else
                            {
                                PlayEntryAsync(entry);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves to the next item of the active tab and wraps around. With 5 items at position 4, 5
        /// - 1 &gt; 4 is false, so the view jumps to the first item. The new item is scrolled into
        /// view and played only when play is true.
        /// </summary>
        private void MoveToNextItem(bool play)
        {
            M3UEntry entry;
            if (LiveTab.IsSelected)
            {
                if (ChannelGrid.Items.Count > 0)
                {
                    if (ChannelGrid.Items.Count - 1 > LiveSourceCollectionView.CurrentPosition)
                    {
                        LiveSourceCollectionView.MoveCurrentToNext();
                    }
                    else
                    {
                        LiveSourceCollectionView.MoveCurrentToFirst();
                    }

                    entry = LiveSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        ChannelGrid.ScrollIntoView(entry);
                        if (play)
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            else if (VodTab.IsSelected)
            {
                if (MovieGrid.Items.Count > 0)
                {
                    if (MovieGrid.Items.Count - 1 > VodSourceCollectionView.CurrentPosition)
                    {
                        VodSourceCollectionView.MoveCurrentToNext();
                    }
                    else
                    {
                        VodSourceCollectionView.MoveCurrentToFirst();
                    }

                    entry = VodSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        MovieGrid.ScrollIntoView(entry);
                        if (play)
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            else if (SeriesTab.IsSelected && SeriesGrid.Items.Count > 0)
            {
                if (SeriesGrid.Items.Count - 1 > SeriesSourceCollectionView.CurrentPosition)
                {
                    SeriesSourceCollectionView.MoveCurrentToNext();
                }
                else
                {
                    SeriesSourceCollectionView.MoveCurrentToFirst();
                }

                entry = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                if (entry != null)
                {
                    SeriesGrid.ScrollIntoView(entry);
                    if (play)
                    {
                        PlayEntryAsync(entry);
                    }
                }
            }

        }
        /// <summary>
        /// Moves to the previous item without wrapping. At position 0 the position check fails and
        /// nothing changes.
        /// </summary>
        private void MoveToPreviousItem(bool play)
        {
            M3UEntry entry;
            if (LiveTab.IsSelected)
            {
                if (ChannelGrid.Items.Count > 0 && LiveSourceCollectionView.CurrentPosition > 0)
                {
                    LiveSourceCollectionView.MoveCurrentToPrevious();
                    entry = LiveSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        ChannelGrid.ScrollIntoView(entry);
                        if (play)
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            else if (VodTab.IsSelected)
            {
                if (MovieGrid.Items.Count > 0 && VodSourceCollectionView.CurrentPosition > 0)
                {
                    VodSourceCollectionView.MoveCurrentToPrevious();
                    entry = VodSourceCollectionView.CurrentItem as M3UEntry;
                    if (entry != null)
                    {
                        MovieGrid.ScrollIntoView(entry);
                        if (play)
                        {
                            PlayEntryAsync(entry);
                        }
                    }
                }
            }
            else if (SeriesTab.IsSelected && SeriesGrid.Items.Count > 0 && SeriesSourceCollectionView.CurrentPosition > 0)
            {
                SeriesSourceCollectionView.MoveCurrentToPrevious();
                entry = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                if (entry != null)
                {
                    SeriesGrid.ScrollIntoView(entry);
                    if (play)
                    {
                        PlayEntryAsync(entry);
                    }
                }
            }
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            MoveToNextItem(true);
        }
        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            MoveToPreviousItem(true);
        }
        /// <summary>
        /// Stops playback and clears what the page shows. It runs both when the page unloads and
        /// when S is pressed.
        /// </summary>
        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            // Repeat mode is turned off before the player is stopped, so the stop is not followed
            // by a repeat.
            SetRepeatMode(RepeatMode.Off);
            SetSelectedEntry(null);

            if (Player != null)
            {
                // An active recording is ended first, while the media is still loaded.
                if (Player.IsMediaLoaded && Player.IsRecording)
                {
                    StopRecording(null, new RoutedEventArgs());
                }

                // If the media info timer was running, it is stopped and a text with empty content
                // is shown, which removes the info that was on screen.
                if (mediaInfoTimer.IsEnabled)
                {
                    mediaInfoTimer.Stop();
                    Player.ShowText(libmpv.Extensions.StringExtensions.Empty, StringResolver.Resolve(-370830386));
                }

                // The log line and the notification are written only when something was actually
                // playing.
                if (Player.IsPlaying)
                {
                    belreren.MainWindow.Log.WriteLog(StringResolver.Resolve(-370830376));
                    NotificationMessage = StringResolver.Resolve(-370830845);
                }

                positionTimer.Stop();
                Player.Stop();
                // ResetPlaybackState runs after Player.Stop, so it sees a player that is already
                // stopped.
                ResetPlaybackState();
                TitleText.Text = libmpv.Extensions.StringExtensions.Empty;
            }

            ToggleIsPlaying = false;

            // Logos are both hidden and cleared of their source, on the page, the guide view and
            // the channel view. The EPG list is emptied as well.
            LogoImage.Visibility = Visibility.Collapsed;
            GuideView.LogoImage.Visibility = Visibility.Collapsed;
            LogoImage.Source = null;
            GuideView.LogoImage.Source = null;
            GuideChannelView.LogoChannelView.Source = null;
            GuideChannelView.LogoChannelView.Visibility = Visibility.Collapsed;
            SetSelectedEntry(null);
            EpgListItems?.Clear();
        }
        private void OnFullscreenClick(object sender, RoutedEventArgs e)
        {
            ToggleFullscreenMode();
        }
        /// <summary>
        /// Bound to P. It switches the main window's view state to PiP and shows OverlayGrid only
        /// when the resulting switchState is 0. The notification is a resolved prefix followed by
        /// text for the new state.
        /// </summary>
        private void UpdateFullscreenUi(object sender, RoutedEventArgs e)
        {
            switchState = (int)belreren.MainWindow.SwitchState(belreren.MainWindow.ViewState.PiP);
            OverlayGrid.Visibility = switchState == 0 ? Visibility.Visible : Visibility.Collapsed;
            var playStr = switchState != 0 ? StringResolver.Resolve(-370830811) : StringResolver.Resolve(-370830805);
            NotificationMessage = StringResolver.Resolve(-370830800) + playStr;
        }
        /// <summary>
        /// Both of these handlers call ShutdownPlayer.
        /// </summary>
        private void OnFullscreenDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShutdownPlayer();
        }
        private void OnControlsShown(object sender, RoutedEventArgs e)
        {
            ShutdownPlayer();
        }
        /// <summary>
        /// Called when playback starts. It restarts the position timer and posts the playing flag
        /// update to the UI thread.
        /// </summary>
        private void OnPositionTimerStarted(object sender, EventArgs e)
        {
            positionTimer?.Start();
            DispatcherHelper.CheckBeginInvokeOnUI(EnableToggleIsPlaying);
        }
        /// <summary>
        /// Called when playback stops. It stops the position timer and posts the clearing of the
        /// playing flag.
        /// </summary>
        private void OnPositionTimerStopped(object sender, EventArgs e)
        {
            positionTimer?.Stop();
            DispatcherHelper.CheckBeginInvokeOnUI(DisableToggleIsPlaying);
        }
        private void HideKeyboardPanel(object sender, RoutedEventArgs e)
        {
            var storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
            storyboard.Begin(KeyboardControl);
        }
        /// <summary>
        /// Opens the keyboard help panel with the same show storyboard that the EPG panel uses, or
        /// hides the panel if it is already visible.
        /// </summary>
        private void ToggleKeyboardPanel(object sender, RoutedEventArgs e)
        {
            if (KeyboardControl.Visibility != Visibility.Visible)
            {
                var storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370830440));
                storyboard.Begin(KeyboardControl);
            }
            else if (KeyboardControl.Visibility == Visibility.Visible)
            {
                HideKeyboardPanel(sender, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Removes the current item of the live view from its backing list. It does nothing when
        /// there is no current item.
        /// </summary>
        private void RemoveLiveItem(object sender, RoutedEventArgs e)
        {
            var entry = LiveSourceCollectionView.CurrentItem as M3UEntry;
            if (entry != null)
            {
                liveItems.Remove(entry);
            }
        }
        private void ClearLiveItems(object sender, RoutedEventArgs e)
        {
            liveItems.Clear();
        }
        private void RemoveVodItem(object sender, RoutedEventArgs e)
        {
            var entry = VodSourceCollectionView.CurrentItem as M3UEntry;
            if (entry != null)
            {
                vodItems.Remove(entry);
            }
        }
        private void ClearVodItems(object sender, RoutedEventArgs e)
        {
            vodItems.Clear();
        }
        private void RemoveSeriesItem(object sender, RoutedEventArgs e)
        {
            var entry = SeriesSourceCollectionView.CurrentItem as M3UEntry;
            if (entry != null)
            {
                seriesItems.Remove(entry);
            }
        }
        private void ClearSeriesItems(object sender, RoutedEventArgs e)
        {
            seriesItems.Clear();
        }
        /// <summary>
        /// Opens one file and decides what to do with it from its upper-cased extension. The file
        /// can be loaded as a playlist in the background, attached as a subtitle, or played
        /// directly.
        /// </summary>
        private void OpenPlaylistFile(object sender, RoutedEventArgs e)
        {
            var dialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = StringResolver.Resolve(-370827264),
                RestoreDirectory = true,
                Filter = LookupStrings.OpenFileFilter
            };

            // Cancelling the dialog returns without any change.
            if (dialog.ShowDialog(belreren.MainWindow.Instance).Value == false)
            {
                return;
            }

            var context = new OpenedFileContext();
            context.Page = this;
            context.FileName = dialog.FileName;
            context.Extension = libmpv.Extensions.StringExtensions.FastToUpper(libmpv.Extensions.StringExtensions.SafeExtension(context.FileName));
            var handler = new OpenedFileLoader();
            handler.Context = context;
            var extension = handler.Context.Extension;

            // For these two extensions the live list is cleared and a fresh
            // CancellationTokenSource is stored. A wait page is shown, and its Cancel button is
            // wired to the loader. The loading itself runs on the thread pool.
            if (extension == StringResolver.Resolve(-370830758) || extension == StringResolver.Resolve(-370830763))
            {
                liveItems.Clear();
                loadCancellation = new CancellationTokenSource();
                handler.WaitView = new PleaseWait();
                handler.WaitView.CancelClick += handler.OnCancelClick;
                ShowPage(handler.WaitView);
                Task.Run(() => handler.LoadPlaylistAsync(), loadCancellation.Token);
            }
            else if (extension == StringResolver.Resolve(-370830751) || extension == StringResolver.Resolve(-370830724) ||
                     extension == StringResolver.Resolve(-370830729) || extension == StringResolver.Resolve(-370830718))
            {
                // This branch needs loaded media. The old subtitle is removed before the new file
                // is added, and a notification shows the file name.
                if (Player.IsMediaLoaded)
                {
                    Player.RemoveSubtitle();
                    Player.AddSubtitle(handler.Context.FileName);
                    NotificationMessage = StringResolver.Resolve(-370829971) + libmpv.Extensions.StringExtensions.SafeFileName(handler.Context.FileName);
                }
            }
            else if (AsyncEnumerableExtensions.AnyEnumerable<string>(LookupStrings.MediaExtensions, handler.Context.HasExtension))
            {
                var logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                var title = libmpv.Extensions.StringExtensions.SafeFileName(handler.Context.FileName);
                liveItems.Clear();
                liveItems.Add(new M3UEntry(0, title, handler.Context.FileName, null, logoSize, null, null, null, 0, UrlTypeEnum.Live));
                PlayEntryAsync(new M3UEntry(0, title, handler.Context.FileName, null, logoSize, null, null, null, 0, UrlTypeEnum.Live));
            }
        }
        /// <summary>
        /// Both timer ticks send their work through DispatcherHelper.CheckInvokeOnUI, so the
        /// progress and info updates run on the UI thread.
        /// </summary>
        private void OnPositionTimerTick(object sender, EventArgs e)
        {
            DispatcherHelper.CheckInvokeOnUI(UpdatePlaybackProgress);
        }
        private void OnMediaInfoTimerTick(object sender, EventArgs e)
        {
            DispatcherHelper.CheckInvokeOnUI(ShowMediaInfo);
        }
    }
}
