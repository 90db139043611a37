/*
 * Starts playback of a playlist entry on the embedded mpv player, working out the final stream
 * address first. A busy flag turns away overlapping calls, and the player event handlers are
 * attached once per page. Before loading, the method clears logos, recording, the position timer
 * and any running playback. It then picks a URL in one of three ways: one built from the stored
 * host, port and credentials, the trimmed entry URL, or, when a MAC address is set, a portal
 * lookup that is retried once after the token is revalidated. Headers, user agent, proxy, picture
 * settings and repeat mode are applied before Load and Resume, and then logos and the program
 * guide list are filled.
 */
using libmpv;
using libmpv.Extensions;
using libmpv.Player;
using libthemes;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using static belreren.MainWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Playback
{
	public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
	{
		/// <summary>
		/// Declared async void, so callers cannot await it. Repeated requests are turned away by
		/// the busy flag, not queued.
		/// </summary>
		public async void PlayEntryAsync(M3UEntry entry)
		{
			// A call made while an earlier one is still resolving or loading returns at once, so
			// the newer entry is dropped.
			if (this.GetPlayEntryBusy())
			{
				return;
			}
			this.IsBuffering = false;
			this.SetPlayEntryBusy(true);
			this.InfoMenuItem.IsEnabled = false;
			// The handlers are attached only on the first call. Without the flag, each play would
			// add another subscription and every handler would run several times per player event.
			if (!this.GetPlayerEventsHooked())
			{
				this.Player.MediaPaused += new EventHandler(this.OnPositionTimerStopped);
				this.Player.MediaResumed += new EventHandler(this.OnPositionTimerStarted);
				this.Player.MediaLoaded += new EventHandler(this.OnMediaLoadedAsync);
				this.Player.MediaError += new EventHandler<MpvErrorEventArgs>(this.OnPlayerErrorAsync);
				this.Player.MediaFinished += new EventHandler(this.OnPlaybackEndedAsync);
				this.Player.MediaUnloaded += new EventHandler(this.OnSourceChangedAsync);
				this.Player.MediaTracksChanged += new EventHandler(this.OnTracksChangedAsync);
				this.SetPlayerEventsHooked(true);
			}
			// Logos are cleared in all three views so the previous channel's image does not remain
			// while the new entry loads.
			this.LogoImage.Visibility = Visibility.Hidden;
			this.GuideView.LogoImage.Visibility = Visibility.Hidden;
			this.LogoImage.Source = null;
			this.GuideView.LogoImage.Source = null;
			this.GuideChannelView.LogoChannelView.Source = null;
			this.GuideChannelView.LogoChannelView.Visibility = Visibility.Hidden;
			this.SetRepeatMode(RepeatMode.Off);
			this.SetSelectedEntry(null);
			this.StopRecording(null, new RoutedEventArgs());
			if (this.positionTimer != null && this.positionTimer.IsEnabled)
			{
				this.positionTimer.Stop();
			}
			// A running stream is stopped and its state reset, and the 100 ms delay yields before
			// the new source is set up. When nothing is playing, only the guide notification is
			// cleared.
			if (this.Player.IsPlaying)
			{
				this.Player.Stop();
				this.ResetPlaybackState();
				await Task.Delay(100);
			}
			else
			{
				this.EpgNotification = null;
			}
			// The empty catch means a rejected property write does not stop playback from
			// starting.
			try
			{
				this.Player.Api.SetPropertyString("edition", "YES");
				this.Player.Api.SetPropertyString("draw-mpv-cursor", "YES");
			}
			catch
			{
			}
			try
			{
				// A null entry or an empty Url skips all loading. The finally block still clears
				// the busy flag.
				if (entry != null && entry.Url.Any())
				{
					this.SetSelectedEntry(entry);
					// A fresh token source is made for each play. Its token is shared by the
					// portal, guide and logo requests, and the source is disposed once loading
					// ends.
					if (this.epgLoadCts != null)
					{
						this.epgLoadCts.Dispose();
						this.epgLoadCts = null;
					}
					this.epgLoadCts = new CancellationTokenSource();
					PlayEntry playEntry = null;
					string streamUrl = null;
					if (this.GetMacAddress().IsNullOrEmpty())
					{
						// For the 'X' source kind, a base address is built from scheme, host and
						// port. Live streams pass "ts" as the last argument; other types pass the
						// entry Id.
						if (this.sourceKind == 'X')
						{
							string apiUrl = this.GetStreamScheme() + StringResolver.Resolve(-370828545) + this.GetStreamHost() + StringResolver.Resolve(-370821240) + this.GetStreamPort();
							streamUrl = XtreamApi.BuildStreamUrl(apiUrl, this.GetUsername(), this.GetPassword(), entry.Url, entry.UrlType, entry.StreamType, (entry.UrlType == UrlTypeEnum.Live) ? "ts" : entry.Id);
						}
						else
						{
							streamUrl = entry.Url.SafeTrim();
						}
					}
					else if (entry.UrlType == UrlTypeEnum.Live)
					{
						// A null server address is replaced with an empty one and stored, so the
						// portal calls below never receive null.
						string serverAddress = this.GetServerAddress();
						if (serverAddress == null)
						{
							serverAddress = StringExtensions.Empty;
							this.SetServerAddress(serverAddress);
						}
						// A temporary link is requested when the entry's flag is nonzero or the
						// Url contains one of the listed path fragments.
						bool useTmpLink = entry.UseHttpTmpLink != 0;
						if (!useTmpLink)
						{
							useTmpLink = (entry.Url.IndexOfAnyArray(new string[] { "/chan_idx", "/chanid", "/ch_id" }) != -1);
						}
						if (useTmpLink)
						{
							// If the first portal call returns null, the token is revalidated and
							// stored, and the call is retried once. If it still fails, the raw Url
							// up to its first space is used.
							playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Live, this.GetMacAddress(), entry.Url, "not_use", entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
							if (playEntry == null)
							{
								if (this.epgLoadCts != null)
								{
									this.epgLoadCts.Dispose();
									this.epgLoadCts = null;
								}
								this.epgLoadCts = new CancellationTokenSource();
								string token = await PortalClient.ValidateTokenAsync(this.GetMacAddress(), this.epgLoadCts.Token);
								this.SetServerAddress(token);
								playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Live, this.GetMacAddress(), entry.Url, "not_use", entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
							}
							if (playEntry != null)
							{
								streamUrl = playEntry.Link;
								this.SetServerAddress(playEntry.Token);
							}
							else
							{
								streamUrl = PlayerPage.TrimAfterFirstSpace(entry.Url);
							}
						}
						else
						{
							// The Url is played as given. The guide is fetched separately and
							// wrapped in a PlayEntry, so the guide code below handles both live
							// paths the same way.
							streamUrl = PlayerPage.TrimAfterFirstSpace(entry.Url);
							List<MagEpgItem> epg = await PortalClient.GetEpgAsync(this.GetMacAddress(), this.GetServerAddress(), entry.Id, this.epgLoadCts.Token);
							if (epg != null && epg.Count > 0)
							{
								playEntry = new PlayEntry(this.GetServerAddress(), streamUrl, epg);
							}
						}
					}
					else if (entry.UrlType == UrlTypeEnum.Vod && !entry.Url.IsHttp())
					{
						// Only non-http VOD URLs go through the portal; http URLs reach the final
						// else. If both attempts fail, streamUrl stays null and nothing is loaded.
						playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Vod, this.GetMacAddress(), entry.Url, "not_use", entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
						if (playEntry == null)
						{
							string token = await PortalClient.ValidateTokenAsync(this.GetMacAddress(), this.epgLoadCts.Token);
							this.SetServerAddress(token);
							playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Vod, this.GetMacAddress(), entry.Url, "not_use", entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
						}
						if (playEntry != null)
						{
							streamUrl = playEntry.Link;
							this.SetServerAddress(playEntry.Token);
						}
					}
					else if (entry.UrlType == UrlTypeEnum.Series && !entry.Url.IsHttp())
					{
						// Unlike VOD, Series passes entry.Id in place of "not_use".
						playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Series, this.GetMacAddress(), entry.Url, entry.Id, entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
						if (playEntry == null)
						{
							string token = await PortalClient.ValidateTokenAsync(this.GetMacAddress(), this.epgLoadCts.Token);
							this.SetServerAddress(token);
							playEntry = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Series, this.GetMacAddress(), entry.Url, entry.Id, entry.Id, this.GetServerAddress(), this.epgLoadCts.Token);
						}
						if (playEntry != null)
						{
							streamUrl = playEntry.Link;
							this.SetServerAddress(playEntry.Token);
						}
					}
					else
					{
						streamUrl = PlayerPage.TrimAfterFirstSpace(entry.Url);
					}
					// Guide state is reset before the new stream, so the new entry's guide items
					// never mix with the old ones.
					this.currentEpgItem = null;
					ObservableCollection<MagEpgItem> epgListItems = this.EpgListItems;
					if (epgListItems != null)
					{
						epgListItems.Clear();
					}
					// With an empty URL nothing is loaded, and the page keeps the cleared state
					// from above.
					if (!streamUrl.IsNullOrEmpty())
					{
						if (!this.RefreshMenuItem.IsEnabled)
						{
							this.RefreshMenuItem.IsEnabled = true;
						}
						// Header fields and referrer are set only when non-empty, so a blank
						// setting leaves whatever value the player already had.
						string headerFields = ConfigMng.Instance.HeaderFields.SafeTrim(',', ' ');
						if (headerFields.Any())
						{
							this.Player.HeaderFields = headerFields;
						}
						string referrer = ConfigMng.Instance.Referrer.SafeTrim();
						if (referrer.Any())
						{
							this.Player.Referrer = referrer;
						}
						string userAgent;
						// A forced, non-empty page user agent overrides config. Otherwise, a blank
						// config value is replaced by a default, which is written back so later
						// reads find it.
						if (this.forceUserAgent && this.userAgent.Any())
						{
							userAgent = this.userAgent;
						}
						else
						{
							userAgent = ConfigMng.Instance.PlayerUserAgent.SafeTrim();
							if (userAgent.IsNullOrEmpty())
							{
								userAgent = "Lavf/58.76.100";
								ConfigMng.Instance.PlayerUserAgent = userAgent;
							}
						}
						this.Player.UserAgent = userAgent;
						this.Player.NetworkTimeout = ConfigMng.Instance.NetworkTimeout;
						string httpProxy = ConfigMng.Instance.HttpProxy.SafeTrim();
						// The proxy is applied only when it passes IsHttp; any other text is
						// ignored.
						if (httpProxy.IsHttp())
						{
							this.Player.HttpProxy = httpProxy;
						}
						// Picture settings are copied from the page sliders, cast to whole
						// numbers.
						this.Player.Volume = (int)this.VolumePlayer;
						this.Player.Contrast = (long)this.BrightnessSlider.Value;
						this.Player.Brightness = (long)this.BrightnessSlider2.Value;
						this.Player.Saturation = (long)this.SaturationSlider.Value;
						this.Player.Hue = (long)this.HueSlider.Value;
						try
						{
							int repeatMode = ConfigMng.Instance.RepeatMode;
							// Config value 0 maps to Off and 1 to One; any other value, including
							// negatives, maps to All. The empty catch means a missing icon
							// resource leaves the repeat mode already set.
							switch (repeatMode)
							{
							case 0:
								this.SetRepeatMode(RepeatMode.Off);
								this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830238));
								break;
							case 1:
								this.SetRepeatMode(RepeatMode.One);
								this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830199));
								break;
							default:
								this.SetRepeatMode(RepeatMode.All);
								this.FullscreenIconPath.Data = this.GetResource<Geometry>(StringResolver.Resolve(-370830192));
								break;
							}
						}
						catch
						{
						}
						// Buffering is shown as true from here until the player's events report
						// otherwise.
						this.Player.Load(streamUrl, entry.Title, true);
						this.Player.Resume();
						this.TitleText.Text = entry.Title;
						this.NotificationMessage = "ready to play";
						this.MediaLoadedVisibility = Visibility.Visible;
						this.ToggleIsPlaying = true;
						this.IsBuffering = true;
						// The logo is loaded once and the same image source is shared by the three
						// views.
						if (this.GetShowLogos())
						{
							this.LogoImage.Visibility = Visibility.Visible;
							this.LogoImage.Source = await ImageExtensions.LoadImageAsync(entry.LogoUrl, this.userAgent, this.epgLoadCts.Token);
							this.GuideView.LogoImage.Source = this.LogoImage.Source;
							this.GuideView.LogoImage.Visibility = Visibility.Visible;
							this.GuideChannelView.LogoChannelView.Source = this.LogoImage.Source;
							this.GuideChannelView.LogoChannelView.Visibility = Visibility.Visible;
						}
						if (entry.UrlType == UrlTypeEnum.Live)
						{
							if (playEntry?.Epg != null && playEntry.Epg.Count > 0)
							{
								long now = StringExtensions.CurrentUnixTimestamp();
								// The current program is the one whose start and stop bracket the
								// present time. For example, with now = 1000, an item spanning 900
								// to 1200 is chosen. If no item matches, the first item is used.
								this.currentEpgItem = playEntry.EpgFirstOrDefault((MagEpgItem x) => x.start_timestamp <= now && now <= x.stop_timestamp);
								if (this.currentEpgItem == null)
								{
									this.currentEpgItem = playEntry.Epg[0];
								}
								this.EpgListItems = new ObservableCollection<MagEpgItem>(playEntry.Epg);
							}
							else if (this.sourceKind == 'X')
							{
								string epgUrl = this.GetStreamScheme() + StringResolver.Resolve(-370828545) + this.GetStreamHost() + StringResolver.Resolve(-370821240) + this.GetStreamPort();
								// Each Xtream listing is added through AddEpgListing. The first
								// resulting item becomes current, without any time check.
								List<XtreamEpgListings> results = await XtreamApi.LoadEpgAsync(epgUrl, this.GetUsername(), this.GetPassword(), entry.Id, this.epgLoadCts.Token);
								if (results != null)
								{
									this.EpgListItems = new ObservableCollection<MagEpgItem>();
									results.ForEachEnumerable(new Action<XtreamEpgListings>(this.AddEpgListing), this.epgLoadCts.Token);
									if (this.EpgListItems != null && this.EpgListItems.Count > 0)
									{
										this.currentEpgItem = this.EpgListItems[0];
									}
								}
							}
						}
						else if (entry.Id.Any())
						{
							// A non-live entry with an Id gets a single guide item built from its
							// title and description.
							this.currentEpgItem = new MagEpgItem
							{
								name = entry.Title,
								descr = entry.Description
							};
							this.EpgListItems = new ObservableCollection<MagEpgItem>(new MagEpgItem[] { this.currentEpgItem });
						}
					}
					if (this.epgLoadCts != null)
					{
						this.epgLoadCts.Dispose();
						this.epgLoadCts = null;
					}
				}
			}
			catch (Exception ex)
			{
				this.Player.Stop();
				this.IsBuffering = false;
				string message = ex.Message.SafeTrim();
				Log.WriteLog("EN PARSING ERROR : " + message);
				// A long message is split once at the last space within its first 70 characters,
				// and that space becomes a carriage return. For example, with a space at index 64
				// in a 90-character message, the result is 64 characters, "\r", then the remaining
				// 25. With no space in the first 70 characters, the message is left unchanged.
				if (message.Length > 70)
				{
					string head = message.UnsafeSubstring(0, 70);
					int spaceIndex = head.LastIndexOf(' ');
					if (spaceIndex != -1)
					{
						message = message.UnsafeSubstring(0, spaceIndex) + "\r" + message.UnsafeSubstring(spaceIndex + 1, message.Length - (spaceIndex + 1));
					}
				}
				this.NotificationMessage = message;
			}
			finally
			{
				// Always runs after the try, so the next call to this method is accepted.
				this.SetPlayEntryBusy(false);
			}
		}
	}
}
