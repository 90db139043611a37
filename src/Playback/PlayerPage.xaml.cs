/*
 * Hosts an mpv-based video player beside three browsable lists (live, VOD, series) taken from an
 * account's playlist snapshot. The constructor reads connection details from the account or the
 * snapshot. It uses the snapshot's kind and the emptiness of each source list to decide which tabs
 * and buttons show, then creates the MpvPlayer and its timers, throwing if the file at playerPath
 * is absent. Each list is a ManualObservableCollection wrapped in a ListCollectionView; the
 * Load*Entries methods reset the collection and fill it on a background task, while FilterText and
 * ReloadSelectedTab act only on the selected tab. Bindable properties raise PropertyChanged with
 * names from StringResolver, and several setters also write through to ConfigMng or the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.Host;
using libmpv.Host.Types;
using libmpv.Player;
using libthemes.Controls.Loaders;
using belreren;
using belreren.Classes;
using belreren.Helpers;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using static belreren.MainWindow;
using Path = System.Windows.Shapes.Path;

namespace Playback;

public sealed partial class PlayerPage : Page, INotifyPropertyChanged, IComponentConnector
{
	/// <summary>
	/// Created in the constructor when the file at playerPath exists; otherwise construction
	/// throws. VolumePlayer writes to it, and OnDrop checks it for null.
	/// </summary>
	private MpvPlayerBase Player;

	private DispatcherTimer holdTimer;

	/// <summary>
	/// Ticks every 500 ms at Background priority and is handled by OnPositionTimerTick; the
	/// constructor creates it disabled.
	/// </summary>
	private DispatcherTimer positionTimer;

	/// <summary>
	/// One-second Background timer handled by OnMediaInfoTimerTick; the constructor creates it
	/// disabled.
	/// </summary>
	private DispatcherTimer mediaInfoTimer;

	private DispatcherTimer digitalClockTimer;

	private DateTime lastActivity;

	private Point lastMousePosition;

	private Duration animationDuration = new Duration(TimeSpan.FromMilliseconds(300.0));

	private string aspectRatio = StringResolver.Resolve(-370831033);

	/// <summary>
	/// Series paging counter: ReloadSelectedTab reloads series only when this is above 1, and it
	/// resets the counter to 1.
	/// </summary>
	private int pageNumber = 1;

	private DispatcherTimer hideControlsTimer;

	/// <summary>
	/// Two-second Background timer that runs CheckScheduledRecordings; the constructor creates it
	/// disabled.
	/// </summary>
	private DispatcherTimer scheduleTimer;

	private readonly string playerPath;

	/// <summary>
	/// Starts from a StringResolver default. The constructor replaces it with the account's trimmed
	/// agent, after two substitutions, when that agent is non-empty.
	/// </summary>
	private readonly string userAgent = StringResolver.Resolve(-370833510);

	/// <summary>
	/// Taken from the snapshot; the constructor branches on 'P' and 'X'. It stays at '\0' when the
	/// page is built without an account.
	/// </summary>
	private readonly char sourceKind;

	private readonly bool forceUserAgent;

	private CancellationTokenSource liveLoadCts;

	/// <summary>
	/// Token for the ReplaceRange started by ReloadSelectedTab; each reload cancels and replaces
	/// it.
	/// </summary>
	private CancellationTokenSource loadCancellation;

	private CancellationTokenSource epgLoadCts;

	private MagEpgItem currentEpgItem;

	/// <summary>
	/// Full lists that ReloadSelectedTab restores into the visible collections. A tab whose list is
	/// null or empty is not reloaded.
	/// </summary>
	private IList<M3UEntry> liveEntries;

	private IList<M3UEntry> vodEntries;

	private IList<M3UEntry> seriesEntries;

	/// <summary>
	/// Collections behind the three views; the constructor ensures all three are non-null before it
	/// returns.
	/// </summary>
	private ManualObservableCollection<M3UEntry> liveItems;

	private ManualObservableCollection<M3UEntry> vodItems;

	private ManualObservableCollection<M3UEntry> seriesItems;

	private int switchState;

	private bool isShutDown;

	/// <summary>
	/// Each busy flag has its own lock object, except vodBusy, which is guarded by seriesLock.
	/// </summary>
	private readonly object snapshotLock = new object();

	private readonly object playEntryLock = new object();

	private readonly object seriesLock = new object();

	private bool fullscreenEnabled = false;

	private bool playlistVisible = false;

	private bool isPlaying = false;

	private Visibility mediaLoadedVisibility = Visibility.Collapsed;

	private bool isMuted = false;

	private double playerPosition = 0.0;

	private double playerDuration = 100.0;

	private string positionTimeText = StringResolver.Resolve(-370831019);

	private string durationTimeText = StringResolver.Resolve(-370831019);

	/// <summary>
	/// Starts from the saved volume, the same value the constructor gives the MpvPlayer.
	/// </summary>
	private double playerVolume = ConfigMng.Instance.Volume;

	private double playerFontSize = 13.667;

	private double digitalClockSize = 26.667;

	private string notificationText = string.Empty;

	private bool isBufferingFlag = false;

	/// <summary>
	/// Connection details that the constructor fills from either the snapshot or the parsed account
	/// address; they are accessed through the Get/Set pairs below.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string macAddress;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string username;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string password;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string serverAddress;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string streamScheme;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string streamHost;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string streamPort;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IRelayCommand clearSearchCommand;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private RepeatMode repeatMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private MagUserInfo userInfo;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private M3UEntry selectedEntry;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool showLogos;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool playerEventsHooked;

	/// <summary>
	/// Busy flags read and written under locks through their accessor pairs, so background tasks
	/// and the UI thread see consistent values.
	/// </summary>
	private bool snapshotBusy;

	private bool vodBusy;

	private bool playEntryBusy;

	/// <summary>
	/// Concrete views behind the ICollectionView properties. The setters cast, so assigning a view
	/// that is not a ListCollectionView throws InvalidCastException.
	/// </summary>
	private ListCollectionView liveCollectionView;

	private ListCollectionView vodCollectionView;

	private ListCollectionView seriesCollectionView;

	private string filterText;

	private bool isDragging = false;

	private MagEpgItem epgNotificationItem;

	private ObservableCollection<MagEpgItem> epgItems;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PropertyChangedEventHandler propertyChangedHandler;

	/// <summary>
	/// Named elements from the page markup, assigned when InitializeComponent connects the page;
	/// they are null before that call.
	/// </summary>
	internal PlayerPage RootPage;

	internal Grid RootGrid;

	internal VideoView VideoView;

	/// <summary>
	/// Declared with new, so it hides FrameworkElement.ContextMenu with the named menu element.
	/// </summary>
	internal new ContextMenu ContextMenu;

	internal MenuItem RefreshMenuItem;

	internal MenuItem AspectMenu;

	internal MenuItem OpenMenuItem;

	internal MenuItem RecordMenuItem;

	internal MenuItem ScheduleMenuItem;

	internal MenuItem MuteMenuItem;

	internal MenuItem RemoveMenuItem;

	internal MenuItem MoveUpMenuItem;

	internal MenuItem InfoMenuItem;

	internal Grid ChannelsGrid;

	internal Grid DetailsGrid;

	internal Image LogoImage;

	internal TextBlock TitleText;

	internal Button BackButton;

	internal Border OverlayBorder;

	internal Path BackIconPath;

	internal Grid ControlsGrid;

	internal Button SearchButton;

	internal TextBlock EmptyText;

	internal TextBlock AccountNameText;

	internal Button RefreshButton;

	internal Path RefreshIconPath;

	internal TabItem LiveTab;

	internal Button LiveEmptyButton;

	internal DataGrid ChannelGrid;

	internal DataGridTemplateColumn LiveColumn;

	internal TabItem VodTab;

	internal Button VodEmptyButton;

	internal DataGrid MovieGrid;

	internal DataGridTemplateColumn VodColumn;

	internal TabItem SeriesTab;

	internal Button SeriesEmptyButton;

	internal DataGrid SeriesGrid;

	internal DataGridTemplateColumn SeriesColumn;

	internal LoadingIndicator LoadingIndicator;

	internal TextBlock NotificationText;

	internal Grid BottomBar;

	internal Slider PositionSlider;

	internal Slider VolumeSlider;

	internal Button ToggleButton;

	internal StackPanel ButtonPanel;

	internal Button PreviousButton;

	internal Button NextButton;

	internal Button RewindButton;

	internal Button ForwardButton;

	internal Button FullscreenButton;

	internal Path FullscreenIconPath;

	internal Button MuteButton;

	internal Path MuteIconPath;

	internal Button PlaylistButton;

	internal Popup SettingsPopup;

	internal Slider BrightnessSlider;

	internal Slider BrightnessSlider2;

	internal Slider SaturationSlider;

	internal Slider HueSlider;

	internal Button AspectButton;

	internal Button SubtitleButton;

	internal Grid OverlayGrid;

	internal belreren.Controls.Clock.DigitalClock DigitalClock;

	internal belreren.Controls.Notification.PlayerNotifications Notifications;

	internal belreren.Controls.Notification.KeyboardControl KeyboardControl;

	internal belreren.Controls.Epg.GuideChannelView GuideChannelView;

	internal belreren.Controls.Epg.GuideView GuideView;

	internal belreren.Controls.Schedule.RecordingSchedule RecordingSchedule;

	internal SubtitleSearchView InfoOverlay;

	internal LoadingIndicator SecondaryLoader;

	internal Grid PageHost;

	private bool contentLoaded;

	/// <summary>
	/// Exposes the RelayCommand over ClearFilter that the constructor builds.
	/// </summary>
	public IRelayCommand SearchBoxClearCommand => clearSearchCommand;

	public ICollectionView LiveSourceCollectionView
	{
		get
		{
			return liveCollectionView;
		}
		set
		{
			liveCollectionView = (ListCollectionView)value;
			RaisePropertyChanged(StringResolver.Resolve(-370830911));
		}
	}

	public ICollectionView VodSourceCollectionView
	{
		get
		{
			return vodCollectionView;
		}
		set
		{
			vodCollectionView = (ListCollectionView)value;
			RaisePropertyChanged(StringResolver.Resolve(-370830880));
		}
	}

	public ICollectionView SeriesSourceCollectionView
	{
		get
		{
			return seriesCollectionView;
		}
		set
		{
			seriesCollectionView = (ListCollectionView)value;
			RaisePropertyChanged(StringResolver.Resolve(-370831346));
		}
	}

	/// <summary>
	/// Changes only the selected tab's view, checking Live first, then VOD, and otherwise Series.
	/// Null or empty text removes that view's filter; any other text installs that tab's own title
	/// predicate. Views on unselected tabs keep whatever filter they already had.
	/// </summary>
	public string FilterText
	{
		get
		{
			return filterText;
		}
		set
		{
			filterText = value;
			bool isSelected = LiveTab.IsSelected;
			if (filterText.IsNullOrEmpty())
			{
				if (isSelected)
				{
					LiveSourceCollectionView.Filter = null;
				}
				else
				{
					// Reuses the local for the VOD check; Series is the fallback when neither Live
					// nor VOD is selected.
					isSelected = VodTab.IsSelected;
					if (isSelected)
					{
						VodSourceCollectionView.Filter = null;
					}
					else
					{
						SeriesSourceCollectionView.Filter = null;
					}
				}
			}
			else if (isSelected)
			{
				LiveSourceCollectionView.Filter = MatchTitleFilterPrimary;
			}
			else
			{
				isSelected = VodTab.IsSelected;
				if (isSelected)
				{
					VodSourceCollectionView.Filter = MatchTitleFilterSecondary;
				}
				else
				{
					SeriesSourceCollectionView.Filter = MatchTitleFilterTertiary;
				}
			}
			RaisePropertyChanged(StringResolver.Resolve(-370831313));
		}
	}

	public bool ToggleFullscreenState
	{
		get
		{
			return fullscreenEnabled;
		}
		set
		{
			fullscreenEnabled = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831312));
		}
	}

	public bool TogglePlaylist
	{
		get
		{
			return playlistVisible;
		}
		set
		{
			playlistVisible = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831268));
		}
	}

	public bool ToggleIsPlaying
	{
		get
		{
			return isPlaying;
		}
		set
		{
			isPlaying = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831263));
		}
	}

	public Visibility MediaLoadedVisibility
	{
		get
		{
			return mediaLoadedVisibility;
		}
		set
		{
			mediaLoadedVisibility = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831241));
		}
	}

	public bool ToggleIsMuted
	{
		get
		{
			return isMuted;
		}
		set
		{
			isMuted = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831213));
		}
	}

	public double PositionPlayer
	{
		get
		{
			return playerPosition;
		}
		set
		{
			playerPosition = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831193));
		}
	}

	public double DurationPlayer
	{
		get
		{
			return playerDuration;
		}
		set
		{
			playerDuration = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831156));
		}
	}

	public string PositionTime
	{
		get
		{
			return positionTimeText;
		}
		set
		{
			positionTimeText = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831151));
		}
	}

	public string DurationTime
	{
		get
		{
			return durationTimeText;
		}
		set
		{
			durationTimeText = value;
			RaisePropertyChanged(StringResolver.Resolve(-370831132));
		}
	}

	/// <summary>
	/// Clamps to 0–100 before use: 103 becomes 100 and -4 becomes 0. The clamped value is truncated
	/// to int for the player and the message but saved unrounded to ConfigMng. Player must exist;
	/// the constructor creates it or throws.
	/// </summary>
	public double VolumePlayer
	{
		get
		{
			return playerVolume;
		}
		set
		{
			playerVolume = value;
			if (playerVolume < 0.0)
			{
				playerVolume = 0.0;
			}
			else if (playerVolume > 100.0)
			{
				playerVolume = 100.0;
			}
			Player.Volume = (int)playerVolume;
			NotificationMessage = string.Format(StringResolver.Resolve(-370831113), (int)playerVolume);
			ConfigMng.Instance.Volume = playerVolume;
			RaisePropertyChanged(StringResolver.Resolve(-370830566));
		}
	}

	/// <summary>
	/// Values below 8 fall back to 12.667, not to 8; for example, 6 stores and saves 12.667.
	/// Accepted values are persisted to ConfigMng.
	/// </summary>
	public double PlayerFont
	{
		get
		{
			return playerFontSize;
		}
		set
		{
			playerFontSize = value;
			if (playerFontSize < 8.0)
			{
				playerFontSize = 12.667;
			}
			ConfigMng.Instance.PlayerFontSize = playerFontSize;
			RaisePropertyChanged(StringResolver.Resolve(-370830547));
		}
	}

	/// <summary>
	/// Values below 8 fall back to 26.667, the field's starting value; the result is saved to
	/// ConfigMng.
	/// </summary>
	public double DigitalClockFontSize
	{
		get
		{
			return digitalClockSize;
		}
		set
		{
			digitalClockSize = value;
			if (digitalClockSize < 8.0)
			{
				digitalClockSize = 26.667;
			}
			ConfigMng.Instance.DigitalClockFontSize = digitalClockSize;
			RaisePropertyChanged(StringResolver.Resolve(-370828480));
		}
	}

	/// <summary>
	/// Stores the text and hands ShowNotificationBanner to DispatcherHelper.CheckBeginInvokeOnUI
	/// instead of raising PropertyChanged.
	/// </summary>
	public string NotificationMessage
	{
		get
		{
			return notificationText;
		}
		set
		{
			notificationText = value;
			DispatcherHelper.CheckBeginInvokeOnUI(ShowNotificationBanner);
		}
	}

	/// <summary>
	/// Wraps the item and this page in an EpgItemContext and queues its ShowNotification. When
	/// ConfigMng's IsOsd is false, the item is dropped.
	/// </summary>
	public MagEpgItem EpgNotification
	{
		get
		{
			return epgNotificationItem;
		}
		set
		{
			EpgItemContext context = new EpgItemContext();
			context.Item = value;
			context.Owner = this;
			if (!ConfigMng.Instance.IsOsd)
			{
				return;
			}
			DispatcherHelper.CheckBeginInvokeOnUI(context.ShowNotification);
		}
	}

	public ObservableCollection<MagEpgItem> EpgListItems
	{
		get
		{
			return epgItems;
		}
		set
		{
			epgItems = value;
			RaisePropertyChanged(StringResolver.Resolve(-370830530));
		}
	}

	public bool IsBuffering
	{
		get
		{
			return isBufferingFlag;
		}
		set
		{
			isBufferingFlag = value;
			RaisePropertyChanged(StringResolver.Resolve(-370830527));
		}
	}

	/// <summary>
	/// InitializeComponent must run first, because every hookup and visibility change below uses
	/// named elements that it assigns.
	/// </summary>
	public PlayerPage(Account account, PlaylistSnapshot source)
	{
		InitializeComponent();
		RecordingSchedule.OkRecClick += ApplyRecordingSchedule;
		RecordingSchedule.CancelRecClick += CancelScheduledRecording;
		GuideChannelView.CancelEpgClick += HideGuideChannelPanel;
		InfoOverlay.CancelSubDownloaderClick += HideInfoOverlay;
		InfoOverlay.DownloadFinished += LoadDownloadedSubtitle;
		KeyboardControl.CloseClick += HideKeyboardPanel;
		// Assigned through the properties so the below-8 fallbacks apply and the values are
		// written back to ConfigMng.
		PlayerFont = ConfigMng.Instance.PlayerFontSize;
		DigitalClockFontSize = ConfigMng.Instance.DigitalClockFontSize;
		SetShowLogos(ConfigMng.Instance.IsLogo);
		if (account != null)
		{
			string address = account.Address.SafeTrim();
			SetMacAddress(account.Mac.SafeTrim());
			SetServerAddress(source.GetDescription().SafeTrim());
			// A snapshot with a non-empty EPG URL supplies the credentials and host itself; the
			// scheme comes from StringResolver, and the port is the snapshot's logo value as text.
			if (source.GetEpgUrl().Any())
			{
				SetUsername(source.GetUserInfo().username.SafeTrim());
				SetPassword(source.GetUserInfo().password.SafeTrim());
				SetStreamScheme(StringResolver.Resolve(-370831004));
				SetStreamHost(source.GetUrl());
				SetStreamPort(source.GetLogo().ToString());
			}
			else
			{
				// Otherwise scheme, host and port come from parsing the account address, which
				// must be absolute or the Uri constructor throws. With no explicit port, Uri.Port
				// gives the scheme default, such as 80 for http.
				Uri uri = new Uri(address);
				SetUsername(account.Username.SafeTrim());
				SetPassword(account.Password.SafeTrim());
				SetStreamScheme(uri.Scheme);
				SetStreamHost(uri.Host);
				SetStreamPort(uri.Port.ToString());
			}
			// An empty agent keeps the default and disables forcing. A non-empty one takes the
			// account's force flag, and both substitutions map to the same replacement text.
			string agent = account.UserAgent.SafeTrim();
			if (agent.Any())
			{
				forceUserAgent = account.ForceUserAgent;
				userAgent = agent.Replace(StringResolver.Resolve(-370825927), StringResolver.Resolve(-370825934)).Replace(StringResolver.Resolve(-370825910), StringResolver.Resolve(-370825934));
			}
			else
			{
				forceUserAgent = false;
			}
			SetUserInfo(source.GetUserInfo());
			sourceKind = source.GetKind();
			// A purely numeric expiry is read as a Unix timestamp and rewritten as text on the
			// object taken from the snapshot. Zero, or any non-digit value, is left unchanged.
			if (GetUserInfo() != null && GetUserInfo().exp_date.IsDigit())
			{
				long num = GetUserInfo().exp_date.ParseLong();
				if (num > 0)
				{
					GetUserInfo().exp_date = num.UnixTimeStampToString();
				}
			}
			// Kind 'P' uses the snapshot's item list directly as the live collection, so it must
			// be a List<M3UEntry> or the cast throws. This kind hides the VOD and series tabs, all
			// empty-state buttons and Back. Refresh is Hidden, so it keeps its layout space, and
			// logos are turned off.
			if (source.GetKind() == 'P')
			{
				liveItems = new ManualObservableCollection<M3UEntry>((List<M3UEntry>)source.GetItems());
				LiveSourceCollectionView = new ListCollectionView(liveItems);
				VodTab.Visibility = Visibility.Collapsed;
				SeriesTab.Visibility = Visibility.Collapsed;
				LiveEmptyButton.Visibility = Visibility.Collapsed;
				VodEmptyButton.Visibility = Visibility.Collapsed;
				SeriesEmptyButton.Visibility = Visibility.Collapsed;
				BackButton.Visibility = Visibility.Collapsed;
				RefreshButton.Visibility = Visibility.Hidden;
				SetShowLogos(false);
			}
			else if (source.GetKind() == 'X')
			{
				// Items, groups and tags feed the live, VOD and series lists. When a source is
				// null or empty, its tab or empty-state button is hidden; the Live tab itself
				// always stays.
				if (source.GetItems() != null && source.GetItems().Count > 0)
				{
					LoadLiveEntries(source.GetItems());
				}
				else
				{
					LiveEmptyButton.Visibility = Visibility.Collapsed;
				}
				if (source.GetGroups() != null && source.GetGroups().Count > 0)
				{
					LoadVodEntries(source.GetGroups());
				}
				else
				{
					VodTab.Visibility = Visibility.Collapsed;
					VodEmptyButton.Visibility = Visibility.Collapsed;
				}
				if (source.GetTags() != null && source.GetTags().Count > 0)
				{
					LoadSeriesEntries(source.GetTags());
				}
				else
				{
					SeriesTab.Visibility = Visibility.Collapsed;
					SeriesEmptyButton.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				if (source.GetItems() != null && source.GetItems().Count > 0)
				{
					LoadLiveEntries(source.GetItems());
				}
				else
				{
					LiveEmptyButton.Visibility = Visibility.Collapsed;
				}
				if (source.GetGroups() != null && source.GetGroups().Count > 0)
				{
					LoadVodEntries(source.GetGroups());
				}
				else
				{
					VodTab.Visibility = Visibility.Collapsed;
					VodEmptyButton.Visibility = Visibility.Collapsed;
				}
				if (source.GetTags() != null && source.GetTags().Count > 0)
				{
					LoadSeriesEntries(source.GetTags());
				}
				else
				{
					SeriesTab.Visibility = Visibility.Collapsed;
					SeriesEmptyButton.Visibility = Visibility.Collapsed;
				}
				// Same loading as 'X', except Refresh is also made visible.
				RefreshButton.Visibility = Visibility.Visible;
			}
			AccountNameText.Text = account.Name;
		}
		else
		{
			// Without an account there is nothing to browse, so account, refresh and tab controls
			// are hidden and logos and user-agent forcing are off.
			EmptyText.Visibility = Visibility.Collapsed;
			AccountNameText.Visibility = Visibility.Collapsed;
			RefreshButton.Visibility = Visibility.Collapsed;
			LiveEmptyButton.Visibility = Visibility.Collapsed;
			VodTab.Visibility = Visibility.Collapsed;
			SeriesTab.Visibility = Visibility.Collapsed;
			SeriesEmptyButton.Visibility = Visibility.Collapsed;
			BackButton.Visibility = Visibility.Collapsed;
			VodEmptyButton.Visibility = Visibility.Collapsed;
			SetShowLogos(false);
			forceUserAgent = false;
		}
		switchState = 2;
		clearSearchCommand = new RelayCommand(ClearFilter);
		// These entry actions start disabled.
		RemoveMenuItem.IsEnabled = false;
		ScheduleMenuItem.IsEnabled = false;
		MoveUpMenuItem.IsEnabled = false;
		InfoMenuItem.IsEnabled = false;
		// Any list not filled above gets an empty collection and view here, so later code can rely
		// on all three being present.
		if (liveItems == null)
		{
			liveItems = new ManualObservableCollection<M3UEntry>();
			LiveSourceCollectionView = new ListCollectionView(liveItems);
		}
		if (vodItems == null)
		{
			vodItems = new ManualObservableCollection<M3UEntry>();
			VodSourceCollectionView = new ListCollectionView(vodItems);
		}
		if (seriesItems == null)
		{
			seriesItems = new ManualObservableCollection<M3UEntry>();
			SeriesSourceCollectionView = new ListCollectionView(seriesItems);
		}
		playerPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResolver.Resolve(-370830977));
		if (File.Exists(playerPath))
		{
			MpvPlayer mpvPlayer = new MpvPlayer(playerPath);
			mpvPlayer.Loop = false;
			mpvPlayer.Volume = (int)ConfigMng.Instance.Volume;
			mpvPlayer.AutoPlay = true;
			mpvPlayer.KeepOpen = libmpv.Player.Keepopen.KeepOpen.Yes;
			Player = mpvPlayer;
			// All three timers start disabled at Background priority.
			positionTimer = new DispatcherTimer(DispatcherPriority.Background)
			{
				Interval = TimeSpan.FromMilliseconds(500.0),
				IsEnabled = false
			};
			positionTimer.Tick += OnPositionTimerTick;
			scheduleTimer = new DispatcherTimer(DispatcherPriority.Background)
			{
				Interval = TimeSpan.FromSeconds(2.0),
				IsEnabled = false
			};
			scheduleTimer.Tick += CheckScheduledRecordings;
			mediaInfoTimer = new DispatcherTimer(DispatcherPriority.Background)
			{
				Interval = TimeSpan.FromSeconds(1.0),
				IsEnabled = false
			};
			mediaInfoTimer.Tick += OnMediaInfoTimerTick;
		}
		else
		{
			// Without the player file the page cannot play, so construction fails with
			// MpvPlayerException.
			throw new MpvPlayerException(StringResolver.Resolve(-370830973));
		}
	}

	private string GetMacAddress()
	{
		return macAddress;
	}

	private void SetMacAddress(string value)
	{
		macAddress = value;
	}

	private string GetUsername()
	{
		return username;
	}

	private void SetUsername(string value)
	{
		username = value;
	}

	private string GetPassword()
	{
		return password;
	}

	private void SetPassword(string value)
	{
		password = value;
	}

	private string GetServerAddress()
	{
		return serverAddress;
	}

	private void SetServerAddress(string value)
	{
		serverAddress = value;
	}

	private string GetStreamScheme()
	{
		return streamScheme;
	}

	private void SetStreamScheme(string value)
	{
		streamScheme = value;
	}

	private string GetStreamHost()
	{
		return streamHost;
	}

	private void SetStreamHost(string value)
	{
		streamHost = value;
	}

	private string GetStreamPort()
	{
		return streamPort;
	}

	private void SetStreamPort(string value)
	{
		streamPort = value;
	}

	private RepeatMode GetRepeatMode()
	{
		return repeatMode;
	}

	private void SetRepeatMode(RepeatMode value)
	{
		repeatMode = value;
	}

	private MagUserInfo GetUserInfo()
	{
		return userInfo;
	}

	private void SetUserInfo(MagUserInfo value)
	{
		userInfo = value;
	}

	private M3UEntry GetSelectedEntry()
	{
		return selectedEntry;
	}

	private void SetSelectedEntry(M3UEntry value)
	{
		selectedEntry = value;
	}

	private bool GetShowLogos()
	{
		return showLogos;
	}

	private void SetShowLogos(bool value)
	{
		showLogos = value;
	}

	private bool GetPlayerEventsHooked()
	{
		return playerEventsHooked;
	}

	private void SetPlayerEventsHooked(bool value)
	{
		playerEventsHooked = value;
	}

	private bool GetSnapshotBusy()
	{
		lock (snapshotLock)
		{
			return snapshotBusy;
		}
	}

	private void SetSnapshotBusy(bool value)
	{
		lock (snapshotLock)
		{
			snapshotBusy = value;
		}
	}

	private bool GetVodBusy()
	{
		lock (seriesLock)
		{
			return vodBusy;
		}
	}

	private void SetVodBusy(bool value)
	{
		lock (seriesLock)
		{
			vodBusy = value;
		}
	}

	private bool GetPlayEntryBusy()
	{
		lock (playEntryLock)
		{
			return playEntryBusy;
		}
	}

	private void SetPlayEntryBusy(bool value)
	{
		lock (playEntryLock)
		{
			playEntryBusy = value;
		}
	}

	/// <summary>
	/// Creates the live collection and view on first use, otherwise clears it, then fills it from
	/// the given categories on a thread-pool task through CategoryHostContext. The clear happens on
	/// the caller's thread before the task starts, so the task begins from an empty list.
	/// </summary>
	public void LoadLiveEntries(IList collection)
	{
		CategoryHostContext s = new CategoryHostContext();
		s.Page = this;
		s.Categories = collection;
		if (liveItems == null)
		{
			liveItems = new ManualObservableCollection<M3UEntry>();
			LiveSourceCollectionView = new ListCollectionView(liveItems);
		}
		else
		{
			liveItems.Clear();
		}
		Task.Run(s.LoadCategoriesAsync);
	}

	/// <summary>
	/// Same pattern as LoadLiveEntries for the VOD list, using CategoryLoadContext.
	/// </summary>
	public void LoadVodEntries(IList collection)
	{
		CategoryLoadContext s = new CategoryLoadContext();
		s.Page = this;
		s.Categories = collection;
		if (vodItems == null)
		{
			vodItems = new ManualObservableCollection<M3UEntry>();
			VodSourceCollectionView = new ListCollectionView(vodItems);
		}
		else
		{
			vodItems.Clear();
		}
		Task.Run(s.LoadCategoriesAsync);
	}

	/// <summary>
	/// Same pattern for the series list, using CategoryListLoader; its input goes into Items rather
	/// than Categories.
	/// </summary>
	public void LoadSeriesEntries(IList collection)
	{
		CategoryListLoader s = new CategoryListLoader();
		s.Page = this;
		s.Items = collection;
		if (seriesItems == null)
		{
			seriesItems = new ManualObservableCollection<M3UEntry>();
			SeriesSourceCollectionView = new ListCollectionView(seriesItems);
		}
		else
		{
			seriesItems.Clear();
		}
		Task.Run(s.LoadCategoriesAsync);
	}

	/// <summary>
	/// FindResource throws when the key is missing, and the cast throws when the resource has
	/// another type.
	/// </summary>
	private T GetResource<T>(string key)
	{
		return (T)FindResource(key);
	}

	/// <summary>
	/// Starts an async-void routine that carries the page, sender and args. The handler returns at
	/// the routine's first await, and exceptions from the routine do not reach the caller.
	/// </summary>
	[AsyncStateMachine(typeof(VideoViewLoadedStateMachine))]
	[DebuggerStepThrough]
	private void OnVideoViewLoaded(object sender, RoutedEventArgs e)
	{
		VideoViewLoadedStateMachine stateMachine = new VideoViewLoadedStateMachine();
		stateMachine.Builder = AsyncVoidMethodBuilder.Create();
		stateMachine.Page = this;
		stateMachine.Context = sender;
		stateMachine.RoutedArgs = e;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
	}

	/// <summary>
	/// Steps the volume by 5 per wheel event in the delta's direction, ignoring its size: at 98,
	/// one notch up gives 103, which VolumePlayer clamps to 100. Skipped while the pointer is over
	/// the controls, info overlay, keyboard or guide panels.
	/// </summary>
	private void OnVolumeWheel(object sender, MouseWheelDeltaEventArgs e)
	{
		if (!ControlsGrid.IsMouseOver && !InfoOverlay.IsMouseOver && !KeyboardControl.IsMouseOver && !GuideChannelView.IsMouseOver)
		{
			VolumePlayer = ((e.Delta > 0) ? (VolumePlayer + 5.0) : (VolumePlayer - 5.0));
		}
	}

	/// <summary>
	/// Places the page in a new Frame spanning two rows, starting at opacity 0, adds it on top of
	/// PageHost's children and begins the storyboard resource on it. DismissTopPage later removes
	/// the most recently added frame.
	/// </summary>
	public void ShowPage(Page page)
	{
		Frame frame = new Frame();
		Grid.SetRowSpan(frame, 2);
		frame.Opacity = 0.0;
		frame.Content = page;
		Storyboard storyboard = GetResource<Storyboard>(StringResolver.Resolve(-370835332));
		PageHost.Visibility = Visibility.Visible;
		PageHost.Children.Add(frame);
		storyboard.Begin(frame);
	}

	/// <summary>
	/// Begins a clone of the dismiss storyboard on the last child; the clone carries the Completed
	/// handler, leaving the shared resource untouched. PageDismisser.RemoveTarget runs when the
	/// clone finishes. Focus returns to RootPage even when PageHost is empty, and any exception,
	/// such as a missing resource, is swallowed.
	/// </summary>
	public void DismissTopPage()
	{
		try
		{
			if (PageHost.Children.Count > 0)
			{
				PageDismisser dismisser = new PageDismisser();
				dismisser.Page = this;
				dismisser.Target = PageHost.Children[PageHost.Children.Count - 1] as FrameworkElement;
				if (dismisser.Target != null)
				{
					Storyboard storyboard = GetResource<Storyboard>(StringResolver.Resolve(-370835231));
					Storyboard storyboard2 = storyboard.Clone();
					storyboard2.Completed += dismisser.RemoveTarget;
					storyboard2.Begin(dismisser.Target);
				}
			}
			RootPage.Focus();
		}
		catch
		{
		}
	}

	private void RemoveOverlay(UIElement control)
	{
		PageHost.Children.Remove(control);
		// Collapses PageHost once its last child is gone, undoing the Visible that ShowPage sets.
		if (PageHost.Children.Count == 0)
			PageHost.Visibility = Visibility.Collapsed;
		RootPage.Focus();
	}

	private void OnDragOver(object sender, DragEventArgs e)
	{
		// Shows a copy cursor only for file-list drags.
		e.Effects = ((!e.Data.GetDataPresent(DataFormats.FileDrop)) ? DragDropEffects.None : DragDropEffects.Copy);
	}

	private void OnDrop(object sender, DragEventArgs e)
	{
		e.Handled = true;
		// Ignored when no player exists or the dropped data is not a file list.
		if (Player != null && e.Data.GetDataPresent(DataFormats.FileDrop) && e.Data.GetData(DataFormats.FileDrop) is string[] files)
		{
			LoadDroppedFiles(files);
		}
	}

	private void LoadDroppedFiles(string[] files)
	{
		if (files != null && files.Length != 0)
		{
			// Passes each path to LoadMedia along with liveItems.Count + 1; with 10 live entries,
			// that value is 11.
			files.ForEachEnumerable(LoadMedia, liveItems.Count + 1);
		}
	}

	/// <summary>
	/// Restores the selected tab's full list. It cancels any running reload, clears the filter,
	/// collapses that tab's column and refills the collection from the stored entries under a fresh
	/// token.
	/// </summary>
	private void ReloadSelectedTab(object sender, RoutedEventArgs e)
	{
		// The previous ReplaceRange is cancelled before a new token is made, so it stops filling a
		// collection that is about to be cleared.
		if (loadCancellation != null && !loadCancellation.IsCancellationRequested)
		{
			loadCancellation.Cancel();
			loadCancellation = null;
		}
		// Clearing the filter first stops the refilled list from appearing filtered by stale text.
		if (FilterText.Any())
		{
			ClearFilter();
		}
		if (LiveTab.IsSelected)
		{
			if (liveEntries != null && liveEntries.Count > 0)
			{
				LiveColumn.Visibility = Visibility.Collapsed;
				loadCancellation = new CancellationTokenSource();
				liveItems.Clear();
				liveItems.ReplaceRange(liveEntries, loadCancellation.Token);
			}
		}
		else if (VodTab.IsSelected)
		{
			if (vodEntries != null && vodEntries.Count > 0)
			{
				VodColumn.Visibility = Visibility.Collapsed;
				loadCancellation = new CancellationTokenSource();
				vodItems.Clear();
				vodItems.ReplaceRange(vodEntries, loadCancellation.Token);
			}
		}
		else if (SeriesTab.IsSelected && pageNumber > 1 && seriesEntries != null && seriesEntries.Count > 0)
		{
			SeriesColumn.Visibility = Visibility.Collapsed;
			pageNumber = 1;
			loadCancellation = new CancellationTokenSource();
			seriesItems.Clear();
			seriesItems.ReplaceRange(seriesEntries, loadCancellation.Token);
		}
	}
}
