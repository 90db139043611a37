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
        private sealed partial class ClickStateMachine : IAsyncStateMachine
        {
            void IAsyncStateMachine.MoveNext()
            {
                int num = this.State;
                try
                {
                    TaskAwaiter awaiter;
                    if (num == 0)
                    {
                        awaiter = this.PendingAwaiter;
                        this.PendingAwaiter = default(TaskAwaiter);
                        this.State = (num = -1);
                        awaiter.GetResult();
                    }
                    else
                    {
                        this.AudioSettings = new AudioDeviceOptions();
                        this.AudioSettings.owner = this.Page;
                        this.AudioSettings.sender = this.Context;
                        if (!File.Exists(this.Page.playerPath))
                        {
                            awaiter = DispatcherHelper.InvokeSynchronouslyOnUI<Task>(new Func<Task>(this.AudioSettings.ShowExitPromptAsync), DispatcherPriority.Send).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                this.State = (num = 0);
                                this.PendingAwaiter = awaiter;
                                ClickStateMachine stateMachine = this;
                                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, ClickStateMachine>(ref awaiter, ref stateMachine);
                                return;
                            }
                            awaiter.GetResult();
                        }
                        else
                        {
                            this.Page.RefreshMenuItem.IsEnabled = false;
                            this.Page.VideoView.Visibility = Visibility.Hidden;
                            this.Page.Notifications.Visibility = Visibility.Collapsed;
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
                                this.Page.Player.OsdFontSize = 25L;
                                this.Page.Player.OsdColor = "#FF9BCABB";
                                this.Page.Player.OsdBorderSize = 2L;
                                this.Page.Player.OsdBorderColor = "#FF9BCACB";
                                this.Label = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mpv_user.conf");
                                this.Page.Player.LoadConfig(this.Label);
                                this.Tag = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "addin\\mpv");
                                this.Page.Player.LoadScripts(this.Tag);
                                this.Page.VideoView.Player = this.Page.Player;
                                this.Label = null;
                                this.Tag = null;
                            }
                            this.AudioDevices = this.Page.Player.AudioDeviceList();
                            this.Page.MuteMenuItem.IsEnabled = false;
                            if (this.AudioDevices != null && this.AudioDevices.Count > 0)
                            {
                                this.Transition = new AudioDeviceMenuContext();
                                this.Transition.Owner = this.AudioSettings;
                                if (ConfigMng.Instance.AudioDevice.IsNullOrEmpty())
                                {
                                    this.Transition.SelectedName = this.Page.Player.AudioDevice.TrimFast();
                                    if (this.Transition.SelectedName.IsNullOrEmpty())
                                    {
                                        this.Transition.SelectedName = "Default";
                                    }
                                    ConfigMng.Instance.AudioDevice = this.Transition.SelectedName;
                                }
                                else
                                {
                                    this.Transition.SelectedName = ConfigMng.Instance.AudioDevice.TrimFast();
                                    this.Page.Player.AudioDevice = this.Transition.SelectedName;
                                }
                                this.AudioDevices.ForEachEnumerable(new Action<AudioDeviceEntry>(this.Transition.AddAudioDeviceItem), default(CancellationToken));
                                this.Page.MuteMenuItem.IsEnabled = true;
                                this.Transition = null;
                            }
                            this.StartOpacity = ConfigMng.Instance.PlaylistWidth;
                            this.Page.ControlsGrid.Width = this.StartOpacity;
                            this.EndOpacity = this.StartOpacity - (this.StartOpacity * 2.0);
                            this.Page.ControlsGrid.Margin = new Thickness(0.0, 0.0, this.EndOpacity, 0.0);
                            try
                            {
                                this.Elapsed = ConfigMng.Instance.RepeatMode;
                                switch (this.Elapsed)
                                {
                                    case 0:
                                    {
                                        this.Page.SetSearchFilter(RepeatMode.Off);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>("m0,0 v24 h24 v-24 z m8,12 h-4 v-8h-2v10h6v-2z m7.5,0 c0,-1.1 -0.9,-2 -2,-2s-2,0.9 -2,2 0.9,2 2,2 2,-0.9 2,-2z");
                                        break;
                                    }
                                    case 1:
                                    {
                                        this.Page.SetSearchFilter(RepeatMode.One);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>("m0,0 v24 h24 v-24z m10,4v5h3v-3h2v6h-4v-3h-3v-3h2zm1.5,9h1.5v-3h-6v6h3v3h-3v-3z");
                                        break;
                                    }
                                    default:
                                    {
                                        this.Page.SetSearchFilter(RepeatMode.All);
                                        this.Page.FullscreenIconPath.Data = this.Page.GetResource<Geometry>("m0,0 v24 h24 v-24 z m7.356,12.894 c0.445,-0.395 1.112,-0.592 2,-0.592 0.784,0 1.435,0.213 1.952,0.639 0.518,0.427 0.851,1.055 1,1.885 l-1.956,0.252 c-0.036,-0.351 -0.262,-0.624 -0.677,-0.819 -0.217,-0.103 -0.436,-0.155 -0.66,-0.155 -0.366,0 -0.662,0.126 -0.888,0.376 -0.226,0.25 -0.339,0.602 -0.339,1.056 0,0.38 0.101,0.682 0.304,0.907 0.203,0.224 0.489,0.337 0.858,0.337 0.582,0 0.957,-0.262 1.127,-0.786l1.944,0.167c-0.253,1.018 -1.005,1.527 -2.256,1.527 -0.82,0 -1.504,-0.26 -2.052,-0.781 -0.548,-0.521 -0.822,-1.21 -0.822,-2.069 0.002,-0.873 0.224,-1.554 0.669,-1.949zm6.946,3.2 h-2.725l-0.512,1.812h-1.907l2.2,-7h2.144l2.175,7h-2.02z");
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            this.Page.lastMousePosition = new Point(0.0, 0.0);
                            this.Page.VideoView.VideoMouseDown += this.AudioSettings.OnMouseDown;
                            this.Page.VideoView.VideoMouseUp += this.AudioSettings.OnRightButtonMouse;
                            this.Page.lastActivity = DateTime.UtcNow;
                            this.Page.VideoView.VideoMouseMove += this.AudioSettings.OnMouseMoveTrack;
                            this.Page.VideoView.VideoMouseLeave += this.AudioSettings.ResetIdleTimer;
                            this.Page.hideControlsTimer = new DispatcherTimer(DispatcherPriority.Background)
                            {
                                Interval = TimeSpan.FromMilliseconds(500.0),
                                IsEnabled = true
                            };
                            this.Page.hideControlsTimer.Tick += this.AudioSettings.OnIdleCheck;
                            this.Page.hideControlsTimer.Start();
                            this.Page.clockTimer2 = new DispatcherTimer(DispatcherPriority.Background)
                            {
                                Interval = TimeSpan.FromSeconds(1.0),
                                IsEnabled = false
                            };
                            this.Page.clockTimer2.Tick += this.AudioSettings.UpdateClock;
                            if (ConfigMng.Instance.IsDigitalClock)
                            {
                                this.StartedAt = DateTime.Now;
                                this.Page.DigitalClock.Hours = this.StartedAt.Hour;
                                this.Page.DigitalClock.Minutes = this.StartedAt.Minute;
                                this.Page.DigitalClock.Seconds = this.StartedAt.Second;
                                this.ShowStoryboard = this.Page.GetResource<Storyboard>("ClockStoryboard");
                                this.HideStoryboard = this.ShowStoryboard.Clone();
                                this.HideStoryboard.Begin(this.Page.DigitalClock);
                                this.Page.clockTimer2.Start();
                                this.ShowStoryboard = null;
                                this.HideStoryboard = null;
                            }
                            this.Step = ConfigMng.Instance.DigitalClockAlignment;
                            this.Phase = this.Step;
                            switch (this.Phase)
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
                            if (this.Page.DigitalClock.ContextMenu != null && this.Step >= 0 && this.Step < 4)
                            {
                                ((MenuItem)this.Page.DigitalClock.ContextMenu.Items[this.Step]).IsChecked = true;
                            }
                            this.Page.VideoView.Visibility = Visibility.Visible;
                            this.Page.ControlsGrid.Visibility = Visibility.Collapsed;
                            this.Page.SlidePlaylist();
                            this.Page.Notifications.Visibility = Visibility.Visible;
                            this.Page.ChannelGrid.MouseDoubleClick += this.Page.OnLiveRowClick;
                            this.Page.MovieGrid.MouseDoubleClick += this.Page.OnVodRowClick;
                            this.Page.SeriesGrid.MouseDoubleClick += this.Page.OnSeriesRowClick;
                            this.Page.ChannelGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.MovieGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.SeriesGrid.PreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.VideoView.VideoPreviewKeyDown += this.Page.HandleKeyDown;
                            this.Page.VideoView.VideoDragDrop += this.AudioSettings.OnFilesDropped;
                            MouseWheelEventHandler value;
                            if ((value = AspectRatioCache.MouseWheelHandler) == null)
                            {
                                value = (AspectRatioCache.MouseWheelHandler = new MouseWheelEventHandler(AspectRatioCache.Instance.OnPreviewMouseWheel));
                            }
                            this.Page.PreviewMouseWheel += value;
                            this.Page.VideoView.VideoMouseWheel += this.Page.OnVolumeWheel;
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
                            try
                            {
                                ((MenuItem)this.Page.AspectMenu.Items[0]).IsChecked = true;
                            }
                            catch
                            {
                            }
                            MainWindow.DisableScreenSaver();
                            MainWindow.HideContent();
                            FocusManager.SetIsFocusScope(this.Page, true);
                            FocusManager.SetFocusedElement(this.Page, this.Page);
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.State = -2;
                    this.AudioSettings = null;
                    this.AudioDevices = null;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.AudioSettings = null;
                this.AudioDevices = null;
                this.Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine e)
            {
            }
        }
    }
}
