/*
 * Shows a page for entering or editing an account with a name, portal address, username, password,
 * optional user agent and poster image, and hands the outcome to an awaiting caller. Show adds the
 * page to the main window and polls the static _result every 100 ms until a button handler sets
 * it. It then removes the page and clears _result before returning it. The constructor fills the
 * fields from a given account, and poster images load on a background task before being applied
 * through the UI dispatcher. The password is held in a masked box and a plain text box, which the
 * reveal toggle keeps in step.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Classes;
using belreren.Helpers;

namespace belreren.Controls.OpenDialog
{
    public partial class Addm3UAccountDialog : Page
    {
        /// <summary>
        /// With a null account the fields keep their markup defaults. isEdit only changes the
        /// header when an account is also given.
        /// </summary>
        public Addm3UAccountDialog(Account account, bool isEdit)
        {
            InitializeComponent();
            NameBoxClearCommand = new RelayCommand(NameBoxClear);
            AddressBoxClearCommand = new RelayCommand(AddressBoxClear);
            UsernameBoxClearCommand = new RelayCommand(UsernameBoxClear);
            UserAgentBoxClearCommand = new RelayCommand(UserAgentBoxClear);
            if (account != null)
            {
                if (isEdit)
                {
                    TbHeader.Text = StringResolver.Resolve(-370827038);
                }

                tbName.Text = account.Name;
                tbAddress.Text = account.Address;
                tbUser.Text = account.Username;
                PasswordHidden.Password = account.Password;
                // Both password controls get the stored value so whichever one is visible already
                // shows it.
                PasswordUnmask.Text = account.Password;
                tbUserAgent.Text = account.UserAgent;
                // The force option is left unchecked when the stored user agent is empty, even if
                // the account had forcing turned on.
                cbForceUserAgent.IsChecked = account.ForceUserAgent && !account.UserAgent.IsNullOrEmpty();
                PosterPath = account.Poster;
                // Only a non-empty poster path starts an image load.
                if (PosterPath.Any())
                {
                    Task.Run(async () =>
                    {
                        // The load runs off the UI thread, so controls are only touched inside the
                        // InvokeOnUI callbacks.
                        var imageSource = await AccountStore.LoadImageAsync(PosterPath);
                        if (imageSource != null)
                        {
                            DispatcherHelper.InvokeOnUI(() =>
                            {
                                PosterImage.Source = imageSource;
                                PosterImage.Visibility = Visibility.Visible;
                                ViewboxPoster.Visibility = Visibility.Collapsed;
                            });
                        }
                        else
                        {
                            // A path that yields no image is dropped, so saving stores an empty
                            // poster and the placeholder viewbox is shown again.
                            DispatcherHelper.InvokeOnUI(() =>
                            {
                                PosterPath = string.Empty;
                                PosterImage.Source = null;
                                PosterImage.Visibility = Visibility.Collapsed;
                                ViewboxPoster.Visibility = Visibility.Visible;
                            });
                        }
                    });
                }
            }
        }

        public IRelayCommand NameBoxClearCommand { get; }

        public IRelayCommand AddressBoxClearCommand { get; }

        public IRelayCommand UsernameBoxClearCommand { get; }

        public IRelayCommand UserAgentBoxClearCommand { get; }

        private string PosterPath { get; set; }
        /// <summary>
        /// Static so the static Show method can read what instance handlers write. Null means no
        /// answer yet.
        /// </summary>
        private static AccountDialogResult _result;

        public static async Task<AccountDialogResult> Show(Account account, bool isEdit)
        {
            // Page creation is queued on the UI thread, and the wait below starts without
            // depending on it.
            DispatcherHelper.CheckBeginInvokeOnUI(() => MainWindow.AddPage(new Addm3UAccountDialog(account, isEdit)));
            await Task.Run(async () =>
            {
                // Has no timeout: it ends only when Close, No or a valid Yes assigns _result.
                while (_result == null)
                {
                    await Task.Delay(100);
                }
            });
            DispatcherHelper.CheckBeginInvokeOnUI(MainWindow.RemovePage);
            var result = _result;
            // Resetting means a later Show call waits for its own answer instead of returning this
            // one at once.
            _result = null;
            return result;
        }

        public void NameBoxClear()
        {
            tbName.Text = string.Empty;
        }

        public void AddressBoxClear()
        {
            tbAddress.Text = string.Empty;
        }

        public void UsernameBoxClear()
        {
            tbUser.Text = string.Empty;
        }

        public void UserAgentBoxClear()
        {
            tbUserAgent.Text = string.Empty;
            // Clearing the user agent also unchecks forcing, matching the rule that forcing needs
            // a user agent.
            cbForceUserAgent.IsChecked = false;
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closing reports Cancel with no account, which is distinct from the No button.
            _result = new AccountDialogResult(AccountButtonResult.Cancel, null);
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // While the masked box is shown, the plain box may be stale, so it is refreshed first
            // because the account is built from PasswordUnmask.
            if (PasswordHidden.Visibility == Visibility.Visible)
            {
                PasswordUnmask.Text = PasswordHidden.Password;
            }

            string message = null;
            // Checks run in order and only the first failure is reported. For example, an empty
            // name with a bad address shows only the name message.
            if (tbName.Text.IsNullOrEmpty())
            {
                message = StringResolver.Resolve(-370825623);
            }
            else if (!tbAddress.Text.IsValidPortal())
            {
                message = StringResolver.Resolve(-370825590);
            }
            else if (tbUser.Text.IsNullOrEmpty())
            {
                message = StringResolver.Resolve(-370826481);
            }
            else if (PasswordUnmask.Text.IsNullOrEmpty())
            {
                message = StringResolver.Resolve(-370826462);
            }

            // On a failure _result stays null, so Show keeps waiting and the page stays open for
            // correction.
            if (!message.IsNullOrEmpty())
            {
                DispatcherHelper.InvokeOnUI(async () =>
                {
                    await MessageBox.MessageBox.Show(null, message, StringResolver.Resolve(-370825674));
                    // The blur effect is set again after the message box closes.
                    MainWindow.SetBlurEffect();
                }, DispatcherPriority.Send);
            }
            else
            {
                var forceUserAgent = cbForceUserAgent.IsChecked;
                // An indeterminate checkbox (null), or an empty user agent, turns forcing off.
                // This makes the .Value read below always succeed.
                if (forceUserAgent == null || tbUserAgent.Text.IsNullOrEmpty())
                    forceUserAgent = false;
                // Fields this dialog does not edit, such as Mac and the device fields, are stored
                // as empty strings.
                var account = new Account
                {
                    Name = tbName.Text,
                    Poster = PosterPath,
                    Address = tbAddress.Text,
                    Mac = string.Empty,
                    Username = tbUser.Text,
                    Password = PasswordUnmask.Text,
                    SerialNumber = string.Empty,
                    DeviceID = string.Empty,
                    DeviceID2 = string.Empty,
                    Firmware = string.Empty,
                    StbModel = string.Empty,
                    TimeZone = string.Empty,
                    UserAgent = tbUserAgent.Text,
                    ForceUserAgent = forceUserAgent.Value
                };
                _result = new AccountDialogResult(AccountButtonResult.Yes, account);
            }
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            _result = new AccountDialogResult(AccountButtonResult.No, null);
        }

        /// <summary>
        /// The visible control decides the direction. Before swapping, the value is copied into the
        /// control about to appear, so typed text carries over. The icon becomes 16 high when
        /// masked and 12 when revealed.
        /// </summary>
        private void RevealButtonIcon_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PasswordHidden.Visibility != Visibility.Visible)
            {
                PasswordHidden.Password = PasswordUnmask.Text;
                PasswordHidden.Visibility = Visibility.Visible;
                PasswordUnmask.Visibility = Visibility.Hidden;
                RevealPathIcon.Data = (Geometry)FindResource(StringResolver.Resolve(-370825534));
                RevealButtonIcon.Height = 16.0;
                return;
            }

            // Revealing copies the masked value into the plain box before showing it.
            PasswordUnmask.Text = PasswordHidden.Password;
            PasswordUnmask.Visibility = Visibility.Visible;
            PasswordHidden.Visibility = Visibility.Hidden;
            RevealPathIcon.Data = (Geometry)FindResource(StringResolver.Resolve(-370825493));
            RevealButtonIcon.Height = 12.0;
        }

        private void RevealButtonIcon_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RevealButtonIcon.Background = (SolidColorBrush)FindResource(StringResolver.Resolve(-370825473));
        }

        private void RevealButtonIcon_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RevealButtonIcon.Background = (Brush)FindResource(StringResolver.Resolve(-370826983));
        }

        private void DefaultPosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clearing the path makes a saved account have an empty Poster and brings back the
            // placeholder.
            PosterPath = string.Empty;
            PosterImage.Source = null;
            PosterImage.Visibility = Visibility.Collapsed;
            ViewboxPoster.Visibility = Visibility.Visible;
        }

        private void PosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            var vistaOpenFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = StringResolver.Resolve(-370826970),
                RestoreDirectory = true,
                Filter = StringResolver.Resolve(-370826932)
            };
            // Only a confirmed file choice replaces the poster. Cancelling keeps the current one.
            if (vistaOpenFileDialog.ShowDialog(MainWindow.Instance).Value)
            {
                // The new path is kept right away and is cleared again on the UI thread if no
                // image can be loaded from it.
                PosterPath = vistaOpenFileDialog.FileName;
                Task.Run(async () =>
                {
                    var imageSource = await AccountStore.LoadImageAsync(PosterPath);
                    if (imageSource != null)
                    {
                        DispatcherHelper.InvokeOnUI(() =>
                        {
                            PosterImage.Source = imageSource;
                            PosterImage.Visibility = Visibility.Visible;
                            ViewboxPoster.Visibility = Visibility.Collapsed;
                        });
                    }
                    else
                    {
                        DispatcherHelper.InvokeOnUI(() =>
                        {
                            PosterPath = string.Empty;
                            PosterImage.Source = null;
                            PosterImage.Visibility = Visibility.Collapsed;
                            ViewboxPoster.Visibility = Visibility.Visible;
                        });
                    }
                });
            }
        }
    }
}
