using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using libmpv.Extensions;
using Playback;
using belreren.Classes;
using belreren.Controls.OpenDialog;
using MessageBox = belreren.Controls.MessageBox.MessageBox;

namespace belreren.Pages.Other
{
    public partial class LibraryPage : Page
    {
        /// <summary>
        /// Restore is static and works on the most recently constructed page. Before any page
        /// exists, Restore does nothing.
        /// </summary>
        private static LibraryPage _current;
        private readonly bool _customize;

        public LibraryPage(bool refresh, bool customize)
        {
            InitializeComponent();
            _current = this;
            _customize = customize;
            // Loaded can fire again each time the page re-enters the visual tree. Clearing refresh
            // limits the account reload to the first load.
            Loaded += async (s, e) =>
            {
                if (refresh)
                {
                    refresh = false;
                    await AccountStore.LoadAccountsAsync();
                }
                Restore();
            };
        }

        public static void Restore()
        {
            if (_current == null)
            {
                return;
            }
            // Toolbar buttons and search hook are set only for pages built with customize. The
            // kind numbers 0, 1 and 2 must match KindOf.
            if (_current._customize)
            {
                var buttons = new StackPanel { Orientation = Orientation.Horizontal, Width = 240 };
                AddButton(buttons, "+ M3U", () => _current.AddAccount(0));
                AddButton(buttons, "+ Xtream", () => _current.AddAccount(1));
                AddButton(buttons, "+ MAG", () => _current.AddAccount(2));
                MainWindow.SetPageCustomization(new PageCustomization { MainTitle = "Library", SearchBarEvent = (s, e) => _current.FilterAccounts(), Buttons = buttons });
            }
            _current.ShowAccounts();
        }

        private static void AddButton(Panel panel, string text, Action click)
        {
            var button = new Button { Content = text, Width = 80 };
            button.Click += (s, e) => click();
            panel.Children.Add(button);
        }

        /// <summary>
        /// 2 when a MAC is set, else 1 when a username is set, else 0. A MAC wins over a username.
        /// ShowDialog and the switch in OpenAccount use the same numbers.
        /// </summary>
        private static int KindOf(Account account)
        {
            return account.Mac.Any() ? 2 : account.Username.Any() ? 1 : 0;
        }

        private void ShowAccounts()
        {
            var cfg = MainWindow.ConfigMng.Instance;
            IEnumerable<Account> accounts = AccountStore.GetAccounts();
            // SortType 1 sorts by name ascending and 2 descending, ignoring case. Any other value
            // keeps the store's order.
            if (cfg.SortType == 1)
            {
                accounts = accounts.OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase);
            }
            else if (cfg.SortType == 2)
            {
                accounts = accounts.OrderByDescending(a => a.Name, StringComparer.CurrentCultureIgnoreCase);
            }
            // The panel is rebuilt from scratch. The closing FilterAccounts call reapplies the
            // current search text to the new items.
            AccountsPanel.Children.Clear();
            AccountsPanel.Orientation = cfg.AccountView ? Orientation.Vertical : Orientation.Horizontal;
            foreach (Account account in accounts)
            {
                AccountsPanel.Children.Add(CreateItem(account, cfg.AccountSize, cfg.AccountView));
            }
            FilterAccounts();
        }

        private void FilterAccounts()
        {
            string filter = MainWindow.GetSearchBarText();
            int count = 0;
            // Every child must be a Button made by CreateItem with its Account in Tag. Any other
            // child makes the cast throw.
            foreach (Button item in AccountsPanel.Children)
            {
                // An empty filter shows everything. A null name only matches an empty filter.
                // Matching is case-insensitive substring search, so "sport" matches "UK Sports".
                bool match = filter.IsNullOrEmpty() || (((Account)item.Tag).Name ?? string.Empty).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
                item.Visibility = match ? Visibility.Visible : Visibility.Collapsed;
                count += match ? 1 : 0;
            }
            // Counts only the visible items.
            MainWindow.SetTitleCountItems(count);
        }

        private Button CreateItem(Account account, double size, bool listView)
        {
            // List view halves the width, and the poster height is always 1.4 times its width. For
            // example, size 200 gives a 100x140 poster in list view and 200x280 in the grid.
            double width = listView ? size / 2 : size;
            var poster = new Image { Width = width, Height = width * 1.4, Stretch = Stretch.Uniform, Source = ImageExtensions.DefaultImage };
            var name = new TextBlock { Text = account.Name, Margin = new Thickness(6), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            if (!listView)
            {
                // In the grid, a fixed width lets the name trim with an ellipsis. In list view the
                // name is left unbounded.
                name.Width = size;
            }
            var panel = new StackPanel { Orientation = listView ? Orientation.Horizontal : Orientation.Vertical };
            panel.Children.Add(poster);
            panel.Children.Add(name);
            var item = new Button { Content = panel, Tag = account, Margin = new Thickness(6), Padding = new Thickness(4), HorizontalContentAlignment = HorizontalAlignment.Left, ContextMenu = new ContextMenu() };
            item.Click += (s, e) => OpenAccount(account);
            var edit = new MenuItem { Header = "Edit" };
            edit.Click += (s, e) => EditAccount(account);
            var remove = new MenuItem { Header = "Remove" };
            remove.Click += (s, e) => RemoveAccount(account);
            item.ContextMenu.Items.Add(edit);
            item.ContextMenu.Items.Add(remove);
            // Without a poster path, the default image stays.
            if (account.Poster.Any())
            {
                LoadPoster(poster, account.Poster);
            }
            return item;
        }

        /// <summary>
        /// Any failure is swallowed and a null result keeps the current image. The item is shown
        /// before the poster arrives.
        /// </summary>
        private static async void LoadPoster(Image image, string path)
        {
            try
            {
                image.Source = await AccountStore.LoadImageAsync(path) ?? image.Source;
            }
            catch
            {
            }
        }

        private static Task<AccountDialogResult> ShowDialog(int kind, Account account, bool isEdit)
        {
            return kind == 2 ? AddAccountDialog.Show(account, isEdit) : kind == 1 ? Addm3UAccountDialog.Show(account, isEdit) : AddPlaylistAccountDialog.Show(account, isEdit);
        }

        private async void AddAccount(int kind)
        {
            AccountDialogResult result = await ShowDialog(kind, null, false);
            // Any answer other than Yes leaves the library untouched.
            if (result.Button != AccountButtonResult.Yes)
            {
                return;
            }
            // Only kind 0 goes through the confirmation step. When it fails, nothing is saved and
            // the user is told why.
            if (kind == 0)
            {
                if (!await AccountStore.ConfirmAccountDialogAsync(result.Account, result))
                {
                    await MessageBox.Show(null, "The playlist was not added: its address is already in the library or it does not answer.", "Library");
                    return;
                }
            }
            else
            {
                await AccountStore.AddAccountAsync(result.Account);
            }
            Save();
        }

        private async void EditAccount(Account account)
        {
            AccountDialogResult result = await ShowDialog(KindOf(account), account, true);
            if (result.Button != AccountButtonResult.Yes)
            {
                return;
            }
            // Replaces the entry found by IndexOf. If the entry is not found, nothing is replaced,
            // but Save still runs and redraws.
            List<Account> accounts = AccountStore.GetAccounts();
            int index = accounts.IndexOf(account);
            if (index >= 0)
            {
                accounts[index] = result.Account;
            }
            Save();
        }

        private async void RemoveAccount(Account account)
        {
            // Saves and redraws only when the store reports the account as removed.
            if (await AccountStore.RemoveAccountAsync(account))
            {
                Save();
            }
        }

        /// <summary>
        /// Writes the whole list, then rebuilds the panel so sort order and filter apply to the
        /// change.
        /// </summary>
        private void Save()
        {
            AccountStore.SaveAccounts(AccountStore.GetAccounts());
            ShowAccounts();
        }

        private async void OpenAccount(Account account)
        {
            var cancel = new CancellationTokenSource();
            var wait = new PleaseWait();
            // Cancel removes the wait page itself. The code after loading must therefore not
            // remove it again.
            wait.CancelClick += (s, e) =>
            {
                cancel.Cancel();
                wait.IsArcsActive = false;
                MainWindow.RemovePage();
            };
            MainWindow.AddPage(wait);

            PlaylistSnapshot snapshot = null;
            string error = null;
            try
            {
                // The proxy is set for every kind, before any request goes out.
                PortalClient.HttpProxy(MainWindow.ConfigMng.Instance.HttpProxy);
                switch (KindOf(account))
                {
                    case 0:
                        // The account's own user agent overrides the player user agent from the
                        // settings.
                        string userAgent = account.UserAgent.Any() ? account.UserAgent : MainWindow.ConfigMng.Instance.PlayerUserAgent;
                        // An address naming an existing file is read from disk. Any other address
                        // is downloaded on a pool thread.
                        IList items = File.Exists(account.Address)
                            ? await PlaylistLoader.LoadFileAsync(account.Address, cancel.Token)
                            : await Task.Run(() => PlaylistLoader.DownloadAsync(account.Address, userAgent, cancel.Token));
                        // A null or empty list counts as a failure.
                        if (items == null || items.Count == 0)
                        {
                            error = "The playlist could not be read, or it holds no entries.";
                        }
                        else
                        {
                            snapshot = new PlaylistSnapshot(account.Name, items, null, null, 'P', account.Address, account.Address, null, null, null);
                        }
                        break;
                    case 1:
                        // The user agent is set before loading, so each open replaces the previous
                        // account's value.
                        XtreamApi.SetUserAgent(account.UserAgent);
                        snapshot = await Task.Run(() => XtreamApi.LoadAccountAsync(account.Address, account.Name, account.Username, account.Password, cancel.Token));
                        // Accepted only when the snapshot has kind 'X' and its user info has a
                        // status.
                        if (snapshot == null || snapshot.GetKind() != 'X' || snapshot.GetUserInfo()?.status == null)
                        {
                            error = "The server refused this username and password, or it does not answer.";
                        }
                        break;
                    default:
                        // These portal settings are replaced on each open, so they must be set
                        // before resolving and loading.
                        PortalClient.UserAgent(account.UserAgent);
                        PortalClient.DeviceId(account.DeviceID);
                        PortalClient.SerialNumber(account.SerialNumber);
                        PortalClient.TimeZone(account.TimeZone);
                        PortalClient.Firmware(account.Firmware);
                        string portal = await Task.Run(() => PortalClient.ResolvePortalAddressAsync(account.Address, account.Mac, cancel.Token));
                        // An empty resolved address stops the process before the playlist is
                        // requested.
                        if (portal.IsNullOrEmpty())
                        {
                            error = "No portal was found at this address.";
                            break;
                        }
                        snapshot = await Task.Run(() => PortalClient.LoadPlaylistAsync(portal, account.Mac, cancel.Token));
                        // A non-empty name on the returned snapshot is shown as the error text.
                        if (snapshot.GetName().Any())
                        {
                            error = snapshot.GetName();
                        }
                        else if (snapshot.GetUserInfo() == null)
                        {
                            error = "The portal did not open a session for this MAC address.";
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included, becomes the error text. After a cancel
                // it is dropped below.
                error = ex.Message;
            }

            // After a cancel, the click handler has already removed the wait page. Returning here
            // avoids removing a second page and drops any result.
            if (cancel.IsCancellationRequested)
            {
                return;
            }
            wait.IsArcsActive = false;
            MainWindow.RemovePage();
            if (error != null)
            {
                // A failure is logged and shown, and no player page opens.
                MainWindow.Log.WriteLog(account.Name + ": " + error);
                await MessageBox.Show(null, error, account.Name);
                return;
            }
            MainWindow.AddPage(new PlayerPage(account, snapshot));
        }
    }
}
