/*
 * Lets the user search a subtitle service by text and language, list the results and pass finished
 * downloads and cancel clicks up the visual tree as bubbling routed events. A search command calls
 * StartSearch, which runs SearchSubtitles on the thread pool. SearchSubtitles clears the list on
 * the UI thread, gets entries from FetchSubtitlesAsync and adds them back on the UI thread,
 * reporting progress and errors through StatusText. Each entry gets RaiseDownloadFinished as its
 * callback, so its downloads surface as DownloadFinished events. The bindable properties raise
 * PropertyChanged so the view's bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.OpenSubtitles.Models;
using libmpv.OpenSubtitles;
using belreren.Classes;
using belreren.Controls.Subtitles;
using belreren.Helpers;

namespace Playback
{
	public sealed partial class SubtitleSearchView : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Bubbles up from this control, so any ancestor element can react to the cancel area being
		/// clicked without holding a reference to the view.
		/// </summary>
		public static readonly RoutedEvent CancelSubDownloaderClickEvent = EventManager.RegisterRoutedEvent(StringResolver.Resolve(-370820289), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SubtitleSearchView));

		/// <summary>
		/// Bubbling event carrying the path of a downloaded subtitle; it is raised through
		/// RaiseDownloadFinished, which every SubtitleEntry built by FetchSubtitlesAsync holds as
		/// its callback.
		/// </summary>
		public static readonly RoutedEvent DownloadFinishedEvent = EventManager.RegisterRoutedEvent(StringResolver.Resolve(-370820258), RoutingStrategy.Bubble, typeof(DownloadedSubEventHandler), typeof(SubtitleSearchView));

		private string statusText;

		private string subSearchText = string.Empty;

		/// <summary>
		/// Replaced only through SubtitleList so bindings are notified; the constructor sets it, so
		/// ClearSubtitleList and the cancel handler rely on it not being null.
		/// </summary>
		private ManualObservableCollection<SubtitleEntry> subtitleList;

		/// <summary>
		/// Choices for the language picker; FetchSubtitlesAsync treats one code specially, the same
		/// resolved string the first entry is built from, and sends the extension's Empty value in
		/// its place.
		/// </summary>
		private ObservableCollection<SubtitleLanguage> allLanguages = new ObservableCollection<SubtitleLanguage>
		{
			new SubtitleLanguage(StringResolver.Resolve(-370819828), StringResolver.Resolve(-370819834)),
			new SubtitleLanguage(StringResolver.Resolve(-370819824), StringResolver.Resolve(-370819798)),
			new SubtitleLanguage(StringResolver.Resolve(-370819783), StringResolver.Resolve(-370819789)),
			new SubtitleLanguage(StringResolver.Resolve(-370819776), StringResolver.Resolve(-370819750)),
			new SubtitleLanguage(StringResolver.Resolve(-370819735), StringResolver.Resolve(-370819741)),
			new SubtitleLanguage(StringResolver.Resolve(-370819728), StringResolver.Resolve(-370819702)),
			new SubtitleLanguage(StringResolver.Resolve(-370819688), StringResolver.Resolve(-370819694)),
			new SubtitleLanguage(StringResolver.Resolve(-370819680), StringResolver.Resolve(-370819654)),
			new SubtitleLanguage(StringResolver.Resolve(-370819657), StringResolver.Resolve(-370819647)),
			new SubtitleLanguage(StringResolver.Resolve(-370819631), StringResolver.Resolve(-370819605)),
			new SubtitleLanguage(StringResolver.Resolve(-370819591), StringResolver.Resolve(-370819597)),
			new SubtitleLanguage(StringResolver.Resolve(-370820095), StringResolver.Resolve(-370820069)),
			new SubtitleLanguage(StringResolver.Resolve(-370820055), StringResolver.Resolve(-370820061)),
			new SubtitleLanguage(StringResolver.Resolve(-370820046), StringResolver.Resolve(-370820020)),
			new SubtitleLanguage(StringResolver.Resolve(-370820008), StringResolver.Resolve(-370820014)),
			new SubtitleLanguage(StringResolver.Resolve(-370819985), StringResolver.Resolve(-370819975)),
			new SubtitleLanguage(StringResolver.Resolve(-370819979), StringResolver.Resolve(-370819953)),
			new SubtitleLanguage(StringResolver.Resolve(-370819939), StringResolver.Resolve(-370819945)),
			new SubtitleLanguage(StringResolver.Resolve(-370819929), StringResolver.Resolve(-370819919)),
			new SubtitleLanguage(StringResolver.Resolve(-370819904), StringResolver.Resolve(-370819878)),
			new SubtitleLanguage(StringResolver.Resolve(-370819864), StringResolver.Resolve(-370819870)),
			new SubtitleLanguage(StringResolver.Resolve(-370819841), StringResolver.Resolve(-370819319)),
			new SubtitleLanguage(StringResolver.Resolve(-370819304), StringResolver.Resolve(-370819310)),
			new SubtitleLanguage(StringResolver.Resolve(-370819295), StringResolver.Resolve(-370819269)),
			new SubtitleLanguage(StringResolver.Resolve(-370819256), StringResolver.Resolve(-370819262)),
			new SubtitleLanguage(StringResolver.Resolve(-370819234), StringResolver.Resolve(-370819224)),
			new SubtitleLanguage(StringResolver.Resolve(-370819227), StringResolver.Resolve(-370819201)),
			new SubtitleLanguage(StringResolver.Resolve(-370819189), StringResolver.Resolve(-370819195)),
			new SubtitleLanguage(StringResolver.Resolve(-370819179), StringResolver.Resolve(-370819153)),
			new SubtitleLanguage(StringResolver.Resolve(-370819137), StringResolver.Resolve(-370819127)),
			new SubtitleLanguage(StringResolver.Resolve(-370819110), StringResolver.Resolve(-370819116)),
			new SubtitleLanguage(StringResolver.Resolve(-370819102), StringResolver.Resolve(-370819076)),
			new SubtitleLanguage(StringResolver.Resolve(-370819573), StringResolver.Resolve(-370819579)),
			new SubtitleLanguage(StringResolver.Resolve(-370819566), StringResolver.Resolve(-370819540)),
			new SubtitleLanguage(StringResolver.Resolve(-370819528), StringResolver.Resolve(-370819534)),
			new SubtitleLanguage(StringResolver.Resolve(-370819505), StringResolver.Resolve(-370819495)),
			new SubtitleLanguage(StringResolver.Resolve(-370819497), StringResolver.Resolve(-370819487)),
			new SubtitleLanguage(StringResolver.Resolve(-370819470), StringResolver.Resolve(-370819444)),
			new SubtitleLanguage(StringResolver.Resolve(-370819440), StringResolver.Resolve(-370819414)),
			new SubtitleLanguage(StringResolver.Resolve(-370819397), StringResolver.Resolve(-370819403)),
			new SubtitleLanguage(StringResolver.Resolve(-370819391), StringResolver.Resolve(-370819365)),
			new SubtitleLanguage(StringResolver.Resolve(-370819349), StringResolver.Resolve(-370819355)),
			new SubtitleLanguage(StringResolver.Resolve(-370819339), StringResolver.Resolve(-370820849)),
			new SubtitleLanguage(StringResolver.Resolve(-370820833), StringResolver.Resolve(-370820823)),
			new SubtitleLanguage(StringResolver.Resolve(-370820825), StringResolver.Resolve(-370820815)),
			new SubtitleLanguage(StringResolver.Resolve(-370820785), StringResolver.Resolve(-370820775)),
			new SubtitleLanguage(StringResolver.Resolve(-370820778), StringResolver.Resolve(-370820768)),
			new SubtitleLanguage(StringResolver.Resolve(-370820751), StringResolver.Resolve(-370820725)),
			new SubtitleLanguage(StringResolver.Resolve(-370820714), StringResolver.Resolve(-370820704)),
			new SubtitleLanguage(StringResolver.Resolve(-370820673), StringResolver.Resolve(-370820663)),
			new SubtitleLanguage(StringResolver.Resolve(-370820665), StringResolver.Resolve(-370820655)),
			new SubtitleLanguage(StringResolver.Resolve(-370820625), StringResolver.Resolve(-370820615)),
			new SubtitleLanguage(StringResolver.Resolve(-370821111), StringResolver.Resolve(-370821117)),
			new SubtitleLanguage(StringResolver.Resolve(-370821104), StringResolver.Resolve(-370821078)),
			new SubtitleLanguage(StringResolver.Resolve(-370821062), StringResolver.Resolve(-370821068)),
			new SubtitleLanguage(StringResolver.Resolve(-370821054), StringResolver.Resolve(-370821028)),
			new SubtitleLanguage(StringResolver.Resolve(-370821014), StringResolver.Resolve(-370821020)),
			new SubtitleLanguage(StringResolver.Resolve(-370821006), StringResolver.Resolve(-370820980)),
			new SubtitleLanguage(StringResolver.Resolve(-370820967), StringResolver.Resolve(-370820973)),
			new SubtitleLanguage(StringResolver.Resolve(-370820959), StringResolver.Resolve(-370820933)),
			new SubtitleLanguage(StringResolver.Resolve(-370820920), StringResolver.Resolve(-370820926)),
			new SubtitleLanguage(StringResolver.Resolve(-370820899), StringResolver.Resolve(-370820905)),
			new SubtitleLanguage(StringResolver.Resolve(-370820891), StringResolver.Resolve(-370820865)),
			new SubtitleLanguage(StringResolver.Resolve(-370820337), StringResolver.Resolve(-370820327)),
			new SubtitleLanguage(StringResolver.Resolve(-370820332), StringResolver.Resolve(-370820306))
		};

		/// <summary>
		/// Null until the user picks a language; FetchSubtitlesAsync handles null through the
		/// null-conditional read of Code.
		/// </summary>
		private SubtitleLanguage selectedLanguage;

		/// <summary>
		/// A new command object is built on each read of the property.
		/// </summary>
		public IRelayCommand SearchClearCommand => new RelayCommand(new Action(ClearSearchText));

		/// <summary>
		/// The bound command argument becomes the query handed to StartSearch.
		/// </summary>
		public IRelayCommand<string> SearchCommand => new RelayCommand<string>(new Action<string>(StartSearch));

		public event RoutedEventHandler CancelSubDownloaderClick
		{
			add
			{
				AddHandler(CancelSubDownloaderClickEvent, value);
			}
			remove
			{
				RemoveHandler(CancelSubDownloaderClickEvent, value);
			}
		}

		public event DownloadedSubEventHandler DownloadFinished
		{
			add
			{
				AddHandler(DownloadFinishedEvent, value);
			}
			remove
			{
				RemoveHandler(DownloadFinishedEvent, value);
			}
		}

		/// <summary>
		/// The setter swaps the whole collection and notifies bindings; changing items inside it
		/// relies on the collection's own change events instead.
		/// </summary>
		public ObservableCollection<SubtitleLanguage> AllLanguages
		{
			get
			{
				return allLanguages;
			}
			set
			{
				allLanguages = value;
				OnPropertyChanged(StringResolver.Resolve(-370820251));
			}
		}

		/// <summary>
		/// Setting this replaces the collection the view is bound to, while SearchSubtitles and the
		/// cancel handler change the existing instance in place.
		/// </summary>
		public ManualObservableCollection<SubtitleEntry> SubtitleList
		{
			get
			{
				return subtitleList;
			}
			set
			{
				subtitleList = value;
				OnPropertyChanged(StringResolver.Resolve(-370820216));
			}
		}

		/// <summary>
		/// Shows search progress, the two no-result messages or an exception message; an empty
		/// string means results are on screen.
		/// </summary>
		public string StatusText
		{
			get
			{
				return statusText;
			}
			set
			{
				statusText = value;
				OnPropertyChanged(StringResolver.Resolve(-370820197));
			}
		}

		public string SubSearchText
		{
			get
			{
				return subSearchText;
			}
			set
			{
				subSearchText = value;
				OnPropertyChanged(StringResolver.Resolve(-370820180));
			}
		}

		public SubtitleLanguage SelectedLanguage
		{
			get
			{
				return selectedLanguage;
			}
			set
			{
				selectedLanguage = value;
				OnPropertyChanged(StringResolver.Resolve(-370820176));
			}
		}

		/// <summary>
		/// The list is created after InitializeComponent, so bindings first see a null list and
		/// then receive the change notification from the SubtitleList setter.
		/// </summary>
		public SubtitleSearchView()
		{
			InitializeComponent();
			SubtitleList = new ManualObservableCollection<SubtitleEntry>();
			StatusText = string.Empty;
		}

		/// <summary>
		/// Resets the text bound to the search box by going through the setter so the binding
		/// updates.
		/// </summary>
		public void ClearSearchText()
		{
			SubSearchText = libmpv.Extensions.StringExtensions.Empty;
		}

		/// <summary>
		/// Queries for which the extension's Any check fails, such as those passed as null or empty
		/// by the command, end here without touching the list or the status.
		/// </summary>
		public async void StartSearch(string query)
		{
			if (!libmpv.Extensions.StringExtensions.Any(query))
			{
				return;
			}
			// Moves the work off the UI thread; SearchSubtitles marshals its list changes back
			// through DispatcherHelper.
			await Task.Run(delegate
			{
				SearchSubtitles(query);
			});
		}

		/// <summary>
		/// Exceptions from the fetch or the UI calls are caught here and their message is shown as
		/// the status, since nothing awaits this method.
		/// </summary>
		private async void SearchSubtitles(string query)
		{
			try
			{
				StatusText = StringResolver.Resolve(-370826591);
				// The old results are cleared before the fetch starts, so a failed or empty search
				// leaves the list empty rather than showing stale entries.
				DispatcherHelper.InvokeOnUI(new Action(ClearSubtitleList));
				List<SubtitleEntry> results = await FetchSubtitlesAsync(query);
				// A null result and an empty result get different status messages, though
				// FetchSubtitlesAsync as shown always returns a list.
				if (results == null)
				{
					StatusText = StringResolver.Resolve(-370826546);
					return;
				}
				if (results.Count == 0)
				{
					StatusText = StringResolver.Resolve(-370826526);
					return;
				}
				// Adding on the UI thread keeps the bound collection's change notifications on the
				// thread that owns the view.
				await DispatcherHelper.RunAsyncOnUI(delegate
				{
					SubtitleList.AddRange(results);
				});
				// Checks the list after adding, so the empty-result message appears again if
				// nothing arrived.
				StatusText = ((SubtitleList.Count > 0) ? string.Empty : StringResolver.Resolve(-370826526));
			}
			catch (Exception ex)
			{
				StatusText = ex.Message;
			}
		}

		/// <summary>
		/// Logs in, runs a text query, logs out and wraps each hit in a SubtitleEntry; the using
		/// block disposes the client even when a step throws.
		/// </summary>
		private async Task<List<SubtitleEntry>> FetchSubtitlesAsync(string query)
		{
			List<SubtitleEntry> loaded = new List<SubtitleEntry>();
			string language = SelectedLanguage?.Code;
			// Both a missing choice and the special first-list code are sent as the extension's
			// Empty value instead of a real code.
			if (libmpv.Extensions.StringExtensions.IsNullOrEmpty(language) || language == StringResolver.Resolve(-370819828))
			{
				language = libmpv.Extensions.StringExtensions.Empty;
			}
			Subtitles[] found;
			using (IOsdb osdb = new Osdb())
			{
				// The same language value goes to login and search, so the two calls agree on the
				// language.
				await osdb.LogInAsync(language);
				found = await osdb.SearchSubtitlesAsync(SearchMethod.Query, query, language);
				await osdb.LogOutAsync();
			}
			// Each found item becomes an entry wired to RaiseDownloadFinished, which ties later
			// downloads back to this view's routed event.
			AsyncEnumerableExtensions.ForEachEnumerable(found, delegate(Subtitles subtitle)
			{
				loaded.Add(new SubtitleEntry(subtitle, RaiseDownloadFinished));
			}, default(CancellationToken));
			return loaded;
		}

		/// <summary>
		/// Typing into the language combo opens its drop-down, so the matching items show while the
		/// user types.
		/// </summary>
		private void LanguageCombo_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			ComboBox combo = sender as ComboBox;
			if (combo != null)
			{
				combo.IsDropDownOpen = true;
			}
		}

		/// <summary>
		/// Raised from this control with the downloaded path, so handlers above it in the tree
		/// receive the file location.
		/// </summary>
		private void RaiseDownloadFinished(string path)
		{
			RaiseEvent(new DownloadedSubEventArgs(DownloadFinishedEvent, path));
		}

		/// <summary>
		/// The cancel event is raised before the list is cleared, so handlers still see the current
		/// results when they run.
		/// </summary>
		private void CancelArea_MouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new RoutedEventArgs(CancelSubDownloaderClickEvent, this));
			SubtitleList.Clear();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Listeners are read once through the null-conditional call, so nothing is raised when no
		/// one has subscribed.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Wrapped as a method so it can be passed as an Action to DispatcherHelper.InvokeOnUI.
		/// </summary>
		private void ClearSubtitleList()
		{
			SubtitleList.Clear();
		}
	}
}
