/*
 * Handles the player page's menu commands, overlays and recording controls, with most state kept
 * in page fields, the shared ConfigMng.Instance settings and the Player object. Clipboard paste
 * sorts the text by its extension and either loads entries on a worker task behind a wait page or
 * plays the text at once as a live entry. Aspect ratio, clock corner, repeat mode and picture
 * sliders each push a value to the Player and mirror it in menu check marks and saved settings.
 * Recording runs from a schedule panel: ApplyRecordingSchedule registers times with
 * SchedulerService and starts scheduleTimer, whose ticks go through CheckScheduledRecordings.
 * ShutdownPlayer cancels pending work, stops timers, unhooks handlers and leaves the page.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using libmpv.Extensions;
using libmpv.Host.Types;
using libmpv.Player;
using libmpv.VistaDialog;
using belreren;
using belreren.Controls.Subtitles;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.Pages.Other;
using belreren.Scheduling;
using static belreren.MainWindow;

#nullable disable
namespace Playback;

public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
{
  /// <summary>
  /// Reads clipboard text and routes it by extension; text holding neither of the two resolved
  /// markers does nothing except return focus to RootPage.
  /// </summary>
  private void PasteFromClipboard(object sender, RoutedEventArgs e)
  {
    if (Clipboard.ContainsText(TextDataFormat.Text))
    {
      // The state objects are chained (selection.Context, adder.owner, loading.Owner), so the
      // callbacks started below reach the clipboard text through that chain rather than through
      // arguments.
      ClipboardState clipboardState = new ClipboardState();
      clipboardState.Page = this;
      clipboardState.Label = Clipboard.GetText(TextDataFormat.Text);
      // Number is the index of the first of the two markers found, or -1; only its -1 test decides
      // anything here.
      clipboardState.Number = clipboardState.Label.IndexOfAnyArray(new string[2]
      {
        StringResolver.Resolve(-370828545),
        StringResolver.Resolve(-370830691)
      });
      if (clipboardState.Number != -1)
      {
        TrackSelectionContext selection = new TrackSelectionContext();
        selection.Context = clipboardState;
        // If the label holds the resolved marker (case-insensitive), a fixed extension is used;
        // otherwise the extension is taken from the label itself.
        selection.Extension = selection.Context.Label.FastIndexOfStringInsensitive(StringResolver.Resolve(-370830698)) == -1 ? selection.Context.Label.SafeExtension() : StringResolver.Resolve(-370829509);
        EntryAdder adder = new EntryAdder();
        adder.owner = selection;
        string extension = adder.owner.Extension.FastToUpper();
        // Comparisons use the upper-cased extension, so the resolved strings are matched
        // case-insensitively only if they are upper case themselves.
        if (extension == StringResolver.Resolve(-370830758))
        {
          // The live list is emptied and loadCancellation replaced before the worker starts, so
          // AddEntriesAsync fills a fresh list under a token that ShutdownPlayer can cancel.
          liveItems.Clear();
          loadCancellation = new CancellationTokenSource();
          adder.waitPage = new PleaseWait();
          adder.waitPage.CancelClick += new RoutedEventHandler(adder.OnCancelRequested);
          ShowPage(adder.waitPage);
          // The token passed to Task.Run only stops the task if it is cancelled before it starts;
          // cancelling later relies on the wait page's cancel handler.
          Task.Run(new Func<Task>(adder.AddEntriesAsync), loadCancellation.Token);
        }
        else if (extension == StringResolver.Resolve(-370830751) || extension == StringResolver.Resolve(-370830724) || extension == StringResolver.Resolve(-370830729) || extension == StringResolver.Resolve(-370830718))
        {
          // These four extensions are handled only while media is loaded; otherwise the paste is
          // silently dropped.
          if (Player.IsMediaLoaded)
          {
            LoadingPageContext loading = new LoadingPageContext();
            loading.Owner = adder;
            // The wait page's cancel button is collapsed because this load gets no cancellation
            // token.
            loading.WaitPage = new PleaseWait()
            {
              CancelButton = {
                Visibility = Visibility.Collapsed
              }
            };
            ShowPage(loading.WaitPage);
            Task.Run(new Action(loading.Run));
          }
        }
        else
        {
          // Any other extension is treated as one direct stream: a single entry is added on the UI
          // thread and played straight away as a Live entry built from the file name and the
          // configured logo size.
          adder.name = adder.owner.Context.Label.SafeFileName();
          adder.logoSize = ConfigMng.Instance.LogoSize;
          DispatcherHelper.CheckBeginInvokeOnUI(new Action(adder.AddEntry));
          PlayEntryAsync(new M3UEntry(0, adder.name, adder.owner.Context.Label, (string) null, adder.logoSize, (string) null, (string) null, (string) null, 0, UrlTypeEnum.Live));
        }
      }
    }
    // Runs on every path, including when the clipboard holds no text, so keyboard focus returns to
    // the page after the menu closes.
    RootPage.Focus();
  }

  /// <summary>
  /// Copies the playing URL to the clipboard and confirms with a notification; nothing happens when
  /// the URL is empty.
  /// </summary>
  private void CopyCurrentUrl(object sender, RoutedEventArgs e)
  {
    if (!Player.CurrentUrl.Any())
      return;
    Clipboard.SetData(DataFormats.Text, Player.CurrentUrl);
    NotificationMessage = StringResolver.Resolve(-370830683);
  }

  /// <summary>
  /// Applies the clicked menu item's header as the aspect ratio; an empty header falls back to a
  /// resolved default value, which is then also used to tick the matching item.
  /// </summary>
  private void SetAspectRatioFromMenu(object sender, RoutedEventArgs e)
  {
    if (!(sender is MenuItem menuItem))
      return;
    aspectRatio = menuItem.Header.ToString();
    if (aspectRatio.IsNullOrEmpty())
      aspectRatio = StringResolver.Resolve(-370831033);
    Player.AspectRatio = aspectRatio;
    CheckAspectMenuItem(aspectRatio);
    NotificationMessage = StringResolver.Resolve(-370830652) + aspectRatio + StringResolver.Resolve(-370820473);
    MainWindow.Log.WriteLog(StringResolver.Resolve(-370830616) + aspectRatio + StringResolver.Resolve(-370820473));
  }

  /// <summary>
  /// Steps to the next aspect item after the ticked one, wrapping to the first item otherwise; with
  /// 10 items, ticks at index 0 to 6 advance (index 6 moves to 7), while a tick at 7 or none at all
  /// wraps to index 0, so indices 8 and 9 are never reached by cycling.
  /// </summary>
  private void CycleAspectRatio(object sender, RoutedEventArgs e)
  {
    // The predicate delegate is built once and cached on AspectRatioCache, so repeated cycling
    // does not allocate a new delegate.
    int checkedIndex = this.AspectMenu.Items.IndexOfEnumerable<object>(AspectRatioCache.PredicateCache ?? (AspectRatioCache.PredicateCache = new Func<object, bool>(AspectRatioCache.Instance.IsCheckedItem)));
    if (checkedIndex != -1 && checkedIndex < this.AspectMenu.Items.Count - 3)
    {
      ((MenuItem) this.AspectMenu.Items[checkedIndex]).IsChecked = false;
      if (!(this.AspectMenu.Items[checkedIndex + 1] is MenuItem menuItem1))
        return;
      this.aspectRatio = menuItem1.Header.ToString();
      if (this.aspectRatio.IsNullOrEmpty())
        this.aspectRatio = StringResolver.Resolve(-370831033);
      this.Player.AspectRatio = this.aspectRatio;
      menuItem1.IsChecked = true;
      this.NotificationMessage = StringResolver.Resolve(-370830652) + this.aspectRatio + StringResolver.Resolve(-370820473);
      MainWindow.Log.WriteLog(StringResolver.Resolve(-370830616) + this.aspectRatio + StringResolver.Resolve(-370820473));
    }
    else
    {
      // The wrap branch ticks by header through CheckAspectMenuItem, which also clears whichever
      // item was ticked before.
      if (!(this.AspectMenu.Items[0] is MenuItem menuItem2))
        return;
      this.aspectRatio = menuItem2.Header.ToString();
      if (this.aspectRatio.IsNullOrEmpty())
        this.aspectRatio = StringResolver.Resolve(-370831033);
      this.Player.AspectRatio = this.aspectRatio;
      CheckAspectMenuItem(this.aspectRatio);
      this.NotificationMessage = StringResolver.Resolve(-370830652) + this.aspectRatio + StringResolver.Resolve(-370820473);
      MainWindow.Log.WriteLog(StringResolver.Resolve(-370830616) + this.aspectRatio + StringResolver.Resolve(-370820473));
    }
  }

  /// <summary>
  /// Moves the clock to a corner chosen by the menu item's Uid: 0 top-right, 1 bottom-right, 2
  /// top-left, 3 bottom-left; bottom corners keep 110 pixels from the bottom edge, top corners 50.
  /// </summary>
  private void SetClockAlignment(object sender, RoutedEventArgs e)
  {
    if (!(sender is MenuItem menuItem))
      return;
    int position = FastNumber.ParseInt(menuItem.Uid);
    switch (position)
    {
      case 0:
        DigitalClock.HorizontalAlignment = HorizontalAlignment.Right;
        DigitalClock.VerticalAlignment = VerticalAlignment.Top;
        DigitalClock.Margin = new Thickness(0.0, 50.0, 50.0, 0.0);
        break;
      case 1:
        DigitalClock.HorizontalAlignment = HorizontalAlignment.Right;
        DigitalClock.VerticalAlignment = VerticalAlignment.Bottom;
        DigitalClock.Margin = new Thickness(0.0, 0.0, 50.0, 110.0);
        break;
      case 2:
        DigitalClock.HorizontalAlignment = HorizontalAlignment.Left;
        DigitalClock.VerticalAlignment = VerticalAlignment.Top;
        DigitalClock.Margin = new Thickness(50.0, 50.0, 0.0, 0.0);
        break;
      case 3:
        DigitalClock.HorizontalAlignment = HorizontalAlignment.Left;
        DigitalClock.VerticalAlignment = VerticalAlignment.Bottom;
        DigitalClock.Margin = new Thickness(50.0, 0.0, 0.0, 110.0);
        break;
    }
    // The previous alignment is read from settings before it is overwritten below, so its menu
    // item can be unticked; an Uid outside 0..3 changes neither layout nor ticks but is still
    // saved.
    int alignment = ConfigMng.Instance.DigitalClockAlignment;
    if (DigitalClock.ContextMenu != null && alignment < 4 && position < 4)
    {
      ((MenuItem) DigitalClock.ContextMenu.Items[alignment]).IsChecked = false;
      ((MenuItem) DigitalClock.ContextMenu.Items[position]).IsChecked = true;
    }
    ConfigMng.Instance.DigitalClockAlignment = position;
  }

  /// <summary>
  /// Ticks every MenuItem whose header text equals the given header and unticks the rest;
  /// non-MenuItem entries are skipped, and an unmatched header leaves nothing ticked.
  /// </summary>
  private void CheckAspectMenuItem(string header)
  {
    for (int index = 0; index < this.AspectMenu.Items.Count; ++index)
    {
      if (this.AspectMenu.Items[index] is MenuItem menuItem)
      {
        string str = menuItem.Header.ToString();
        menuItem.IsChecked = str == header;
      }
    }
  }

  /// <summary>
  /// Returns the page to its no-media state: overlays, logo, notification, track menus, slider and
  /// time labels are reset.
  /// </summary>
  private void ResetPlaybackState()
  {
    // The info overlay text is cleared only when its timer was running, so an idle overlay is left
    // untouched.
    if (mediaInfoTimer is {IsEnabled: true})
    {
      mediaInfoTimer.Stop();
      Player.ShowText(StringExtensions.Empty, StringResolver.Resolve(-370830386));
    }
    InfoMenuItem.IsEnabled = false;
    IsBuffering = false;
    EpgNotification = null;
    this.LogoImage.Visibility = Visibility.Collapsed;
    this.LogoImage.Source = null;
    // The Player is stopped only when the position timer was running, which ties the stop to
    // playback having been active.
    if (positionTimer is {IsEnabled: true})
    {
      positionTimer.Stop();
      Player.Stop();
      MainWindow.Log.WriteLog(StringResolver.Resolve(-370830376));
    }
    this.NotificationText.Visibility = Visibility.Collapsed;
    ClearTrackMenusOnUI();
    ToggleIsPlaying = false;
    this.PositionSlider.Value = 0.0;
    // The slider is reset to 0 of 100 so it has a neutral range until the next media reports its
    // duration.
    this.PositionSlider.Maximum = 100.0;
    MediaLoadedVisibility = Visibility.Collapsed;
    this.OpenMenuItem.IsEnabled = false;
    this.RecordMenuItem.IsChecked = false;
    // Resource lookup failures are swallowed so a missing brush cannot abort the rest of the
    // reset.
    try
    {
      this.MuteIconPath.Fill = this.GetResource<Brush>(StringResolver.Resolve(-370826983));
    }
    catch
    {
    }
    DurationTime = StringResolver.Resolve(-370831019);
    PositionTime = StringResolver.Resolve(-370831019);
  }

  /// <summary>
  /// Tears the player page down and returns to the library; the page is removed even if unhooking
  /// throws, because both cleanup blocks swallow exceptions.
  /// </summary>
  private void ShutdownPlayer()
  {
    // The shutdown flag is raised first so handlers still in flight can see the page is closing.
    isShutDown = true;
    // Each token source is cancelled, disposed and nulled, so later null-conditional calls on it
    // do nothing instead of touching a disposed object.
    epgLoadCts?.Cancel();
    epgLoadCts?.Dispose();
    epgLoadCts = null;
    loadCancellation?.Cancel();
    loadCancellation?.Dispose();
    loadCancellation = null;
    liveLoadCts?.Cancel();
    liveLoadCts?.Dispose();
    liveLoadCts = null;
    digitalClockTimer?.Stop();
    holdTimer?.Stop();
    positionTimer?.Stop();
    hideControlsTimer?.Stop();
    mediaInfoTimer?.Stop();
    SetRepeatMode(RepeatMode.Off);
    SetSelectedEntry(null);
    // Settings are saved before the player is stopped, so values changed during the session are
    // written even if the stop fails.
    ConfigMng.SaveConfig();
    MainWindow.Log.WriteLog(StringResolver.Resolve(-370807527));
    try
    {
      if (Player != null)
      {
        IsBuffering = false;
        Player.Stop();
        // Player events are removed only when the hooked flag says they were added.
        if (GetPlayerEventsHooked())
        {
          Player.MediaPaused -= new EventHandler(OnPositionTimerStopped);
          Player.MediaResumed -= new EventHandler(OnPositionTimerStarted);
          Player.MediaLoaded -= new EventHandler(OnMediaLoadedAsync);
          Player.MediaError -= new EventHandler<MpvErrorEventArgs>(OnPlayerErrorAsync);
          Player.MediaFinished -= new EventHandler(OnPlaybackEndedAsync);
          Player.MediaUnloaded -= new EventHandler(OnSourceChangedAsync);
        }
      }
    }
    catch
    {
    }
    try
    {
      if (VideoView != null)
      {
        VideoView.VideoMouseWheel -= new VideoMouseEventHandler<MouseWheelDeltaEventArgs>(OnVolumeWheel);
        VideoView.VideoPreviewKeyDown -= new KeyEventHandler(HandleKeyDown);
      }
      this.ChannelGrid.MouseDoubleClick -= new MouseButtonEventHandler(OnLiveRowClick);
      this.MovieGrid.MouseDoubleClick -= new MouseButtonEventHandler(OnVodRowClick);
      this.SeriesGrid.MouseDoubleClick -= new MouseButtonEventHandler(OnSeriesRowClick);
      this.ChannelGrid.PreviewKeyDown -= new KeyEventHandler(HandleKeyDown);
      this.MovieGrid.PreviewKeyDown -= new KeyEventHandler(HandleKeyDown);
      this.SeriesGrid.PreviewKeyDown -= new KeyEventHandler(HandleKeyDown);
      Drop -= new DragEventHandler(OnDrop);
      DragEnter -= new DragEventHandler(OnDragOver);
      this.ChannelGrid.Drop -= new DragEventHandler(OnDrop);
      this.ChannelGrid.DragEnter -= new DragEventHandler(OnDragOver);
      MainWindow.EnableScreenSaver();
    }
    catch
    {
    }
    // Navigation happens last, after every timer, token and handler has been released.
    MainWindow.ShowContent();
    MainWindow.SwitchState(MainWindow.ViewState.Normal);
    MainWindow.RemovePage();
    LibraryPage.Restore();
  }

  /// <summary>
  /// Makes the page its own focus scope and focuses it, so keyboard shortcuts reach the page after
  /// a click anywhere on it.
  /// </summary>
  private void FocusPageOnClick(object sender, MouseButtonEventArgs e)
  {
    FocusManager.SetIsFocusScope((DependencyObject) this, true);
    FocusManager.SetFocusedElement((DependencyObject) this, (IInputElement) this);
  }

  /// <summary>
  /// Toggles mpv's on-screen info: it starts only when media is loaded and the overlay timer is
  /// idle, and stops only when the timer is running; with no media and an idle timer nothing
  /// happens.
  /// </summary>
  private void ToggleInfoOverlay(object sender, RoutedEventArgs e)
  {
    if (this.Player.IsMediaLoaded && !this.mediaInfoTimer.IsEnabled)
    {
      this.mediaInfoTimer.Start();
      this.Player.ShowInfo();
    }
    else
    {
      if (!this.mediaInfoTimer.IsEnabled)
        return;
      this.mediaInfoTimer.Stop();
      this.Player.ShowText(StringExtensions.Empty, StringResolver.Resolve(-370830386));
    }
  }

  /// <summary>
  /// Saves a snapshot of the playing video; the busy flag ignores repeated clicks until the current
  /// attempt ends, and the finally block clears it whether the snapshot succeeded or threw.
  /// </summary>
  private void TakeSnapshot(object sender, RoutedEventArgs e)
  {
    if (this.GetSnapshotBusy() || !this.Player.IsPlaying)
      return;
    this.SetSnapshotBusy(true);
    try
    {
      try
      {
        // With no configured folder, a default under the user's Personal folder is stored in
        // settings and kept for later snapshots.
        if (ConfigMng.Instance.SnapshotsLocation.IsNullOrEmpty())
          ConfigMng.Instance.SnapshotsLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringResolver.Resolve(-370825980), StringResolver.Resolve(-370825883));
        this.Player.TakeSnapshot(PathExtensions.BuildDatedFilePath(ConfigMng.Instance.SnapshotsLocation, StringResolver.Resolve(-370829754), StringResolver.Resolve(-370829739)));
        this.NotificationMessage = StringResolver.Resolve(-370829713);
      }
      catch (Exception ex)
      {
        // Failures are reported to the user as exception type and message instead of propagating
        // out of the click handler.
        this.NotificationMessage = string.Format(StringResolver.Resolve(-370829954), (object) ex.GetType(), (object) ex.Message);
      }
    }
    finally
    {
      this.SetSnapshotBusy(false);
    }
  }

  /// <summary>
  /// Lets the user pick one subtitle file for the loaded media; the current subtitle is removed
  /// before the chosen file is added.
  /// </summary>
  private void OpenSubtitleFile(object sender, RoutedEventArgs e)
  {
    if (this.Player == null || !this.Player.IsMediaLoaded)
      return;
    VistaOpenFileDialog vistaOpenFileDialog = new VistaOpenFileDialog()
    {
      Multiselect = false,
      Title = StringResolver.Resolve(-370807502),
      RestoreDirectory = true,
      Filter = StringResolver.Resolve(-370807482)
    };
    // The result is read as a plain bool, so only an explicit true continues.
    bool? nullable = vistaOpenFileDialog.ShowDialog((Window) MainWindow.Instance);
    if (!nullable.Value)
      return;
    string fileName = vistaOpenFileDialog.FileName;
    this.Player.RemoveSubtitle();
    this.Player.AddSubtitle(fileName);
    this.NotificationMessage = StringResolver.Resolve(-370829971) + fileName.SafeFileName();
  }

  /// <summary>
  /// Timer tick for scheduled recording: with no tasks left the timer stops and the recording is
  /// ended; otherwise the scheduler's answer picks the action, run on the UI thread.
  /// </summary>
  private void CheckScheduledRecordings(object sender, EventArgs e)
  {
    if (!SchedulerService.HasScheduledTasks())
    {
      this.scheduleTimer.Stop();
      DispatcherHelper.CheckInvokeOnUI(new Action(this.EndScheduledRecording));
    }
    else
    {
      ScheduledAction scheduledAction = SchedulerService.CheckSchedules();
      switch (scheduledAction)
      {
        case ScheduledAction.StartRecording:
          DispatcherHelper.CheckInvokeOnUI(new Action(this.StartRecording));
          break;
        case ScheduledAction.StopRecording:
          DispatcherHelper.CheckInvokeOnUI(new Action(this.StopRecording));
          break;
        // Any action other than start or stop, including a no-op answer, is passed to
        // HandleScheduleStop.
        default:
          DispatcherHelper.CheckInvokeOnUI(new Action(this.HandleScheduleStop));
          break;
      }
    }
  }

  /// <summary>
  /// Cycles the saved repeat mode 0 to 1 to 2 and back to 0, updating the player, saved setting,
  /// icon, notification and log; any stored value other than 0 or 1 falls into the Off branch, so a
  /// stray 5 resets to 0.
  /// </summary>
  private void CycleRepeatMode(object sender, RoutedEventArgs e)
  {
    try
    {
      switch (ConfigMng.Instance.RepeatMode)
      {
        case 0:
          this.SetRepeatMode(RepeatMode.One);
          ConfigMng.Instance.RepeatMode = 1;
          this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830199));
          this.NotificationMessage = StringResolver.Resolve(-370807399);
          MainWindow.Log.WriteLog(StringResolver.Resolve(-370807382));
          break;
        case 1:
          this.SetRepeatMode(RepeatMode.All);
          ConfigMng.Instance.RepeatMode = 2;
          this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830192));
          this.NotificationMessage = StringResolver.Resolve(-370807335);
          MainWindow.Log.WriteLog(StringResolver.Resolve(-370807318));
          break;
        default:
          this.SetRepeatMode(RepeatMode.Off);
          ConfigMng.Instance.RepeatMode = 0;
          this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830238));
          this.NotificationMessage = StringResolver.Resolve(-370807783);
          MainWindow.Log.WriteLog(StringResolver.Resolve(-370807766));
          break;
      }
    }
    catch
    {
    }
  }

  /// <summary>
  /// Opens the schedule panel when playing without recording and stops when playing while
  /// recording; when not playing it does nothing.
  /// </summary>
  private void ToggleRecording(object sender, RoutedEventArgs e)
  {
    if (this.Player.IsPlaying && !this.Player.IsRecording)
      this.PrepareRecordingSchedule((object) null, new RoutedEventArgs());
    else
    {
      if (!this.Player.IsPlaying || !this.Player.IsRecording)
        return;
      this.StopRecording((object) null, new RoutedEventArgs());
    }
  }

  /// <summary>
  /// Hides the schedule panel and drops the parts of the schedule the user turned off; a clone of
  /// the storyboard is begun, leaving the shared resource untouched.
  /// </summary>
  private void CancelScheduledRecording(object sender, RoutedEventArgs e)
  {
    Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
    resource.Clone().Begin((FrameworkElement) this.RecordingSchedule);
    // With start disabled the whole schedule is cleared and the timer stopped; with only end
    // disabled just the pending stop action is removed.
    if (!this.RecordingSchedule.IsStart)
    {
      this.scheduleTimer.Stop();
      this.NotificationText.Visibility = Visibility.Collapsed;
      SchedulerService.ClearSchedules();
    }
    if (this.RecordingSchedule.IsEnd)
      return;
    SchedulerService.RemoveAction(ScheduledAction.StopRecording);
  }

  /// <summary>
  /// Hides the panel, replaces any running schedule, and registers a start time and an optional end
  /// time built from the panel's date and hour/minute fields with seconds set to zero.
  /// </summary>
  private void ApplyRecordingSchedule(object sender, RoutedEventArgs e)
  {
    Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
    resource.Clone().Begin((FrameworkElement) this.RecordingSchedule);
    System.DateTime startDate = this.RecordingSchedule.StartDate;
    System.DateTime endDate = this.RecordingSchedule.EndDate;
    if (this.scheduleTimer.IsEnabled)
    {
      this.scheduleTimer.Stop();
      this.NotificationText.Visibility = Visibility.Collapsed;
      SchedulerService.ClearSchedules();
    }
    System.DateTime now = System.DateTime.Now;
    System.DateTime? nullable = new System.DateTime?();
    // Current time is truncated to the whole minute, so 14:37:45 becomes 14:37:00 and panel times
    // in the current minute still count as not past.
    System.DateTime minute = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMinute));
    if (this.RecordingSchedule.IsEnd)
    {
      // An end time is kept only if it is after the current minute; a past end is dropped and
      // recording then has no scheduled stop.
      System.DateTime end = new System.DateTime(endDate.Year, endDate.Month, endDate.Day, this.RecordingSchedule.EndHour, this.RecordingSchedule.EndMinute, 0);
      if (end > minute)
        nullable = new System.DateTime?(end);
    }
    // Without an enabled start nothing is registered and the timer is not started, even if an end
    // time was computed above.
    if (!this.RecordingSchedule.IsStart)
      return;
    System.DateTime start = new System.DateTime(startDate.Year, startDate.Month, startDate.Day, this.RecordingSchedule.StartHour, this.RecordingSchedule.StartMinute, 0);
    // A future start, or any start with no end, is scheduled as given; a past start with a valid
    // end records from now instead, so start 14:30 and end 15:00 at 14:37:45 records from 14:37:45
    // until 15:00.
    if (start >= minute || !nullable.HasValue)
    {
      SchedulerService.ScheduleRecording(start, nullable);
      this.NotificationText.Text = StringResolver.Resolve(-370807719) + start.ToString((IFormatProvider) CultureInfo.InvariantCulture);
      this.scheduleTimer.Start();
      this.NotificationText.Visibility = Visibility.Visible;
    }
    else
    {
      SchedulerService.ScheduleRecording(now, nullable);
      this.NotificationText.Visibility = Visibility.Visible;
      this.scheduleTimer.Start();
    }
  }

  /// <summary>
  /// Shows the schedule panel only while playing and not recording; when no schedule is pending the
  /// panel is reset and old schedules cleared, but a running schedule keeps its values on display.
  /// </summary>
  private void PrepareRecordingSchedule(object sender, RoutedEventArgs e)
  {
    if (!this.Player.IsPlaying || this.Player.IsRecording)
      return;
    if (!this.scheduleTimer.IsEnabled)
    {
      this.RecordingSchedule.SetNewSchedule();
      SchedulerService.ClearSchedules();
    }
    Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370831076));
    resource.Clone().Begin((FrameworkElement) this.RecordingSchedule);
  }

  /// <summary>
  /// Fades the info panel in only while media is loaded; HideInfoOverlay fades it out
  /// unconditionally.
  /// </summary>
  private void ShowInfoOverlay(object sender, RoutedEventArgs e)
  {
    if (!this.Player.IsMediaLoaded)
      return;
    Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370831076));
    resource.Clone().Begin((FrameworkElement) this.InfoOverlay);
  }

  private void HideInfoOverlay(object sender, RoutedEventArgs e)
  {
    Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
    resource.Clone().Begin((FrameworkElement) this.InfoOverlay);
  }

  /// <summary>
  /// Loads a subtitle delivered by the download control, replacing the current one; it is ignored
  /// when no media is loaded or the path is empty.
  /// </summary>
  private void LoadDownloadedSubtitle(object sender, DownloadedSubEventArgs e)
  {
    if (!this.Player.IsMediaLoaded || !e.FilePath.Any())
      return;
    this.Player.RemoveSubtitle();
    this.Player.AddSubtitle(e.FilePath);
    this.NotificationMessage = StringResolver.Resolve(-370829971) + e.FilePath.SafeFileName();
  }

  /// <summary>
  /// Resets the recording UI on every call, but asks the player to stop recording only while it is
  /// both playing and recording.
  /// </summary>
  private void StopRecording(object sender, RoutedEventArgs e)
  {
    this.RecordMenuItem.IsChecked = false;
    this.LoadingIndicator.IsActive = false;
    this.NotificationText.Visibility = Visibility.Collapsed;
    if (this.Player.IsPlaying && this.Player.IsRecording)
    {
      this.Player.StopRecording();
      this.NotificationMessage = StringResolver.Resolve(-370807721);
      try
      {
        this.MuteIconPath.Fill = this.GetResource<Brush>(StringResolver.Resolve(-370826983));
      }
      catch
      {
      }
    }
    // The schedule timer is always stopped, and any remaining scheduled actions are cleared so the
    // next tick cannot restart recording.
    this.scheduleTimer.Stop();
    if (!SchedulerService.HasScheduledTasks())
      return;
    SchedulerService.ClearSchedules();
  }

  private void ToggleSettingsPopup(object sender, RoutedEventArgs e) => this.SettingsPopup.IsOpen = !this.SettingsPopup.IsOpen;

  /// <summary>
  /// The player takes a whole number, so a slider value of 12.7 is sent as 12, while settings keep
  /// the exact 12.7; the next three handlers work the same way.
  /// </summary>
  private void OnContrastChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
  {
    this.Player.Contrast = (long) e.NewValue;
    ConfigMng.Instance.Contrast = e.NewValue;
  }

  private void OnBrightnessChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
  {
    this.Player.Brightness = (long) e.NewValue;
    ConfigMng.Instance.Brightness = e.NewValue;
  }

  private void OnSaturationChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
  {
    this.Player.Saturation = (long) e.NewValue;
    ConfigMng.Instance.Saturation = e.NewValue;
  }

  private void OnHueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
  {
    this.Player.Hue = (long) e.NewValue;
    ConfigMng.Instance.Hue = e.NewValue;
  }

  /// <summary>
  /// Each reset puts the player, a slider and the saved setting back to 0.
  /// </summary>
  private void ResetContrast(object sender, RoutedEventArgs e)
  {
    this.Player.Contrast = 0;
    this.BrightnessSlider.Value = 0.0;
    ConfigMng.Instance.Contrast = 0.0;
  }

  private void ResetBrightness(object sender, RoutedEventArgs e)
  {
    this.Player.Brightness = 0;
    this.BrightnessSlider2.Value = 0.0;
    ConfigMng.Instance.Brightness = 0.0;
  }

  private void ResetSaturation(object sender, RoutedEventArgs e)
  {
    this.Player.Saturation = 0;
    this.SaturationSlider.Value = 0.0;
    ConfigMng.Instance.Saturation = 0.0;
  }

  private void ResetHue(object sender, RoutedEventArgs e)
  {
    this.Player.Hue = 0;
    this.HueSlider.Value = 0.0;
    ConfigMng.Instance.Hue = 0.0;
  }

  /// <summary>
  /// A click on the playlist area opens the playlist only while it is hidden; it never closes it.
  /// </summary>
  private void OnPlaylistMouseDown(object sender, MouseButtonEventArgs e)
  {
    if (this.ControlsGrid.Visibility == Visibility.Visible)
      return;
    this.SlidePlaylist();
  }

  /// <summary>
  /// Opens the playlist when the controls grid is hidden and otherwise closes it through
  /// ClosePlaylist.
  /// </summary>
  private void SlidePlaylist()
  {
    if (this.ControlsGrid.Visibility != Visibility.Visible)
    {
      // A clone of the storyboard gets the Completed handler, so HidePlaylistOverlay is not
      // attached to the shared resource and is not added again on later opens.
      Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370835231)).Clone();
      resource.Completed += new EventHandler(this.HidePlaylistOverlay);
      resource.Begin((FrameworkElement) this.OverlayBorder);
      // The overlay slides to a -40 right margin while the controls grid slides to zero margin,
      // both over animationDuration.
      ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0.0, 0.0, -40.0, 0.0), this.animationDuration);
      this.OverlayBorder.BeginAnimation(FrameworkElement.MarginProperty, (AnimationTimeline) animation);
      this.ControlsGrid.Visibility = Visibility.Visible;
      this.GetResource<Storyboard>(StringResolver.Resolve(-370807696)).Begin((FrameworkElement) this.ControlsGrid);
      this.ControlsGrid.BeginAnimation(FrameworkElement.MarginProperty, (AnimationTimeline) new ThicknessAnimation(new Thickness(0.0, 0.0, 0.0, 0.0), this.animationDuration));
      this.Cursor = System.Windows.Input.Cursors.Arrow;
      this.NotificationMessage = StringResolver.Resolve(-370807656);
      this.TogglePlaylist = true;
    }
    else
      this.ClosePlaylist((object) null, new RoutedEventArgs());
  }

  private void OnPlaylistButtonClick(object sender, RoutedEventArgs e) => this.SlidePlaylist();

  /// <summary>
  /// Flips the saved clock setting and shows or hides the clock to match.
  /// </summary>
  private void ToggleDigitalClock(object sender, RoutedEventArgs e)
  {
    ConfigMng.Instance.IsDigitalClock = !ConfigMng.Instance.IsDigitalClock;
    if (ConfigMng.Instance.IsDigitalClock)
    {
      // While the record item is ticked, the loading indicator and notification text are moved 40
      // pixels lower than their clock-hidden positions (95 and 160 against 55 and 120), so they
      // clear the visible clock.
      if (this.RecordMenuItem.IsChecked)
      {
        this.LoadingIndicator.Margin = new Thickness(0.0, 95.0, 30.0, 0.0);
        this.NotificationText.Margin = new Thickness(0.0, 160.0, 30.0, 0.0);
      }
      // The clock is seeded with the current time before its timer starts, so it shows the right
      // time before the first tick.
      System.DateTime now = System.DateTime.Now;
      this.DigitalClock.Hours = now.Hour;
      this.DigitalClock.Minutes = now.Minute;
      this.DigitalClock.Seconds = now.Second;
      this.digitalClockTimer.Start();
      Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370831076));
      resource.Clone().Begin((FrameworkElement) this.DigitalClock);
    }
    else
    {
      this.digitalClockTimer.Stop();
      Storyboard resource = this.GetResource<Storyboard>(StringResolver.Resolve(-370828689));
      resource.Clone().Begin((FrameworkElement) this.DigitalClock);
      this.LoadingIndicator.Margin = new Thickness(0.0, 55.0, 30.0, 0.0);
      this.NotificationText.Margin = new Thickness(0.0, 120.0, 30.0, 0.0);
    }
  }

  /// <summary>
  /// Slides the controls grid off to the right and fades the controls out when the storyboard
  /// completes; any exception during the animation is swallowed.
  /// </summary>
  private void ClosePlaylist(object sender, RoutedEventArgs e)
  {
    try
    {
      Storyboard storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370835231)).Clone();
      storyboard.Completed += new EventHandler(this.FadeOutControls);
      storyboard.Begin((FrameworkElement) this.ControlsGrid);
      // Computes the negative playlist width, e.g. 320 - 640 = -320, so the grid moves right by
      // exactly its configured width.
      double num = ConfigMng.Instance.PlaylistWidth - ConfigMng.Instance.PlaylistWidth * 2.0;
      ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0.0, 0.0, num, 0.0), this.animationDuration);
      this.ControlsGrid.BeginAnimation(FrameworkElement.MarginProperty, (AnimationTimeline) animation);
      this.NotificationMessage = StringResolver.Resolve(-370807637);
      this.RootPage.Focus();
    }
    catch
    {
    }
  }
}
