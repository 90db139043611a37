/*
 * Handles player events (error, end of playback, media loaded, source changed) and runs the
 * playlist, series, VOD and category loads, sending UI work through DispatcherHelper. Small nested
 * context classes hold the state that a callback needs, such as the page, a wait overlay, ids or a
 * loaded source, so that background code can pass one of their methods to the UI thread. Loads
 * share two cancellation sources on the page: loadCancellation for the list fetch and liveLoadCts
 * for the logo load that follows. After an error or the end of playback, the repeat mode decides
 * whether the selected entry replays or the next entry plays, after a 500 ms pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using libmpv;
using libmpv.Extensions;
using libmpv.Foundation;
using belreren;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;

namespace Playback
{
    public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
    {
        private sealed partial class EntryAdder
        {
            /// <summary>
            /// Reads the playlist from a local file when Context.Number is 1, and otherwise
            /// downloads it from Label with the page's user agent. Both paths use the page's
            /// loadCancellation token. A null or empty result leaves the live list untouched.
            /// OnCancelComplete still runs on the UI thread once loading returns without throwing.
            /// </summary>
            internal async Task AddEntriesAsync()
            {
                // The loaded list is carried in a context object so that ApplyEntries can run
                // later on the UI thread with it.
                ApplyEntriesContext applyContext = new ApplyEntriesContext();
                applyContext.Owner = this;
                IList loadedList;
                if (owner.Context.Number == 1)
                {
                    loadedList = await PlaylistLoader.LoadFileAsync(owner.Context.Label, owner.Context.Page.loadCancellation.Token);
                }
                else
                {
                    loadedList = await PlaylistLoader.DownloadAsync(owner.Context.Label, owner.Context.Page.userAgent, owner.Context.Page.loadCancellation.Token);
                }

                applyContext.Entries = loadedList;
                // Only a list with at least one entry replaces the live items.
                if (applyContext.Entries != null && applyContext.Entries.Count > 0)
                {
                    await DispatcherHelper.RunAsyncOnUI(applyContext.ApplyEntries);
                }

                // Runs whether or not entries were applied, so the cancel or wait state is closed
                // either way.
                DispatcherHelper.InvokeOnUI(OnCancelComplete);
            }
        }

        /// <summary>
        /// An async void event handler, so its exceptions are not seen by the code that raises the
        /// event. When no entry is being started, it stops the position timer and shows the error
        /// on the UI thread. The repeat step below runs in both cases.
        /// </summary>
        private async void OnPlayerErrorAsync(object sender, libmpv.Player.MpvErrorEventArgs args)
        {
            ErrorRecoveryContext context = new ErrorRecoveryContext();
            context.owner = this;
            context.errorArgs = args;
            if (!GetPlayEntryBusy())
            {
                positionTimer?.Stop();
                await DispatcherHelper.RunAsyncOnUI(context.OnPlayerError);
            }

            // RepeatMode.One replays the selected entry and RepeatMode.All advances to the next
            // one. Any other mode stops after the error handling.
            RepeatMode mode = GetRepeatMode();
            switch (mode)
            {
                case RepeatMode.One:
                    // With no selected entry there is nothing to replay, so RepeatMode.One does
                    // nothing.
                    if (GetSelectedEntry() != null)
                    {
                        // Waits 500 ms before restarting, giving the error handling above time to
                        // finish first.
                        await Task.Delay(500);
                        await DispatcherHelper.RunAsyncOnUI(context.ReplaySelectedEntry);
                    }

                    break;
                case RepeatMode.All:
                    await Task.Delay(500);
                    await DispatcherHelper.RunAsyncOnUI(context.PlayNextEntry);
                    break;
            }
        }

        /// <summary>
        /// Shows a wait overlay with its Cancel button collapsed, because the token request below
        /// uses CancellationToken.None and cannot be cancelled. It animates RefreshIconPath, stores
        /// the validated token as the server address, then stops the arcs and dismisses the
        /// overlay.
        /// </summary>
        private async void OnRenewTokenClick(object sender, RoutedEventArgs args)
        {
            PleaseWait waitPage = new PleaseWait
            {
                CancelButton =
                {
                    Visibility = Visibility.Collapsed
                }
            };
            ShowPage(waitPage);
            Storyboard showStoryboard = GetResource<Storyboard>(StringResolver.Resolve(-370831047));
            if (showStoryboard != null)
            {
                // Begins a copy, so the storyboard instance held in resources is not itself
                // started on this element.
                Storyboard activeStoryboard = showStoryboard.Clone();
                activeStoryboard.Begin(RefreshIconPath);
            }

            string token = await PortalClient.ValidateTokenAsync(GetMacAddress(), CancellationToken.None);
            SetServerAddress(token);
            waitPage.IsArcsActive = false;
            DismissTopPage();
        }

        /// <summary>
        /// Carries an EPG item to the UI thread so that the page's notification state can be
        /// updated there.
        /// </summary>
        private sealed class EpgItemContext
        {
            public MagEpgItem Item;

            public PlayerPage Owner;

            internal void ShowNotification()
            {
                // Raising the EpgNotification change makes bindings read the new
                // epgNotificationItem, including a null one.
                Owner.epgNotificationItem = Item;
                Owner.RaisePropertyChanged(nameof(EpgNotification));
                // A null Item selects a different storyboard resource from a non-null one. The
                // chosen storyboard is copied and started on GuideView.
                Storyboard storyboard = Owner.GetResource<Storyboard>(StringResolver.Resolve(Item != null ? -370831076 : -370828689));
                storyboard.Clone().Begin(Owner.GuideView);
            }
        }

        private sealed class CategoryEntryContext
        {
            public int Index;

            public XtreamCategory Category;

            public CategoryListOwner Owner;

            internal void AddCategoryEntry()
            {
                // Stores the category as a Vod-typed M3UEntry. Its numeric category_id becomes the
                // entry's string id, and the logo size comes from the owner.
                Owner.Loader.Page.vodItems.Add(new M3UEntry(Index, Category.category_name, null, null, Owner.LogoSize, Category.category_id.ToString(), null, null, 0, UrlTypeEnum.Vod));
            }
        }

        private sealed class AudioDeviceMenuContext
        {
            public string SelectedName;

            public PlayerSetupContext Owner;

            /// <summary>
            /// Devices with an empty name get no menu item. The Uid keeps the trimmed name, and the
            /// check mark compares SelectedName with the untrimmed name.
            /// </summary>
            internal void AddAudioDeviceItem(AudioDeviceEntry device)
            {
                // Any() on a string is true when the string has at least one character.
                if (device.name.Any())
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Header = device.description,
                        Uid = device.name.TrimFast()
                    };
                    if (SelectedName.EqualsFast(device.name))
                    {
                        menuItem.IsChecked = true;
                    }

                    // Each item shares the page's OnAudioDeviceMenuClick handler and is added
                    // under MuteMenuItem.
                    menuItem.Click += Owner.owner.OnAudioDeviceMenuClick;
                    Owner.owner.MuteMenuItem.Items.Add(menuItem);
                }
            }
        }

        private sealed class LiveListRefresher
        {
            public PlaylistSnapshot Source;

            public LiveLoadContext Owner;

            /// <summary>
            /// After a 5 ms delay, it fills the live list from Source when the source has items. It
            /// then dismisses the wait overlay even when nothing was loaded, and slides the
            /// playlist in if the controls grid is hidden.
            /// </summary>
            internal async Task RefreshAsync()
            {
                await Task.Delay(5);
                if (Source?.GetItems() != null && Source.GetItems().Count > 0)
                {
                    Owner.owner.LiveColumn.Visibility = Owner.owner.GetShowLogos() ? Visibility.Visible : Visibility.Collapsed;
                    // The cast requires GetItems to return a List of M3UEntry; any other IList
                    // type throws here.
                    Owner.owner.liveItems.ReplaceRange((List<M3UEntry>)Source.GetItems(), Owner.owner.loadCancellation.Token);
                }

                Owner.waitPage.IsArcsActive = false;
                Owner.owner.DismissTopPage();
                if (Owner.owner.ControlsGrid.Visibility != Visibility.Visible)
                {
                    Owner.owner.SlidePlaylist();
                }
            }
        }

        private sealed class AudioTrackMenuContext
        {
            public string SelectedValue;

            public PlayerPage Owner;

            /// <summary>
            /// Items with an empty key are skipped. The key becomes the header, and an item is
            /// checked when its value equals SelectedValue by ordinal string equality.
            /// </summary>
            internal void AddOptionItem(KeyValuePair<string, string> item)
            {
                if (item.Key.Any())
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Header = item.Key
                    };
                    if (SelectedValue == item.Value)
                    {
                        menuItem.IsChecked = true;
                    }

                    menuItem.Click += Owner.OnAudioTrackMenuClick;
                    Owner.ScheduleMenuItem.Items.Add(menuItem);
                }
            }
        }

        private sealed class ApplyEntriesContext
        {
            public IList Entries;

            public EntryAdder Owner;

            /// <summary>
            /// Replaces the live list with the loaded entries, disables the VOD tab and hides the
            /// empty-list button. Entries must be a List of M3UEntry for the cast to succeed.
            /// </summary>
            internal void ApplyEntries()
            {
                Owner.owner.Context.Page.liveItems.ReplaceRange((List<M3UEntry>)Entries, Owner.owner.Context.Page.loadCancellation.Token);
                Owner.owner.Context.Page.VodTab.IsEnabled = false;
                Owner.owner.Context.Page.LiveEmptyButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Follows the same steps as OnPlayerErrorAsync. The difference is that the page itself
        /// stops playback with logging instead of showing an error.
        /// </summary>
        private async void OnPlaybackEndedAsync(object sender, EventArgs args)
        {
            if (!GetPlayEntryBusy())
            {
                positionTimer?.Stop();
                await DispatcherHelper.RunAsyncOnUI(StopPlaybackWithLog);
            }

            RepeatMode mode = GetRepeatMode();
            switch (mode)
            {
                case RepeatMode.One:
                    if (GetSelectedEntry() != null)
                    {
                        await Task.Delay(500);
                        await DispatcherHelper.RunAsyncOnUI(ReplaySelectedEntry);
                    }

                    break;
                case RepeatMode.All:
                    await Task.Delay(500);
                    await DispatcherHelper.RunAsyncOnUI(PlayNextEntry);
                    break;
            }
        }

        /// <summary>
        /// Player events can arrive off the UI thread, so OnMediaLoaded is marshalled to the UI
        /// thread.
        /// </summary>
        private async void OnMediaLoadedAsync(object sender, EventArgs args)
        {
            await DispatcherHelper.RunAsyncOnUI(OnMediaLoaded);
        }

        /// <summary>
        /// Stops the timer and playback unless an entry is being started. A source change triggers
        /// no repeat handling.
        /// </summary>
        private async void OnSourceChangedAsync(object sender, EventArgs args)
        {
            if (!GetPlayEntryBusy())
            {
                positionTimer?.Stop();
                await DispatcherHelper.RunAsyncOnUI(StopPlayback);
            }
        }

        /// <summary>
        /// Cancels any pending logo load and clears the filter. An empty category resets pageNumber
        /// to 1 and loads nothing. Otherwise it creates fresh cancellation sources, shows a
        /// cancellable wait overlay, hides SeriesColumn and runs the fetch on the thread pool.
        /// </summary>
        private async void LoadSeriesListAsync(string seriesId, string category, string title, int mode)
        {
            SeriesLoadContext context = new SeriesLoadContext();
            context.Page = this;
            context.Mode = mode;
            context.Category = category;
            context.Title = title;
            context.SeriesId = seriesId;
            if (liveLoadCts != null && !liveLoadCts.IsCancellationRequested)
            {
                liveLoadCts.Cancel();
                // Setting the field to null lets later checks treat the old logo load as gone, not
                // merely cancelled.
                liveLoadCts = null;
            }

            if (FilterText.Any())
            {
                ClearFilter();
            }

            if (context.Category.IsNullOrEmpty())
            {
                pageNumber = 1;
                return;
            }

            if (!context.Title.IsNullOrEmpty())
            {
                NotificationMessage = StringResolver.Resolve(-370831050) + context.Title;
            }

            // These two sources must exist before RunLoadAsync and OnCancelClick read them from
            // the page.
            loadCancellation = new CancellationTokenSource();
            liveLoadCts = new CancellationTokenSource();
            context.WaitPage = new PleaseWait();
            context.WaitPage.CancelClick += context.OnCancelClick;
            ShowPage(context.WaitPage);
            SeriesColumn.Visibility = Visibility.Collapsed;
            // If loadCancellation is already cancelled when Task.Run is called, the work never
            // starts. After it starts, cancellation only reaches the code that reads the token.
            await Task.Run(() => context.RunLoadAsync(), loadCancellation.Token);
        }

        private sealed class SeriesLoadContext
        {
            public PlayerPage Page;

            public PleaseWait WaitPage;

            public int Mode;

            public string Category;

            public string Title;

            public string SeriesId;

            /// <summary>
            /// Cancels the list fetch and the logo load if they are still live, then clears the
            /// overlay through DispatcherHelper on the UI thread.
            /// </summary>
            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                if (Page.loadCancellation != null && !Page.loadCancellation.IsCancellationRequested)
                {
                    Page.loadCancellation.Cancel();
                }

                if (Page.liveLoadCts != null && !Page.liveLoadCts.IsCancellationRequested)
                {
                    Page.liveLoadCts.Cancel();
                }

                DispatcherHelper.CheckBeginInvokeOnUI(ResetBusyState);
            }

            internal void ResetBusyState()
            {
                WaitPage.IsArcsActive = false;
                Page.DismissTopPage();
            }

            /// <summary>
            /// A sourceKind of 'X' builds a server URL from scheme, host and port joined by two
            /// resolved separators and loads through XtreamApi. Any other kind loads through
            /// PortalClient with the MAC and server address.
            /// </summary>
            internal async Task RunLoadAsync()
            {
                SeriesListRefresher refresher = new SeriesListRefresher();
                refresher.Context = this;
                if (Page.sourceKind == 'X')
                {
                    string serverUrl = string.Concat(Page.GetStreamScheme(), StringResolver.Resolve(-370828545), Page.GetStreamHost(), StringResolver.Resolve(-370821240), Page.GetStreamPort());
                    refresher.Source = await XtreamApi.LoadPlaylistByKindAsync(serverUrl, Page.GetUsername(), Page.GetPassword(), Category, Mode, Page.loadCancellation.Token);
                }
                else
                {
                    refresher.Source = await PortalClient.LoadSourceAsync(Title, SeriesId, Category, Page.GetMacAddress(), Page.GetServerAddress(), Mode, Page.loadCancellation.Token);
                }

                // The Task returned from the UI thread is awaited, so the series list is in place
                // before logo loading starts.
                await DispatcherHelper.InvokeSynchronouslyOnUI<Task>(refresher.RefreshAsync, DispatcherPriority.Send);
                // Cancelling after a finished fetch only closes the source. Nulling it lets
                // OnCancelClick skip it from then on.
                if (Page.loadCancellation != null && !Page.loadCancellation.IsCancellationRequested)
                {
                    Page.loadCancellation.Cancel();
                    Page.loadCancellation = null;
                }

                // Logos load with liveLoadCts only when logos are shown and the source is still
                // live. Otherwise the source is cancelled and cleared so that no logo work stays
                // pending.
                if (Page.GetShowLogos() && Page.liveLoadCts != null && !Page.liveLoadCts.IsCancellationRequested)
                {
                    await Page.LoadLogosAsync(UrlTypeEnum.Series, Page.liveLoadCts.Token);
                }
                else if (Page.liveLoadCts != null)
                {
                    if (!Page.liveLoadCts.IsCancellationRequested)
                    {
                        Page.liveLoadCts.Cancel();
                    }

                    Page.liveLoadCts = null;
                }
            }
        }

        private sealed partial class CategoryHostContext
        {
            public PlayerPage Page;

            public IList Categories;

            /// <summary>
            /// Enumerates Categories as XtreamCategory when sourceKind is 'X' and as MagGenre
            /// otherwise, so the list must hold that element type. The page is then updated on the
            /// UI thread at Send priority.
            /// </summary>
            internal async Task LoadCategoriesAsync()
            {
                CategoryLoadScope scope = new CategoryLoadScope();
                scope.Context = this;
                scope.LogoSize = MainWindow.ConfigMng.Instance.LogoSize;
                if (Page.sourceKind == 'X')
                {
                    await Categories.ForEachAsync<XtreamCategory>(scope.AddEntryAsync, 1);
                }
                else
                {
                    await Categories.ForEachAsync<MagGenre>(scope.AddEntryAsync, 1);
                }

                DispatcherHelper.InvokeOnUI(ApplyItems, DispatcherPriority.Send);
            }

            internal void ApplyItems()
            {
                // Copies the current live items into liveEntries, leaving an empty list rather
                // than null when there are none.
                Page.liveEntries = ((Page.liveItems.Count > 0) ? new List<M3UEntry>(Page.liveItems) : new List<M3UEntry>());
                Page.LiveEmptyButton.IsEnabled = true;
            }
        }

        private sealed class MagCategoryContext
        {
            public int Index;

            public MagCategory Category;

            public CategoryListOwner Owner;

            internal void AddMagCategoryEntry()
            {
                // Same as the Xtream category entry, except that title and id are taken from a
                // MagCategory.
                Owner.Loader.Page.vodItems.Add(new M3UEntry(Index, Category.title, null, null, Owner.LogoSize, Category.id.ToString(), null, null, 0, UrlTypeEnum.Vod));
            }
        }

        private sealed class PageDismisser
        {
            public FrameworkElement Target;

            public PlayerPage Page;

            /// <summary>
            /// Its EventArgs signature lets it be attached to an event, and it removes the overlay
            /// Target from the page when that event fires.
            /// </summary>
            internal void RemoveTarget(object sender, EventArgs e)
            {
                Page.RemoveOverlay(Target);
            }
        }

        private sealed partial class VodLoadContext
        {
            public PlayerPage Page;

            public PleaseWait WaitPage;

            public string CategoryId;

            /// <summary>
            /// Cancels both live sources and resets the overlay on the UI thread, as in the series
            /// load.
            /// </summary>
            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                if (Page.loadCancellation != null && !Page.loadCancellation.IsCancellationRequested)
                {
                    Page.loadCancellation.Cancel();
                }

                if (Page.liveLoadCts != null && !Page.liveLoadCts.IsCancellationRequested)
                {
                    Page.liveLoadCts.Cancel();
                }

                DispatcherHelper.CheckBeginInvokeOnUI(ResetBusyState);
            }

            internal void ResetBusyState()
            {
                WaitPage.IsArcsActive = false;
                Page.DismissTopPage();
            }

            /// <summary>
            /// Loads the VOD list for CategoryId. For the 'X' source kind, a CategoryId equal to
            /// one particular resolved string is passed as null. Logo handling afterwards matches
            /// the series load but uses the Vod url type.
            /// </summary>
            internal async Task RunLoadAsync()
            {
                VodListRefresher refresher = new VodListRefresher();
                refresher.Context = this;
                if (Page.sourceKind == 'X')
                {
                    string serverUrl = string.Concat(Page.GetStreamScheme(), StringResolver.Resolve(-370828545), Page.GetStreamHost(), StringResolver.Resolve(-370821240), Page.GetStreamPort());
                    refresher.Source = await XtreamApi.LoadVodPlaylistAsync(serverUrl, Page.GetUsername(), Page.GetPassword(), (CategoryId == StringResolver.Resolve(-370830071)) ? null : CategoryId, Page.loadCancellation.Token);
                }
                else
                {
                    refresher.Source = await PortalClient.LoadVodPlaylistAsync(CategoryId, Page.GetMacAddress(), Page.GetServerAddress(), Page.loadCancellation.Token);
                }

                // Awaiting the returned Task means the VOD list is refreshed before
                // loadCancellation is closed and logos are requested.
                await DispatcherHelper.InvokeSynchronouslyOnUI<Task>(refresher.RunDelayedAsync, DispatcherPriority.Send);
                if (Page.loadCancellation != null && !Page.loadCancellation.IsCancellationRequested)
                {
                    Page.loadCancellation.Cancel();
                    Page.loadCancellation = null;
                }

                // Without logos, or with a cancelled source, liveLoadCts is cancelled and set to
                // null instead of being used.
                if (Page.GetShowLogos() && Page.liveLoadCts != null && !Page.liveLoadCts.IsCancellationRequested)
                {
                    await Page.LoadLogosAsync(UrlTypeEnum.Vod, Page.liveLoadCts.Token);
                }
                else if (Page.liveLoadCts != null)
                {
                    if (!Page.liveLoadCts.IsCancellationRequested)
                    {
                        Page.liveLoadCts.Cancel();
                    }

                    Page.liveLoadCts = null;
                }
            }
        }
    }
}
