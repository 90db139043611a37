/*
 * Nested helper classes that carry state for PlayerPage callbacks. Two build M3UEntry items and
 * append them to the page's series and live lists, and one loads logo images for each entry list
 * under a shared cancellation token. Another keeps a subtitle track name, used to tick the
 * matching menu item and to set that track on the player, and the last two only hold fields. Each
 * class reaches the page through a reference it is given, so that reference must be set before any
 * method runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;

using libmpv.Extensions;

namespace Playback
{
	public sealed partial class PlayerPage : Page, IComponentConnector, INotifyPropertyChanged
	{
		private sealed class CategoryItemContext
		{
			public int Index;

			public MagCategory Category;

			public CategoryContext Context;

			/// <summary>
			/// Builds a series entry from the category title and id, taking the logo size from the
			/// shared context rather than from each item.
			/// </summary>
			internal void AddSeriesEntry()
			{
				this.Context.Loader.Page.seriesItems.Add(new M3UEntry(this.Index, this.Category.title, null, null, this.Context.LogoSize, null, this.Category.id, null, 0, UrlTypeEnum.Series));
			}
		}

		private sealed class LiveEntryBuilder
		{
			public string Title;

			public double LogoSize;

			public LiveContext Context;

			/// <summary>
			/// Index and file path come from the shared request, while title and logo size belong
			/// to each builder, so several builders can share one request.
			/// </summary>
			internal void AddLiveEntry()
			{
				this.Context.Request.Page.liveItems.Add(new M3UEntry(this.Context.Request.Index, this.Title, this.Context.Request.FilePath, null, this.LogoSize, null, null, null, 0, UrlTypeEnum.Live));
			}
		}

		private sealed class LogoLoader
		{
			public PlayerPage Owner;

			public CancellationToken Token;

			/// <summary>
			/// Skips a null or empty list and otherwise passes 2 as the parallelism limit; because
			/// of ConfigureAwait(false), disposing and clearing liveLoadCts may run off the UI
			/// thread.
			/// </summary>
			internal async void LoadLiveLogosAsync()
			{
				if (this.Owner.liveItems != null && this.Owner.liveItems.Count > 0)
				{
					await this.Owner.liveItems.ParallelForEachAsync(this.LoadLiveLogoAsync, 2, this.Token).ConfigureAwait(false);
				}
				this.Owner.liveLoadCts?.Dispose();
				this.Owner.liveLoadCts = null;
			}

			/// <summary>
			/// The logo is assigned back onto the entry itself, and the request uses the page's
			/// user agent and the token that ParallelForEachAsync passes in.
			/// </summary>
			internal async Task LoadLiveLogoAsync(M3UEntry entry, CancellationToken token)
			{
				entry.Logo = await ImageExtensions.LoadImageAsync(entry.LogoUrl, this.Owner.userAgent, token);
			}

			/// <summary>
			/// Follows the same flow as the live loader, but over the VOD list.
			/// </summary>
			internal async void LoadVodLogosAsync()
			{
				if (this.Owner.vodItems != null && this.Owner.vodItems.Count > 0)
				{
					await this.Owner.vodItems.ParallelForEachAsync(this.LoadVodLogoAsync, 2, this.Token).ConfigureAwait(false);
				}
				this.Owner.liveLoadCts?.Dispose();
				this.Owner.liveLoadCts = null;
			}

			internal async Task LoadVodLogoAsync(M3UEntry entry, CancellationToken token)
			{
				entry.Logo = await ImageExtensions.LoadImageAsync(entry.LogoUrl, this.Owner.userAgent, token);
			}

			/// <summary>
			/// Follows the same flow again, over the series list.
			/// </summary>
			internal async void LoadSeriesLogosAsync()
			{
				if (this.Owner.seriesItems != null && this.Owner.seriesItems.Count > 0)
				{
					await this.Owner.seriesItems.ParallelForEachAsync(this.LoadSeriesLogoAsync, 2, this.Token).ConfigureAwait(false);
				}
				this.Owner.liveLoadCts?.Dispose();
				this.Owner.liveLoadCts = null;
			}

			internal async Task LoadSeriesLogoAsync(M3UEntry entry, CancellationToken token)
			{
				entry.Logo = await ImageExtensions.LoadImageAsync(entry.LogoUrl, this.Owner.userAgent, token);
			}
		}

		private sealed class SubtitleTrackMenuState
		{
			public string TrackName;

			public PlayerPage Owner;

			/// <summary>
			/// Runs for each item of the subtitle menu; items that are not a MenuItem are left
			/// alone, and only headers equal to TrackName end up checked.
			/// </summary>
			internal void MarkCheckedMenuItem(object item)
			{
				MenuItem menuItem = item as MenuItem;
				if (menuItem != null)
				{
					menuItem.IsChecked = (string)menuItem.Header == this.TrackName;
				}
			}

			/// <summary>
			/// Setting SubtitleTrack switches the track on the player, while the menu check marks
			/// are updated separately by MarkCheckedMenuItem.
			/// </summary>
			internal void ApplySubtitleTrack()
			{
				this.Owner.Player.SubtitleTrack = this.TrackName;
			}
		}

		private sealed class TrackSelectionContext
		{
			public string Extension;

			public ClipboardState Context;
		}

		private sealed class ClipboardState
		{
			public PlayerPage Page;

			public string Label;

			public int Number;
		}
	}
}
