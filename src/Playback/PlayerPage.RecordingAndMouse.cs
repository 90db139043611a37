/*
 * Starts and stops recording, shows and hides the on-screen controls when the mouse goes idle, and
 * defines small context classes that hold the page and per-call values for use in callbacks.
 * StartRecording fills in a default recording folder if none is set, moves the notification
 * widgets to suit the clock setting and passes a dated file path to the player. The PlayerPage
 * members lastMousePosition and lastActivity are shared by the mouse handlers: real pointer moves
 * refresh lastActivity, and OnIdleCheck compares it with a three-second threshold to fade the
 * controls out or back in. LiveLoadContext and EntryAdder cancel the page's loadCancellation and
 * liveLoadCts sources from a wait page or after a live-list refresh. The other contexts add
 * category entries on the UI dispatcher and fill track menus.
 */
using libmpv.Extensions;
using libmpv.Host.Types;
using libmpv.Player;
using belreren;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;
using belreren.Scheduling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Playback
{
	public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
	{
		private void StartRecording()
		{
			MainWindow.Log.WriteLog(StringResolver.Resolve(-370807170));
			// With no recording folder configured, a default under the user's Personal folder is
			// written back into the config, so later calls reuse it.
			if (StringExtensions.IsNullOrEmpty(MainWindow.ConfigMng.Instance.RecordingLocation))
			{
				MainWindow.ConfigMng.Instance.RecordingLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringResolver.Resolve(-370825980), StringResolver.Resolve(-370825880));
			}
			// Both widgets sit 40 units lower when the digital clock is shown (95/160 instead of
			// 55/120).
			if (MainWindow.ConfigMng.Instance.IsDigitalClock)
			{
				this.LoadingIndicator.Margin = new Thickness(0.0, 95.0, 30.0, 0.0);
				this.NotificationText.Margin = new Thickness(0.0, 160.0, 30.0, 0.0);
			}
			else
			{
				this.LoadingIndicator.Margin = new Thickness(0.0, 55.0, 30.0, 0.0);
				this.NotificationText.Margin = new Thickness(0.0, 120.0, 30.0, 0.0);
			}
			this.RecordMenuItem.IsChecked = true;
			// The folder is never empty here because of the check above; BuildDatedFilePath
			// combines it with two resolved parts into the file path.
			this.Player.StartRecording(PathExtensions.BuildDatedFilePath(MainWindow.ConfigMng.Instance.RecordingLocation, StringResolver.Resolve(-370807109), StringResolver.Resolve(-370830296)));
			this.NotificationMessage = StringResolver.Resolve(-370807093);
			// Any failure to look up or apply the brush is swallowed, so recording still goes
			// ahead and the steps below still run.
			try
			{
				this.MuteIconPath.Fill = this.GetResource<Brush>(StringResolver.Resolve(-370807084));
			}
			catch
			{
			}
			this.LoadingIndicator.IsActive = true;
			// If the schedule is marked IsEnd and another entry is pending, that entry is shown
			// and the method returns early with scheduleTimer still running; otherwise the text is
			// cleared and hidden and the timer is stopped.
			ScheduleEntry nextEntry = SchedulerService.GetNextEntry();
			if (this.RecordingSchedule.IsEnd && nextEntry != null)
			{
				this.NotificationText.Text = nextEntry.ToString();
				return;
			}
			this.NotificationText.Text = StringExtensions.Empty;
			this.NotificationText.Visibility = Visibility.Collapsed;
			this.scheduleTimer.Stop();
		}

		/// <summary>
		/// Goes through the event-handler overload with a null sender and new arguments, then
		/// writes the log line.
		/// </summary>
		private void StopRecording()
		{
			this.StopRecording(null, new RoutedEventArgs());
			MainWindow.Log.WriteLog(StringResolver.Resolve(-370807245));
		}

		/// <summary>
		/// Acts only when the schedule is not a start: it stops the timer, drops every pending
		/// schedule, stops recording and logs.
		/// </summary>
		private void HandleScheduleStop()
		{
			if (!this.RecordingSchedule.IsStart)
			{
				this.scheduleTimer.Stop();
				SchedulerService.ClearSchedules();
				this.StopRecording(null, new RoutedEventArgs());
				MainWindow.Log.WriteLog(StringResolver.Resolve(-370807245));
			}
		}

		private void HidePlaylistOverlay(object sender, EventArgs e)
		{
			this.OverlayBorder.Visibility = Visibility.Collapsed;
			this.RootPage.Focus();
		}

		/// <summary>
		/// Closes the controls grid and marks the playlist closed. If the bottom bar is still at
		/// least partly visible, the overlay is shown again with its margin animated back to zero.
		/// </summary>
		private void FadeOutControls(object sender, EventArgs e)
		{
			this.ControlsGrid.Visibility = Visibility.Collapsed;
			this.TogglePlaylist = false;
			if (this.BottomBar.Opacity > 0.0)
			{
				// Each call clones the storyboard resource, so the element it runs on gets its own
				// copy.
				Storyboard storyboard = this.GetResource<Storyboard>(StringResolver.Resolve(-370828587)).Clone();
				this.OverlayBorder.Visibility = Visibility.Visible;
				storyboard.Begin(this.OverlayBorder);
				ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0.0, 0.0, 0.0, 0.0), this.animationDuration);
				this.OverlayBorder.BeginAnimation(FrameworkElement.MarginProperty, thicknessAnimation);
			}
		}

		/// <summary>
		/// A per-load holder. Each Load method packs the index and category into a fresh context
		/// and awaits that context's add method on the UI thread at Send priority.
		/// </summary>
		private sealed class CategoryListOwner
		{
			public double LogoSize;

			public CategoryLoadContext Loader;

			internal async Task LoadXtreamCategoryAsync(XtreamCategory category, int index)
			{
				CategoryEntryContext context = new CategoryEntryContext();
				context.Owner = this;
				context.Index = index;
				context.Category = category;
				await DispatcherHelper.RunAsyncOnUI(new Action(context.AddCategoryEntry), DispatcherPriority.Send);
			}

			internal async Task LoadMagCategoryAsync(MagCategory category, int index)
			{
				MagCategoryContext context = new MagCategoryContext();
				context.Owner = this;
				context.Index = index;
				context.Category = category;
				await DispatcherHelper.RunAsyncOnUI(new Action(context.AddMagCategoryEntry), DispatcherPriority.Send);
			}
		}

		private sealed class CategoryLoadContext
		{
			public PlayerPage Page;

			public System.Collections.IList Categories;

			/// <summary>
			/// A sourceKind of 'X' treats every item in Categories as an XtreamCategory; any other
			/// value treats them as MagCategory. ApplyItems is queued only after all items have
			/// been processed.
			/// </summary>
			internal async Task LoadCategoriesAsync()
			{
				CategoryListOwner owner = new CategoryListOwner();
				owner.Loader = this;
				owner.LogoSize = MainWindow.ConfigMng.Instance.LogoSize;
				if (Page.sourceKind == 'X')
				{
					await Categories.ForEachAsync<XtreamCategory>(owner.LoadXtreamCategoryAsync);
				}
				else
				{
					await Categories.ForEachAsync<MagCategory>(owner.LoadMagCategoryAsync);
				}
				DispatcherHelper.InvokeOnUI(ApplyItems, DispatcherPriority.Send);
			}

			internal void ApplyItems()
			{
				// Both branches build a new list, so vodEntries never shares its instance with
				// vodItems; an empty vodItems gives an empty list.
				Page.vodEntries = ((Page.vodItems.Count > 0) ? new List<M3UEntry>(Page.vodItems) : new List<M3UEntry>());
				Page.VodEmptyButton.IsEnabled = true;
			}
		}

		private sealed class PlayerSetupContext
		{
			public PlayerPage owner;

			public object sender;

			internal async Task ShowPlayerMissingAsync()
			{
				await belreren.Controls.MessageBox.MessageBox.Show(owner, StringResolver.Resolve(-370828614) + owner.playerPath + StringResolver.Resolve(-370827918), StringResolver.Resolve(-370825674));
			}

			/// <summary>
			/// Handles left clicks only. A ClickCount of exactly 2 toggles fullscreen and stops
			/// there; other counts may close the playlist and, unless switchState is 1, start a
			/// window drag from the click's screen position.
			/// </summary>
			internal void OnMouseDown(object sender, MouseStateEventArgs e)
			{
				if (e.Button != MouseInput.MouseLeft)
				{
					return;
				}
				if (e.ClickCount == 2)
				{
					owner.ToggleFullscreenMode();
					return;
				}
				// The deferred close uses this context's stored sender field, not the mouse
				// event's sender.
				if (owner.TogglePlaylist && MainWindow.ConfigMng.Instance.AutohidePlaylist)
				{
					DispatcherHelper.CheckBeginInvokeOnUI(new Action(ClosePlaylistDeferred));
				}
				if (owner.switchState != 1)
				{
					// Storing the position here keeps OnMouseMoveTrack from counting the drag's
					// start point as a new move.
					owner.lastMousePosition = owner.PointToScreen(e.Location);
					libthemes.Shells.SysCommands.CaptionDragMove(MainWindow.Instance, owner.lastMousePosition);
				}
			}

			internal void ClosePlaylistDeferred()
			{
				owner.ClosePlaylist(this.sender, new RoutedEventArgs());
			}

			internal void OnRightButtonMouse(object sender, MouseStateEventArgs e)
			{
				if (e.Button == MouseInput.MouseRight)
				{
					DispatcherHelper.CheckBeginInvokeOnUI(new Action(OpenContextMenu));
				}
			}

			internal void OpenContextMenu()
			{
				owner.ContextMenu.IsOpen = true;
			}

			internal void OnMouseMoveTrack(object sender, MouseStateEventArgs e)
			{
				// lastActivity changes only when the screen point differs from the last one, so
				// repeated events at the same spot do not keep the controls visible.
				Point point = owner.PointToScreen(e.Location);
				if (point.X != owner.lastMousePosition.X || point.Y != owner.lastMousePosition.Y)
				{
					owner.lastActivity = DateTime.UtcNow;
				}
				owner.lastMousePosition = point;
			}

			internal void ResetIdleTimer(object sender, EventArgs e)
			{
				// Moving lastActivity 10 seconds into the past passes the 3000 ms threshold, so
				// the next OnIdleCheck treats the page as idle at once.
				owner.lastActivity = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(10.0));
			}

			/// <summary>
			/// The page counts as idle when at least 3000 ms have passed since lastActivity, the
			/// pointer is over none of the listed elements and the context menu is closed. Example:
			/// last move at 00:00:00.000, check at 00:00:02.900 gives 2900 ms and takes the show
			/// path; a check at 00:00:03.000 takes the hide path.
			/// </summary>
			internal void OnIdleCheck(object sender, EventArgs e)
			{
				TimeSpan idleTime = DateTime.UtcNow.Subtract(owner.lastActivity);
				if (idleTime.TotalMilliseconds >= 3000.0 && !owner.ControlsGrid.IsMouseOver && !owner.BottomBar.IsMouseOver && !owner.ChannelsGrid.IsMouseOver && !owner.ContextMenu.IsOpen && !owner.OverlayBorder.IsMouseOver)
				{
					// BottomBar opacity serves as the state flag: the hide animation starts only
					// while it is not 0, and the show path runs only while it is not 1, so
					// repeated timer ticks do not restart them.
					if (owner.BottomBar.Opacity != 0.0)
					{
						Storyboard storyboard = owner.GetResource<Storyboard>(StringResolver.Resolve(-370835231)).Clone();
						// A handler is attached only to this clone, so handlers do not pile up on
						// the shared resource.
						storyboard.Completed += OnCursorHideCompleted;
						storyboard.Begin(owner.ChannelsGrid);
						storyboard.Begin(owner.BottomBar);
						storyboard.Begin(owner.OverlayBorder);
						// A right margin of -40 slides the overlay out while it fades.
						ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0.0, 0.0, -40.0, 0.0), owner.animationDuration);
						owner.OverlayBorder.BeginAnimation(FrameworkElement.MarginProperty, thicknessAnimation);
					}
				}
				else if (owner.BottomBar.Opacity != 1.0)
				{
					Storyboard storyboard = owner.GetResource<Storyboard>(StringResolver.Resolve(-370835332)).Clone();
					storyboard.Begin(owner.ChannelsGrid);
					storyboard.Begin(owner.BottomBar);
					// The overlay comes back only while the controls grid is not visible.
					if (owner.ControlsGrid.Visibility != Visibility.Visible)
					{
						Storyboard overlayStoryboard = owner.GetResource<Storyboard>(StringResolver.Resolve(-370828587)).Clone();
						owner.OverlayBorder.Visibility = Visibility.Visible;
						overlayStoryboard.Begin(owner.OverlayBorder);
						ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0.0), owner.animationDuration);
						owner.OverlayBorder.BeginAnimation(FrameworkElement.MarginProperty, thicknessAnimation);
					}
				}
			}

			/// <summary>
			/// Runs when the hide storyboard completes: it collapses the overlay, hides the cursor
			/// and gives focus back to the page root.
			/// </summary>
			internal void OnCursorHideCompleted(object sender, EventArgs e)
			{
				owner.OverlayBorder.Visibility = Visibility.Collapsed;
				owner.VideoView.HideCursor();
				owner.RootPage.Focus();
			}

			/// <summary>
			/// Uses local time, not UTC, for the displayed clock.
			/// </summary>
			internal void UpdateClock(object sender, EventArgs e)
			{
				DateTime now = DateTime.Now;
				owner.DigitalClock.Hours = now.Hour;
				owner.DigitalClock.Minutes = now.Minute;
				owner.DigitalClock.Seconds = now.Second;
			}

			internal void OnFilesDropped(object sender, MouseDragDropEventArgs e)
			{
				owner.LoadDroppedFiles(e.Files);
			}
		}

		private sealed class LiveLoadContext
		{
			public PlayerPage owner;

			public PleaseWait waitPage;

			public string categoryId;

			/// <summary>
			/// Cancels each page source only if it exists and is not already cancelled, then queues
			/// the wait-page dismissal on the UI thread.
			/// </summary>
			internal void OnCancelClick(object sender, RoutedEventArgs e)
			{
				if (owner.loadCancellation != null && !owner.loadCancellation.IsCancellationRequested)
				{
					owner.loadCancellation.Cancel();
				}
				if (owner.liveLoadCts != null && !owner.liveLoadCts.IsCancellationRequested)
				{
					owner.liveLoadCts.Cancel();
				}
				DispatcherHelper.CheckBeginInvokeOnUI(new Action(OnCancelComplete));
			}

			internal void OnCancelComplete()
			{
				waitPage.IsArcsActive = false;
				owner.DismissTopPage();
			}

			internal async Task RefreshAsync()
			{
				LiveListRefresher context = new LiveListRefresher();
				context.Owner = this;
				// Builds the server address from the scheme, host and port joined by two resolved
				// separators.
				string serverUrl = string.Concat(new string[]
				{
					owner.GetStreamScheme(),
					StringResolver.Resolve(-370828545),
					owner.GetStreamHost(),
					StringResolver.Resolve(-370821240),
					owner.GetStreamPort()
				});
				// One resolved category id takes its own path: Xtream loads with a null category
				// and portals use BuildPlaylistAsync. Other ids are passed to the per-category
				// loaders.
				if (categoryId == StringResolver.Resolve(-370830071))
				{
					if (owner.sourceKind == 'X')
					{
						context.Source = await XtreamApi.LoadLivePlaylistAsync(serverUrl, owner.GetUsername(), owner.GetPassword(), null, owner.loadCancellation.Token);
					}
					else
					{
						context.Source = await PortalClient.BuildPlaylistAsync(categoryId, owner.GetMacAddress(), owner.GetServerAddress(), owner.loadCancellation.Token);
					}
				}
				else if (owner.sourceKind == 'X')
				{
					context.Source = await XtreamApi.LoadLivePlaylistAsync(serverUrl, owner.GetUsername(), owner.GetPassword(), categoryId, owner.loadCancellation.Token);
				}
				else
				{
					context.Source = await PortalClient.LoadPortalPlaylistAsync(categoryId, owner.GetMacAddress(), owner.GetServerAddress(), owner.loadCancellation.Token);
				}
				// The loaded source is applied through LiveListRefresher on the UI thread, and
				// that task is awaited before cleanup.
				await DispatcherHelper.InvokeSynchronouslyOnUI<Task>(new Func<Task>(context.RefreshAsync), DispatcherPriority.Send);
				// Once the list is applied, the load source is cancelled and cleared, so later
				// cancel checks skip it.
				if (owner.loadCancellation != null && !owner.loadCancellation.IsCancellationRequested)
				{
					owner.loadCancellation.Cancel();
					owner.loadCancellation = null;
				}
				// Logos load only when enabled and liveLoadCts is still live; otherwise a
				// remaining source is cancelled and cleared.
				if (owner.GetShowLogos() && owner.liveLoadCts != null && !owner.liveLoadCts.IsCancellationRequested)
				{
					await owner.LoadLogosAsync(UrlTypeEnum.Live, owner.liveLoadCts.Token);
				}
				else if (owner.liveLoadCts != null)
				{
					if (!owner.liveLoadCts.IsCancellationRequested)
					{
						owner.liveLoadCts.Cancel();
					}
					owner.liveLoadCts = null;
				}
			}
		}

		private sealed class VideoTrackMenuContext
		{
			public string currentValue;

			public PlayerPage owner;

			/// <summary>
			/// Entries with an empty key are skipped. The entry whose value equals currentValue is
			/// checked, and each item is added under RemoveMenuItem.
			/// </summary>
			internal void AddMenuItem(KeyValuePair<string, string> item)
			{
				if (StringExtensions.Any(item.Key))
				{
					MenuItem menuItem = new MenuItem
					{
						Header = item.Key
					};
					if (currentValue == item.Value)
					{
						menuItem.IsChecked = true;
					}
					menuItem.Click += owner.OnVideoTrackMenuClick;
					owner.RemoveMenuItem.Items.Add(menuItem);
				}
			}
		}

		private sealed class SubtitleTrackContext
		{
			public string currentTrack;

			public PlayerPage owner;

			/// <summary>
			/// Works the same way for subtitle tracks, checking the entry whose value equals
			/// currentTrack and adding items under MoveUpMenuItem.
			/// </summary>
			internal void AddTrackItem(KeyValuePair<string, string> item)
			{
				if (StringExtensions.Any(item.Key))
				{
					MenuItem menuItem = new MenuItem
					{
						Header = item.Key
					};
					if (currentTrack == item.Value)
					{
						menuItem.IsChecked = true;
					}
					menuItem.Click += owner.OnSubtitleTrackMenuClick;
					owner.MoveUpMenuItem.Items.Add(menuItem);
				}
			}
		}

		private sealed class ErrorRecoveryContext
		{
			public PlayerPage owner;

			public MpvErrorEventArgs errorArgs;

			/// <summary>
			/// Shows and logs the player's error text, clears the title, stops the player and
			/// resets playback state.
			/// </summary>
			internal void OnPlayerError()
			{
				owner.NotificationMessage = errorArgs.Text;
				MainWindow.Log.WriteLog(StringResolver.Resolve(-370830079) + errorArgs.Text + StringResolver.Resolve(-370827918));
				owner.TitleText.Text = StringExtensions.Empty;
				owner.Player.Stop();
				owner.ResetPlaybackState();
			}

			internal void ReplaySelectedEntry()
			{
				// InfoMenuItem is disabled before the selected entry is played again.
				owner.InfoMenuItem.IsEnabled = false;
				owner.PlayEntryAsync(owner.GetSelectedEntry());
				owner.NotificationMessage = StringResolver.Resolve(-370830022);
			}

			internal void PlayNextEntry()
			{
				// InfoMenuItem is disabled before moving to the next item.
				owner.InfoMenuItem.IsEnabled = false;
				owner.MoveToNextItem(true);
				owner.NotificationMessage = StringResolver.Resolve(-370830004);
			}
		}

		private sealed partial class EntryAdder
		{
			public PleaseWait waitPage;

			public string name;

			public double logoSize;

			public TrackSelectionContext owner;

			/// <summary>
			/// Cancels the page's loadCancellation if it is still live, then queues the wait-page
			/// dismissal on the UI thread.
			/// </summary>
			internal void OnCancelRequested(object sender, RoutedEventArgs e)
			{
				if (owner.Context.Page.loadCancellation != null && !owner.Context.Page.loadCancellation.IsCancellationRequested)
				{
					owner.Context.Page.loadCancellation.Cancel();
				}
				DispatcherHelper.CheckBeginInvokeOnUI(new Action(OnCancelRequested));
			}

			internal void OnCancelRequested()
			{
				waitPage.IsArcsActive = false;
				owner.Context.Page.DismissTopPage();
			}

			internal void OnCancelComplete()
			{
				waitPage.IsArcsActive = false;
				owner.Context.Page.DismissTopPage();
			}

			internal void AddEntry()
			{
				// Numbers are 1-based from the current count: with 4 live items, the new entry
				// gets 5. The label comes from the owner's context.
				owner.Context.Page.liveItems.Add(new M3UEntry(owner.Context.Page.liveItems.Count + 1, name, owner.Context.Label, null, logoSize, null, null, null, 0, UrlTypeEnum.Live));
			}
		}
	}
}
