/*
 * Sets up the video page once its view has loaded, through a resumable async method object. If no
 * file exists at playerPath, it awaits a prompt run on the UI thread and then finishes without
 * further setup. Otherwise it creates or reuses the MpvPlayer and applies OSD styling, the user
 * config and scripts. It then builds the audio-device menu and restores layout, repeat mode, clock
 * and slider values from ConfigMng.Instance before wiring input, drag-drop and timer handlers.
 * Most handlers live on one PlayerSetupContext that the audio menu context also points to.
 * AspectRatioCache supplies a single shared mouse-wheel handler that changes the volume while the
 * pointer is over the volume slider.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using libmpv.Extensions;
using libmpv.Foundation;
using libmpv.Host.Types;
using libmpv.Player;
using libmpv.Player.Keepopen;
using belreren;
using belreren.Helpers;
using static belreren.MainWindow;

namespace Playback
{
    public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
    {
        private sealed partial class VideoViewLoadedStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// 0 means suspended while the missing-player prompt is pending, and -2 means finished.
            /// Any other value on entry starts setup from the beginning, and the value is -1 while
            /// a step runs.
            /// </summary>
            public int State;
            /// <summary>
            /// Receives the outcome of the async void operation: SetResult on normal completion and
            /// SetException when any step throws.
            /// </summary>
            public AsyncVoidMethodBuilder Builder;
            public PlayerPage Page;
            /// <summary>
            /// Forwarded as the sender of the setup context.
            /// </summary>
            public object Context;
            public RoutedEventArgs RoutedArgs;
            /// <summary>
            /// Holds the prompt's awaiter across a suspension and is reset to default on resume.
            /// </summary>
            private TaskAwaiter PendingAwaiter;
            /// <summary>
            /// Owns the event handlers subscribed below. Clearing this field on exit does not end
            /// the object's life, because the subscribed delegates still reference it.
            /// </summary>
            private PlayerSetupContext SetupContext;
            private System.Collections.Generic.List<AudioDeviceEntry> AudioDevices;
            private AudioDeviceMenuContext DeviceMenu;
            /// <summary>
            /// Both paths are built under the application base directory and cleared once the
            /// player has loaded them.
            /// </summary>
            private string ConfigPath;
            private string ScriptsPath;
            private double PlaylistWidth;
            /// <summary>
            /// Always the negative of PlaylistWidth; it is used as the controls grid's right
            /// margin.
            /// </summary>
            private double PlaylistOffset;
            private int RepeatSetting;
            private DateTime StartedAt;
            private Storyboard ClockStoryboard;
            private Storyboard ClockStoryboardCopy;
            /// <summary>
            /// Expected range 0 to 3; it selects both the clock's corner and the index of the
            /// checked context-menu item.
            /// </summary>
            private int ClockAlignment;

            /// <summary>
            /// Runs the whole setup in one pass unless the prompt task is still pending. In that
            /// case it returns early and is called again with State 0 when the task completes. Both
            /// exits clear the held references and complete the builder.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int num = this.State;
                try
                {
                    TaskAwaiter awaiter;
                    if (num == 0)
                    {
                        // On resume, State is set back to -1 before GetResult, so a faulted prompt
                        // task lands in the catch block below. Setup is not run after the prompt;
                        // control falls through to SetResult.
                        awaiter = this.PendingAwaiter;
                        this.PendingAwaiter = default(TaskAwaiter);
                        this.State = (num = -1);
                        awaiter.GetResult();
                    }
                    else
                    {
                        this.SetupContext = new PlayerSetupContext();
                        this.SetupContext.owner = this.Page;
                        this.SetupContext.sender = this.Context;
                        if (!File.Exists(this.Page.playerPath))
                        {
                            // Runs ShowPlayerMissingAsync on the dispatcher at Send priority and
                            // awaits the Task it returns.
                            awaiter = DispatcherHelper.InvokeSynchronouslyOnUI<Task>(new Func<Task>(this.SetupContext.ShowPlayerMissingAsync), DispatcherPriority.Send).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                // Records State 0 and the awaiter, then registers this object as
                                // the continuation, so completion re-enters MoveNext through the
                                // resume branch.
                                this.State = (num = 0);
                                this.PendingAwaiter = awaiter;
                                VideoViewLoadedStateMachine stateMachine = this;
                                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, VideoViewLoadedStateMachine>(ref awaiter, ref stateMachine);
                                return;
                            }
                            // When the prompt has already completed, GetResult rethrows any fault,
                            // and otherwise the method completes without setting up the player.
                            awaiter.GetResult();
                        }
                        else
                        {
                            // The view and notifications stay hidden during setup and are shown
                            // again near the end.
                            this.Page.RefreshMenuItem.IsEnabled = false;
                            this.Page.VideoView.Visibility = Visibility.Hidden;
                            this.Page.Notifications.Visibility = Visibility.Collapsed;
                            // The player is created only on the first load and reused afterwards.
                            // The saved volume is truncated by the int cast, so 72.9 becomes 72.
                            if (this.Page.Player == null)
                            {
                                MpvPlayer mpvPlayer = new MpvPlayer(this.Page.playerPath);
                                mpvPlayer.Loop = false;
                                mpvPlayer.Volume = (int)ConfigMng.Instance.Volume;
                                mpvPlayer.AutoPlay = true;
                                mpvPlayer.KeepOpen = KeepOpen.Yes;
                                this.Page.Player = mpvPlayer;
                            }
                            if (this.Page.Player != null)
                            {
                                // OSD styling, config and scripts are applied on every load,
                                // including when the player is reused.
                                this.Page.Player.OsdFontSize = 25L;
                                this.Page.Player.OsdColor = "#FF9BCABB";
                                this.Page.Player.OsdBorderSize = 2L;
                                this.Page.Player.OsdBorderColor = "#FF9BCACB";
                                // Resolves to mpv_user.conf in the base directory, and the scripts
                                // folder to addin\mpv under it.
                                this.ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mpv_user.conf");
                                this.Page.Player.LoadConfig(this.ConfigPath);
                                this.ScriptsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "addin\\mpv");
                                this.Page.Player.LoadScripts(this.ScriptsPath);
                                this.Page.VideoView.Player = this.Page.Player;
                                this.ConfigPath = null;
                                this.ScriptsPath = null;
                            }
                            this.AudioDevices = this.Page.Player.AudioDeviceList();
                            // Mute stays disabled unless at least one audio device is listed.
                            this.Page.MuteMenuItem.IsEnabled = false;
                            if (this.AudioDevices != null && this.AudioDevices.Count > 0)
                            {
                                this.DeviceMenu = new AudioDeviceMenuContext();
                                this.DeviceMenu.Owner = this.SetupContext;
                                // With no saved device, the player's current device is adopted, or
                                // "Default" when that is empty. It is written back to the config,
                                // so later loads take the else branch, which pushes the saved name
                                // into the player.
                                if (ConfigMng.Instance.AudioDevice.IsNullOrEmpty())
                                {
                                    this.DeviceMenu.SelectedName = this.Page.Player.AudioDevice.TrimFast();
                                    if (this.DeviceMenu.SelectedName.IsNullOrEmpty())
                                    {
                                        this.DeviceMenu.SelectedName = "Default";
                                    }
                                    ConfigMng.Instance.AudioDevice = this.DeviceMenu.SelectedName;
                                }
                                else
                                {
                                    this.DeviceMenu.SelectedName = ConfigMng.Instance.AudioDevice.TrimFast();
                                    this.Page.Player.AudioDevice = this.DeviceMenu.SelectedName;
                                }
                                // Adds one menu item per listed device through the menu context,
                                // with no cancellation.
                                this.AudioDevices.ForEachEnumerable(new Action<AudioDeviceEntry>(this.DeviceMenu.AddAudioDeviceItem), default(CancellationToken));
                                this.Page.MuteMenuItem.IsEnabled = true;
                                this.DeviceMenu = null;
                            }
                            this.PlaylistWidth = ConfigMng.Instance.PlaylistWidth;
                            this.Page.ControlsGrid.Width = this.PlaylistWidth;
                            // Example: a width of 300 gives 300 - 600 = -300, so the grid gets a
                            // right margin of -300.
                            this.PlaylistOffset = this.PlaylistWidth - (this.PlaylistWidth * 2.0);
                            this.Page.ControlsGrid.Margin = new Thickness(0.0, 0.0, this.PlaylistOffset, 0.0);
                            // Any exception from the repeat-mode setup, such as a missing
                            // resource, is discarded and loading continues.
                            try
                            {
                                this.RepeatSetting = ConfigMng.Instance.RepeatMode;
                                // 0 maps to Off and 1 to One; every other value, negative ones
                                // included, maps to All. Each case also sets
                                // FullscreenIconPath.Data to a geometry resource.
                                switch (this.RepeatSetting)
                                {
                                    case 0:
                                    {
                                        this.Page.SetRepeatMode(RepeatMode.Off);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>(StringResolver.Resolve(-370830238));
                                        break;
                                    }
                                    case 1:
                                    {
                                        this.Page.SetRepeatMode(RepeatMode.One);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>(StringResolver.Resolve(-370830199));
                                        break;
                                    }
                                    default:
                                    {
                                        this.Page.SetRepeatMode(RepeatMode.All);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>(StringResolver.Resolve(-370830192));
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // The pointer position and the activity time are reset before the idle
                            // timer starts, so the first idle check measures from this load.
                            this.Page.lastMousePosition = new Point(0.0, 0.0);
                            this.Page.VideoView.VideoMouseDown += this.SetupContext.OnMouseDown;
                            this.Page.VideoView.VideoMouseUp += this.SetupContext.OnRightButtonMouse;
                            this.Page.lastActivity = DateTime.UtcNow;
                            this.Page.VideoView.VideoMouseMove += this.SetupContext.OnMouseMoveTrack;
                            this.Page.VideoView.VideoMouseLeave += this.SetupContext.ResetIdleTimer;
                            // Every 500 ms at Background priority, OnIdleCheck is called on the
                            // setup context.
                            this.Page.hideControlsTimer = new DispatcherTimer(DispatcherPriority.Background)
                            {
                                Interval = TimeSpan.FromMilliseconds(500.0),
                                IsEnabled = true
                            };
                            this.Page.hideControlsTimer.Tick += this.SetupContext.OnIdleCheck;
                            this.Page.hideControlsTimer.Start();
                            // Created disabled, so the clock ticks only when the digital clock
                            // setting is on.
                            this.Page.digitalClockTimer = new DispatcherTimer(DispatcherPriority.Background)
                            {
                                Interval = TimeSpan.FromSeconds(1.0),
                                IsEnabled = false
                            };
                            this.Page.digitalClockTimer.Tick += this.SetupContext.UpdateClock;
                            if (ConfigMng.Instance.IsDigitalClock)
                            {
                                // Seeds the clock with the current local time, so it is correct
                                // before the first tick one second later.
                                this.StartedAt = DateTime.Now;
                                this.Page.DigitalClock.Hours = this.StartedAt.Hour;
                                this.Page.DigitalClock.Minutes = this.StartedAt.Minute;
                                this.Page.DigitalClock.Seconds = this.StartedAt.Second;
                                this.ClockStoryboard = this.Page.GetResource<Storyboard>("ClockStoryboard");
                                // Begins a clone of the resource storyboard on the clock rather
                                // than the resource instance itself.
                                this.ClockStoryboardCopy = this.ClockStoryboard.Clone();
                                this.ClockStoryboardCopy.Begin(this.Page.DigitalClock);
                                this.Page.digitalClockTimer.Start();
                                this.ClockStoryboard = null;
                                this.ClockStoryboardCopy = null;
                            }
                            this.ClockAlignment = ConfigMng.Instance.DigitalClockAlignment;
                            // Margins keep the clock 50 units from the side and top edges and 110
                            // from the bottom. Alignment 1, for example, puts it bottom-right with
                            // right 50 and bottom 110.
                            switch (this.ClockAlignment)
                            {
                                case 0:
                                {
                                    this.Page.DigitalClock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                    this.Page.DigitalClock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    this.Page.DigitalClock.Margin = new Thickness(0.0, 50.0, 50.0, 0.0);
                                    break;
                                }
                                case 1:
                                {
                                    this.Page.DigitalClock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                    this.Page.DigitalClock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                    this.Page.DigitalClock.Margin = new Thickness(0.0, 0.0, 50.0, 110.0);
                                    break;
                                }
                                case 2:
                                {
                                    this.Page.DigitalClock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    this.Page.DigitalClock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    this.Page.DigitalClock.Margin = new Thickness(50.0, 50.0, 0.0, 0.0);
                                    break;
                                }
                                case 3:
                                {
                                    this.Page.DigitalClock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    this.Page.DigitalClock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                    this.Page.DigitalClock.Margin = new Thickness(50.0, 0.0, 0.0, 110.0);
                                    break;
                                }
                            }
                            // The range check keeps the index within 0 to 3. The cast needs the
                            // matching context-menu item to be a MenuItem.
                            if (this.Page.DigitalClock.ContextMenu != null && this.ClockAlignment >= 0 && this.ClockAlignment < 4)
                            {
                                ((MenuItem)this.Page.DigitalClock.ContextMenu.Items[this.ClockAlignment]).IsChecked = true;
                            }
                            // The view and notifications become visible and the controls grid is
                            // collapsed once handlers and layout are set.
                            this.Page.VideoView.Visibility = Visibility.Visible;
                            this.Page.ControlsGrid.Visibility = Visibility.Collapsed;
                            this.Page.SlidePlaylist();
                            this.Page.Notifications.Visibility = Visibility.Visible;
                            // Double-clicks on the three grids route to their own handlers, while
                            // key presses on the grids and the video view share HandleKeyDown.
                            this.Page.ChannelGrid.MouseDoubleClick += this.Page.OnLiveRowClick;
                            this.Page.MovieGrid.MouseDoubleClick += this.Page.OnVodRowClick;
                            this.Page.SeriesGrid.MouseDoubleClick += this.Page.OnSeriesRowClick;
                            this.Page.ChannelGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.MovieGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.SeriesGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.VideoView.VideoPreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.VideoView.VideoDragDrop += this.SetupContext.OnFilesDropped;
                            MouseWheelEventHandler value;
                            // The first load creates the handler and stores it in a static field;
                            // later loads subscribe that same delegate instance.
                            if ((value = AspectRatioCache.MouseWheelHandler) == null)
                            {
                                value = (AspectRatioCache.MouseWheelHandler = new MouseWheelEventHandler(AspectRatioCache.Instance.OnPreviewMouseWheel));
                            }
                            this.Page.PreviewMouseWheel += value;
                            this.Page.VideoView.VideoMouseWheel += this.Page.OnVolumeWheel;
                            // The page and the channel grid both accept drops, with the same Drop
                            // and DragEnter handlers.
                            this.Page.AllowDrop = true;
                            this.Page.Drop += this.Page.OnDrop;
                            this.Page.DragEnter += this.Page.OnDragOver;
                            this.Page.ChannelGrid.AllowDrop = true;
                            this.Page.ChannelGrid.Drop += this.Page.OnDrop;
                            this.Page.ChannelGrid.DragEnter += this.Page.OnDragOver;
                            this.Page.BrightnessSlider.Value = ConfigMng.Instance.Contrast;
                            this.Page.BrightnessSlider2.Value = ConfigMng.Instance.Brightness;
                            this.Page.SaturationSlider.Value = ConfigMng.Instance.Saturation;
                            this.Page.HueSlider.Value = ConfigMng.Instance.Hue;
                            // Checks the first aspect item. An empty menu or a non-MenuItem entry
                            // throws, and that exception is ignored.
                            try
                            {
                                ((MenuItem)this.Page.AspectMenu.Items[0]).IsChecked = true;
                            }
                            catch
                            {
                            }
                            MainWindow.DisableScreenSaver();
                            MainWindow.HideContent();
                            // Makes the page its own focus scope and gives it focus within that
                            // scope.
                            FocusManager.SetIsFocusScope(this.Page, true);
                            FocusManager.SetFocusedElement(this.Page, this.Page);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // On failure, the state becomes finished, the held references are released,
                    // and the exception goes to the builder.
                    this.State = -2;
                    this.SetupContext = null;
                    this.AudioDevices = null;
                    this.Builder.SetException(exception);
                    return;
                }
                // Reached after full setup and also after the missing-player prompt completes
                // synchronously.
                this.State = -2;
                this.SetupContext = null;
                this.AudioDevices = null;
                this.Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Holds one shared instance and static delegate fields, so the same handler object is
        /// reused across pages and loads.
        /// </summary>
        private sealed class AspectRatioCache
        {
            public static readonly AspectRatioCache Instance = new AspectRatioCache();
            public static Func<object, bool> PredicateCache;
            public static MouseWheelEventHandler MouseWheelHandler;

            /// <summary>
            /// Returns true only for a checked MenuItem; null or any other object gives false.
            /// </summary>
            internal bool IsCheckedItem(object item)
            {
                return item is MenuItem menuItem && menuItem.IsChecked;
            }

            internal void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
            {
                // Acts only when the sender is a PlayerPage whose volume slider is under the
                // pointer; otherwise the event continues routing untouched.
                if (sender is PlayerPage page && page.VolumeSlider.IsMouseOver)
                {
                    // Each wheel event moves the volume by a fixed 5, whatever the delta's size: a
                    // delta of 120 adds 5, -240 subtracts 5, and 0 also subtracts 5.
                    page.VolumePlayer = e.Delta > 0 ? page.VolumePlayer + 5.0 : page.VolumePlayer - 5.0;
                    e.Handled = true;
                }
            }
        }
    }
}
