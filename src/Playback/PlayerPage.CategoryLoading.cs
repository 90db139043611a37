/*
 * Loads category and playlist entries into the player page's live, VOD and series lists, and
 * handles track and audio-device menu selection. A category load first goes through
 * BeginCategoryLoadAsync, which cancels earlier loads, may ask for a PIN and creates fresh
 * cancellation sources; then a wait page with a cancel button is shown and the work runs on the
 * thread pool. Small context classes carry the page, index and item into each callback. Bound
 * collections are changed only inside callbacks sent to the UI thread through DispatcherHelper,
 * and each load path dismisses the wait page once its work ends.
 */
using libmpv.Extensions;
using belreren.Controls.MessageBox;
using belreren.Controls.OpenDialog;
using belreren.Helpers;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using static belreren.MainWindow;
using belreren.Pages.Other;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Playback
{
	public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
	{
		/// <summary>
		/// Runs as async void, so exceptions here are not seen by any caller. If
		/// BeginCategoryLoadAsync refuses, for example when the PIN is declined, no wait page is
		/// shown and the current list stays as it is.
		/// </summary>
		private async void LoadLiveCategoryAsync(string categoryId, string title)
		{
			LiveLoadContext context = new LiveLoadContext();
			context.owner = this;
			// A null or empty id becomes the resolved default id. BeginCategoryLoadAsync compares
			// against that same value, so a category with no id always reaches the PIN check when
			// a PIN is set.
			context.categoryId = categoryId.IsNullOrEmpty() ? StringResolver.Resolve(-370830071) : categoryId;
			if (!await BeginCategoryLoadAsync(context.categoryId, title))
			{
				return;
			}
			context.waitPage = new PleaseWait();
			context.waitPage.CancelClick += context.OnCancelClick;
			ShowPage(context.waitPage);
			LiveColumn.Visibility = Visibility.Collapsed;
			// The token passed to Task.Run only stops a task that has not started yet. After
			// RefreshAsync begins, it must watch for cancellation itself.
			await Task.Run(context.RefreshAsync, loadCancellation.Token);
		}

		/// <summary>
		/// VOD version of LoadLiveCategoryAsync. It follows the same steps but hides VodColumn and
		/// runs the VOD context's loader.
		/// </summary>
		private async void LoadVodCategoryAsync(string categoryId, string title)
		{
			VodLoadContext context = new VodLoadContext();
			context.Page = this;
			context.CategoryId = categoryId;
			if (context.CategoryId.IsNullOrEmpty())
			{
				context.CategoryId = StringResolver.Resolve(-370830071);
			}
			if (!await BeginCategoryLoadAsync(context.CategoryId, title))
			{
				return;
			}
			context.WaitPage = new PleaseWait();
			context.WaitPage.CancelClick += context.OnCancelClick;
			ShowPage(context.WaitPage);
			VodColumn.Visibility = Visibility.Collapsed;
			await Task.Run(context.RunLoadAsync, loadCancellation.Token);
		}

		/// <summary>
		/// Returns false only when a PIN is required and the dialog does not return Yes. Otherwise
		/// it sets the notification and replaces both cancellation sources before returning true.
		/// </summary>
		private async Task<bool> BeginCategoryLoadAsync(string categoryId, string title)
		{
			// The previous live or logo source is cancelled and dropped here but not disposed.
			// LoadLogosAsync disposes it on its default branch.
			if (liveLoadCts != null && !liveLoadCts.IsCancellationRequested)
			{
				liveLoadCts.Cancel();
				liveLoadCts = null;
			}
			if (FilterText.Any())
			{
				ClearFilter();
			}
			string pin = ConfigMng.Instance.Pin;
			// A PIN is asked for only when one is configured and either the id equals the resolved
			// default id or the title contains any of the four resolved words, ignoring case. A
			// result of -1 means no word matched.
			if (pin.Any() && (categoryId == StringResolver.Resolve(-370830071) || title.IndexOfAnyArrayInsensitive(new string[4]
			{
				StringResolver.Resolve(-370829910),
				StringResolver.Resolve(-370829916),
				StringResolver.Resolve(-370829890),
				StringResolver.Resolve(-370819828)
			}) != -1))
			{
				MsgBoxResult result = await PinDialog.Show(pin, this);
				// Yes lets the load go on. No shows a refusal message. Any other result returns
				// false with no message.
				if (result != MsgBoxResult.Yes)
				{
					if (result == MsgBoxResult.No)
					{
						NotificationMessage = StringResolver.Resolve(-370829883);
					}
					return false;
				}
			}
			if (!title.IsNullOrEmpty())
			{
				NotificationMessage = string.Concat(StringResolver.Resolve(-370831050), title);
			}
			// This runs after the PIN check, so declining the PIN leaves the earlier load and its
			// token running.
			if (loadCancellation != null && !loadCancellation.IsCancellationRequested)
			{
				loadCancellation.Cancel();
				loadCancellation = null;
			}
			// Later Task.Run calls and ReplaceRange calls read loadCancellation from the page, so
			// they pick up this new source.
			loadCancellation = new CancellationTokenSource();
			liveLoadCts = new CancellationTokenSource();
			return true;
		}

		/// <summary>
		/// Holds the logo size and host context for a list of live categories. Each AddEntryAsync
		/// overload wraps one Xtream category or Mag genre in a context and adds it to liveItems on
		/// the UI thread at Send priority.
		/// </summary>
		private sealed class CategoryLoadScope
		{
			public double LogoSize;

			public CategoryHostContext Context;

			internal async Task AddEntryAsync(XtreamCategory category, int index)
			{
				CategoryUiContext context = new CategoryUiContext();
				context.Owner = this;
				context.Index = index;
				context.Category = category;
				// Awaiting the dispatch means the entry is in liveItems before the returned task
				// completes.
				await DispatcherHelper.RunAsyncOnUI(context.Apply, DispatcherPriority.Send);
			}

			internal async Task AddEntryAsync(MagGenre genre, int index)
			{
				GenreContext context = new GenreContext();
				context.Owner = this;
				context.Index = index;
				context.Genre = genre;
				await DispatcherHelper.RunAsyncOnUI(context.Apply, DispatcherPriority.Send);
			}
		}

		private sealed class CategoryUiContext
		{
			public int Index;

			public XtreamCategory Category;

			public CategoryLoadScope Owner;

			internal void Apply()
			{
				// The numeric category_id is stored as a string, so Xtream and Mag entries share
				// the same id type.
				Owner.Context.Page.liveItems.Add(new M3UEntry(Index, Category.category_name, null, null, Owner.LogoSize, Category.category_id.ToString(), null, null, 0, belreren.M3U.UrlTypeEnum.Live));
			}
		}

		/// <summary>
		/// Fills seriesItems from Items and then snapshots the result. When sourceKind is 'X' the
		/// items are read as XtreamCategory; any other value reads them as MagCategory.
		/// </summary>
		private sealed class CategoryListLoader
		{
			public PlayerPage Page;

			public System.Collections.IList Items;

			internal async Task LoadCategoriesAsync()
			{
				CategoryContext context = new CategoryContext();
				context.Loader = this;
				context.LogoSize = ConfigMng.Instance.LogoSize;
				if (Page.sourceKind == 'X')
				{
					await Items.ForEachAsync<XtreamCategory>(context.AddCategoryAsync);
				}
				else
				{
					await Items.ForEachAsync<MagCategory>(context.AddCategoryAsync);
				}
				// Runs only after every per-item add has been awaited, so the snapshot holds the
				// complete list.
				DispatcherHelper.InvokeOnUI(ApplyItems, DispatcherPriority.Send);
			}

			internal void ApplyItems()
			{
				// Takes a separate copy, so later changes to seriesItems leave seriesEntries
				// unchanged. An empty list gives an empty snapshot, not null.
				Page.seriesEntries = ((Page.seriesItems.Count > 0) ? new List<M3UEntry>(Page.seriesItems) : new List<M3UEntry>());
				Page.SeriesEmptyButton.IsEnabled = true;
			}
		}

		/// <summary>
		/// Per-load state for CategoryListLoader. Each AddCategoryAsync overload sends one series
		/// entry to the UI thread at Send priority.
		/// </summary>
		private sealed class CategoryContext
		{
			public CategoryListLoader Loader;

			public double LogoSize;

			/// <summary>
			/// Xtream overload: builds a SeriesEntryAdder carrying this context's logo size and
			/// waits for the UI-thread add.
			/// </summary>
			internal async Task AddCategoryAsync(XtreamCategory category, int index)
			{
				SeriesEntryAdder adder = new SeriesEntryAdder();
				adder.Context = this;
				adder.Index = index;
				adder.Category = category;
				await DispatcherHelper.RunAsyncOnUI(adder.AddSeriesEntry, DispatcherPriority.Send);
			}

			internal async Task AddCategoryAsync(MagCategory category, int index)
			{
				CategoryItemContext item = new CategoryItemContext();
				item.Context = this;
				item.Index = index;
				item.Category = category;
				await DispatcherHelper.RunAsyncOnUI(item.AddSeriesEntry, DispatcherPriority.Send);
			}
		}

		/// <summary>
		/// Describes a playlist file to open. Matches uses ordinal, case-sensitive equality, so
		/// ".M3U" does not match ".m3u".
		/// </summary>
		private sealed class LoadRequest
		{
			public string FilePath;

			public string Extension;

			public int Index;

			public PlayerPage Page;

			internal bool Matches(string extension)
			{
				return extension == Extension;
			}
		}

		/// <summary>
		/// Same extension test as LoadRequest, for a file picked by the user.
		/// </summary>
		private sealed class OpenedFileContext
		{
			public PlayerPage Page;

			public string FileName;

			public string Extension;

			internal bool HasExtension(string extension)
			{
				return extension == Extension;
			}
		}

		/// <summary>
		/// Applies a finished VOD snapshot and closes the wait page.
		/// </summary>
		private sealed class VodListRefresher
		{
			public PlaylistSnapshot Source;

			public VodLoadContext Context;

			internal async Task RunDelayedAsync()
			{
				await Task.Delay(5);
				// A null snapshot, a null item list or an empty item list skips the update. The
				// cast requires the items to be a List<M3UEntry>.
				if (Source?.GetItems() != null && Source.GetItems().Count > 0)
				{
					Context.Page.VodColumn.Visibility = (Context.Page.GetShowLogos() ? Visibility.Visible : Visibility.Collapsed);
					Context.Page.vodItems.Clear();
					Context.Page.vodItems.ReplaceRange((List<M3UEntry>)Source.GetItems(), Context.Page.loadCancellation.Token);
				}
				// Runs even when nothing was loaded, so the wait page never stays open after an
				// empty result.
				Context.WaitPage.IsArcsActive = false;
				Context.Page.DismissTopPage();
				if (Context.Page.ControlsGrid.Visibility != Visibility.Visible)
				{
					Context.Page.SlidePlaylist();
				}
			}
		}

		/// <summary>
		/// UpdateMenuCheck is called for each menu item and checks only the one whose Header equals
		/// TrackName. The Header must be a string or null, or the cast throws.
		/// </summary>
		private sealed class VideoTrackMenuHandler
		{
			public string TrackName;

			public PlayerPage Page;

			internal void UpdateMenuCheck(object item)
			{
				if (item is MenuItem)
				{
					MenuItem menuItem = item as MenuItem;
					menuItem.IsChecked = ((string)menuItem.Header == TrackName);
				}
			}

			internal void ApplyVideoTrack()
			{
				Page.Player.VideoTrack = TrackName;
			}
		}

		/// <summary>
		/// Audio version of VideoTrackMenuHandler, with the same header matching.
		/// </summary>
		private sealed class AudioTrackMenuState
		{
			public string TrackName;

			public PlayerPage Page;

			internal void CheckMenuItem(object item)
			{
				if (item is MenuItem menuItem)
				{
					menuItem.IsChecked = ((string)menuItem.Header == TrackName);
				}
			}

			internal void SelectTrack()
			{
				Page.Player.AudioTrack = TrackName;
			}
		}

		/// <summary>
		/// Matches menu items by Uid, not Header, and sends the chosen device id to the player.
		/// </summary>
		private sealed class AudioDeviceSelector
		{
			public string DeviceId;

			public PlayerPage Page;

			internal void SetMenuItemChecked(object item)
			{
				if (item is MenuItem menuItem)
				{
					menuItem.IsChecked = (menuItem.Uid == DeviceId);
				}
			}

			internal void ApplyAudioDevice()
			{
				Page.Player.AudioDevice = DeviceId;
			}
		}

		/// <summary>
		/// Loads a user-opened playlist file into liveItems. Clicking cancel stops loadCancellation
		/// and closes the wait view.
		/// </summary>
		private sealed class OpenedFileLoader
		{
			public PleaseWait WaitView;

			public OpenedFileContext Context;

			internal void OnCancelClick(object sender, RoutedEventArgs e)
			{
				if (Context.Page.loadCancellation != null && !Context.Page.loadCancellation.IsCancellationRequested)
				{
					Context.Page.loadCancellation.Cancel();
				}
				DispatcherHelper.CheckBeginInvokeOnUI(HideWaitView);
			}

			internal void HideWaitView()
			{
				WaitView.IsArcsActive = false;
				Context.Page.DismissTopPage();
			}

			internal async Task LoadPlaylistAsync()
			{
				PlaylistLoadContext context = new PlaylistLoadContext();
				context.Handler = this;
				// A null or empty result skips applying entries, but the wait view is still closed
				// below.
				context.Entries = await PlaylistLoader.LoadFileAsync(Context.FileName, Context.Page.loadCancellation.Token);
				if (context.Entries != null && context.Entries.Count > 0)
				{
					await DispatcherHelper.RunAsyncOnUI(context.ApplyEntries);
				}
				DispatcherHelper.InvokeOnUI(HideWaitViewOnUi);
			}

			internal void HideWaitViewOnUi()
			{
				WaitView.IsArcsActive = false;
				Context.Page.DismissTopPage();
			}
		}

		/// <summary>
		/// Replaces liveItems with the loaded entries, then disables the VOD tab and hides the live
		/// empty-list button.
		/// </summary>
		private sealed class PlaylistLoadContext
		{
			public System.Collections.IList Entries;

			public OpenedFileLoader Handler;

			internal void ApplyEntries()
			{
				Handler.Context.Page.liveItems.ReplaceRange((List<M3UEntry>)Entries, Handler.Context.Page.loadCancellation.Token);
				Handler.Context.Page.VodTab.IsEnabled = false;
				Handler.Context.Page.LiveEmptyButton.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Removes the current subtitle before adding the one at Url, then reports the file name
		/// taken from the label.
		/// </summary>
		private sealed class SubtitleHandler
		{
			public string Url;

			public LoadingPageContext Context;

			internal void ApplySubtitle()
			{
				Context.Owner.owner.Context.Page.Player.RemoveSubtitle();
				Context.Owner.owner.Context.Page.Player.AddSubtitle(Url);
				Context.Owner.owner.Context.Page.NotificationMessage = string.Concat(StringResolver.Resolve(-370829971), Context.Owner.owner.Context.Label.SafeFileName());
			}
		}

		private sealed class LoadingPageContext
		{
			public EntryAdder Owner;

			public PleaseWait WaitPage;

			/// <summary>
			/// Both calls go to the UI thread one after the other, so the subtitle is applied
			/// before the wait page closes.
			/// </summary>
			internal void Run()
			{
				SubtitleHandler handler = new SubtitleHandler();
				handler.Context = this;
				handler.Url = Owner.owner.Context.Label;
				DispatcherHelper.InvokeOnUI(handler.ApplySubtitle);
				DispatcherHelper.InvokeOnUI(HideWaitPage);
			}

			internal void HideWaitPage()
			{
				WaitPage.IsArcsActive = false;
				Owner.owner.Context.Page.DismissTopPage();
			}
		}

		/// <summary>
		/// Clears the track menus, then rebuilds them from the player's track lists on the UI
		/// thread.
		/// </summary>
		private async void OnTracksChangedAsync(object sender, EventArgs e)
		{
			ClearTrackMenusOnUI();
			await DispatcherHelper.RunAsyncOnUI(LoadTrackLists);
		}

		private void ClearTrackMenusOnUI()
		{
			DispatcherHelper.CheckInvokeOnUI(ClearTrackMenus);
		}

		/// <summary>
		/// Picks the logo loader for the given list type and runs it at Background priority, so it
		/// waits behind higher-priority UI work. Any exception, including one from cancelling
		/// Token, is caught and ignored.
		/// </summary>
		private async Task LoadLogosAsync(belreren.M3U.UrlTypeEnum urlType, CancellationToken token)
		{
			LogoLoader loader = new LogoLoader();
			loader.Owner = this;
			loader.Token = token;
			try
			{
				switch (urlType)
				{
				case belreren.M3U.UrlTypeEnum.Live:
					await DispatcherHelper.RunAsyncOnUI(loader.LoadLiveLogosAsync, DispatcherPriority.Background);
					break;
				case belreren.M3U.UrlTypeEnum.Vod:
					await DispatcherHelper.RunAsyncOnUI(loader.LoadVodLogosAsync, DispatcherPriority.Background);
					break;
				case belreren.M3U.UrlTypeEnum.Series:
					await DispatcherHelper.RunAsyncOnUI(loader.LoadSeriesLogosAsync, DispatcherPriority.Background);
					break;
				default:
					// For any type other than Live, Vod and Series, no logos load. The live source
					// is disposed and set to null, so BeginCategoryLoadAsync then skips cancelling
					// it.
					liveLoadCts?.Dispose();
					liveLoadCts = null;
					break;
				}
			}
			catch
			{
			}
		}

		private sealed partial class GenreContext
		{
			public int Index;

			public MagGenre Genre;

			public CategoryLoadScope Owner;

			/// <summary>
			/// Genre ids are already strings and go into the entry as they are.
			/// </summary>
			internal void Apply()
			{
				Owner.Context.Page.liveItems.Add(new M3UEntry(Index, Genre.title, null, null, Owner.LogoSize, Genre.id, null, null, 0, belreren.M3U.UrlTypeEnum.Live));
			}
		}

		private sealed class SeriesEntryAdder
		{
			public int Index;

			public XtreamCategory Category;

			public CategoryContext Context;

			/// <summary>
			/// Adds the category to seriesItems tagged as Series, not Live.
			/// </summary>
			internal void AddSeriesEntry()
			{
				Context.Loader.Page.seriesItems.Add(new M3UEntry(Index, Category.category_name, null, null, Context.LogoSize, Category.category_id.ToString(), null, null, 0, belreren.M3U.UrlTypeEnum.Series));
			}
		}

		private sealed class ReplaceEntriesAction
		{
			public System.Collections.IList Entries;

			public LiveContext Context;

			/// <summary>
			/// Same effect as PlaylistLoadContext.ApplyEntries, reached through a LoadRequest.
			/// </summary>
			internal void ReplaceEntries()
			{
				Context.Request.Page.liveItems.ReplaceRange((List<M3UEntry>)Entries, Context.Request.Page.loadCancellation.Token);
				Context.Request.Page.VodTab.IsEnabled = false;
				Context.Request.Page.LiveEmptyButton.Visibility = Visibility.Collapsed;
			}
		}

		private sealed class LiveContext
		{
			public LoadRequest Request;

			public PleaseWait WaitPage;

			internal void OnCancelClick(object sender, RoutedEventArgs e)
			{
				if (Request.Page.loadCancellation != null && !Request.Page.loadCancellation.IsCancellationRequested)
				{
					Request.Page.loadCancellation.Cancel();
				}
				DispatcherHelper.CheckBeginInvokeOnUI(HideWaitView);
			}

			internal void HideWaitView()
			{
				WaitPage.IsArcsActive = false;
				Request.Page.DismissTopPage();
			}

			/// <summary>
			/// Loads Request.FilePath with the page's current token. Entries are applied only when
			/// the file yields at least one, and the wait page is closed either way.
			/// </summary>
			internal async Task RunAsync()
			{
				ReplaceEntriesAction action = new ReplaceEntriesAction();
				action.Context = this;
				action.Entries = await PlaylistLoader.LoadFileAsync(Request.FilePath, Request.Page.loadCancellation.Token);
				if (action.Entries != null && action.Entries.Count > 0)
				{
					await DispatcherHelper.RunAsyncOnUI(action.ReplaceEntries);
				}
				DispatcherHelper.InvokeOnUI(HideWaitView);
			}
		}

		private sealed partial class SeriesListRefresher
		{
			public PlaylistSnapshot Source;

			public SeriesLoadContext Context;

			/// <summary>
			/// Series version of VodListRefresher.RunDelayedAsync, updating SeriesColumn and
			/// seriesItems instead.
			/// </summary>
			internal async Task RefreshAsync()
			{
				await Task.Delay(5);
				if (Source?.GetItems() != null && Source.GetItems().Count > 0)
				{
					Context.Page.SeriesColumn.Visibility = (Context.Page.GetShowLogos() ? Visibility.Visible : Visibility.Collapsed);
					Context.Page.seriesItems.Clear();
					Context.Page.seriesItems.ReplaceRange((List<M3UEntry>)Source.GetItems(), Context.Page.loadCancellation.Token);
				}
				Context.WaitPage.IsArcsActive = false;
				Context.Page.DismissTopPage();
				if (Context.Page.ControlsGrid.Visibility != Visibility.Visible)
				{
					Context.Page.SlidePlaylist();
				}
			}
		}
	}
}
