/*
 * Shows an account editor as a page in the main window and hands the entered account back to an
 * awaiting caller. The constructor fills the fields from an optional existing account and loads
 * its poster on a worker thread. The static Show method adds the page and then polls the shared
 * static result every 100 ms until a button handler sets it. It then removes the page, clears the
 * result and returns it. Yes_Click validates the name, address and MAC before building a new
 * Account, while Cancel and No return no account. The MAC is held in both a text box and a
 * password box, and the reveal button swaps between them and copies the value across.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Helpers;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Point = System.Windows.Point;

// ReSharper disable once RedundantNameQualifier
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;

namespace belreren.Controls.OpenDialog
{
    public partial class AddAccountDialog
    {
        public IRelayCommand NameBoxClearCommand { get; }
        public IRelayCommand AddressBoxClearCommand { get; }
        public IRelayCommand SnBoxClearCommand { get; }
        public IRelayCommand DeviceIdBoxClearCommand { get; }
        public IRelayCommand DeviceId2BoxClearCommand { get; }
        public IRelayCommand FirmwareBoxClearCommand { get; }
        public IRelayCommand StbModelBoxClearCommand { get; }
        public IRelayCommand TimeZoneBoxClearCommand { get; }
        public IRelayCommand UserAgentBoxClearCommand { get; }
        /// <summary>
        /// Shared by every instance: null means the dialog is still open, and the Yes, No and
        /// Cancel handlers set it to end Show's wait.
        /// </summary>
        private static AccountDialogResult _result;
        /// <summary>
        /// An empty value means the default poster graphic. The poster picker sets it, a failed
        /// image load clears it, and Yes_Click saves it as-is.
        /// </summary>
        private string PosterPath { get; set; }


        public AddAccountDialog(Account account, bool isEdit)
        {
            InitializeComponent();
            NameBoxClearCommand = new RelayCommand(NameBoxClear);
            AddressBoxClearCommand = new RelayCommand(AddressBoxClear);
            SnBoxClearCommand = new RelayCommand(SnBoxClear);
            DeviceIdBoxClearCommand = new RelayCommand(DeviceIdBoxClear);
            DeviceId2BoxClearCommand = new RelayCommand(DeviceId2BoxClear);
            FirmwareBoxClearCommand = new RelayCommand(FirmwareBoxClear);
            StbModelBoxClearCommand = new RelayCommand(StbModelBoxClear);
            TimeZoneBoxClearCommand = new RelayCommand(TimeZoneBoxClear);
            UserAgentBoxClearCommand = new RelayCommand(UserAgentBoxClear);


            // With a null account every field keeps its XAML default, which gives a blank form for
            // a new account. isEdit only changes the header text.
            if (account != null)
            {
                if (isEdit)
                    TbHeader.Text = @"Edit account";
                PosterPath = account.Poster;
                tbName.Text = account.Name;
                tbAddress.Text = account.Address;
                // The MAC goes into both the plain and the masked control, so whichever one is
                // visible shows the stored value.
                MacUnmask.Text = account.Mac;
                MacHidden.Password = account.Mac;
                tbSerialNumber.Text = account.SerialNumber;
                tbDeviceId.Text = account.DeviceID;
                tbDeviceId2.Text = account.DeviceID2;
                tbFirmware.Text = account.Firmware;
                tbStbModel.Text = account.StbModel;
                tbTimeZone.Text = account.TimeZone;
                tbUserAgent.Text = account.UserAgent;
                // The box is ticked only when a user agent exists. For example, ForceUserAgent
                // true with an empty UserAgent loads as unticked, the same rule Yes_Click applies
                // on save.
                cbForceUserAgent.IsChecked = account.ForceUserAgent && !account.UserAgent.IsNullOrEmpty();

                // Any() treats the string as a character sequence, so the poster is loaded only
                // when the path has at least one character.
                if (PosterPath.Any())
                    Task.Run(async () =>
                    {
                        // The image is loaded off the UI thread. The results are applied through
                        // InvokeOnUI because WPF controls may only be touched on their dispatcher
                        // thread.
                        var image = await AccountStore.LoadImageAsync(PosterPath);


                        if (image != null)
                            DispatcherHelper.InvokeOnUI(() =>
                            {
                                PosterImage.Source = image;
                                PosterImage.Visibility = Visibility.Visible;
                                ViewboxPoster.Visibility = Visibility.Collapsed;
                            });
                        else
                            DispatcherHelper.InvokeOnUI(() =>
                            {
                                // If loading returns null, the path is cleared so that saving does
                                // not keep a reference to an image that could not be loaded.
                                PosterPath = String.Empty;
                                PosterImage.Source = null;
                                PosterImage.Visibility = Visibility.Collapsed;
                                ViewboxPoster.Visibility = Visibility.Visible;
                            });
                    });
            }
        }

        public static async Task<AccountDialogResult> Show(Account account, bool isEdit)
        {
            // The page is created and added on the UI thread, since WPF elements must be built on
            // their dispatcher's thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var dialog = new AddAccountDialog(account, isEdit);
                MainWindow.AddPage(dialog);
            });

            // Polls on a worker task so the awaiting caller is not blocked, and the loop ends only
            // after a handler assigns _result.
            await Task.Run(async () =>
            {
                while (_result == null)
                    await Task.Delay(100);
            });

            // The page is removed before returning. _result is then copied and reset to null so
            // that the next Show call waits for a fresh answer.
            DispatcherHelper.CheckBeginInvokeOnUI(MainWindow.RemovePage);

            var res = _result;
            _result = null;
            return res;
        }

        public void NameBoxClear()
        {
            tbName.Text = string.Empty;
        }

        public void AddressBoxClear()
        {
            tbAddress.Text = string.Empty;
        }

        public void SnBoxClear()
        {
            tbSerialNumber.Text = string.Empty;
        }

        public void DeviceIdBoxClear()
        {
            tbDeviceId.Text = string.Empty;
        }

        public void DeviceId2BoxClear()
        {
            tbDeviceId2.Text = string.Empty;
        }

        public void FirmwareBoxClear()
        {
            tbFirmware.Text = string.Empty;
        }

        public void StbModelBoxClear()
        {
            tbStbModel.Text = string.Empty;
        }

        public void TimeZoneBoxClear()
        {
            tbTimeZone.Text = string.Empty;
        }

        public void UserAgentBoxClear()
        {
            tbUserAgent.Text = string.Empty;
            // Clearing the user agent also unticks the force option, because forcing an empty user
            // agent is never saved.
            cbForceUserAgent.IsChecked = false;
        }
        

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cancel returns a result with no account, which ends Show's wait just like No.
            _result = new AccountDialogResult(AccountButtonResult.Cancel, null);
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // When the masked box is showing, it holds the latest edits, so they are copied into
            // MacUnmask, which is the only control the validation and save steps read.
            if(MacHidden.Visibility == Visibility.Visible)
            {
                MacUnmask.Text = MacHidden.Password;
            }

            // Check

            string error = null;

            // The checks run in order and only the first failure is reported. For example, an
            // empty name together with a bad MAC shows only the name message.
            if (tbName.Text.IsNullOrEmpty())
            {
                error = $"Account name can't empty";
            }
            else if (!tbAddress.Text.IsValidPortal())
            {
                error = $"Invalid portal address. Example: http://torvizo.tv:80";
            }
            else if (!MacUnmask.Text.IsValidMac())
            {
                error = $"Invalid Mac. Example: 00:1a:79:xx:xx:xx";
            }

            // After the message box closes, the blur is applied again. The early return leaves
            // _result null, so the dialog stays open for corrections.
            if (!error.IsNullOrEmpty())
            {
                DispatcherHelper.InvokeOnUI(async () =>
                {
                    await MessageBox.MessageBox.Show(null, error, MessageBoxId.OkOnly);
                    MainWindow.SetBlurEffect();
                }, DispatcherPriority.Send);

                return;
            }

            // IsChecked is a nullable bool, so an indeterminate state counts as false. The flag is
            // then also forced off when no user agent is entered.
            var forceUserAgent = cbForceUserAgent.IsChecked ?? false;
            if (tbUserAgent.Text.IsNullOrEmpty())
                forceUserAgent = false;

            // Save

            var acc = new Account
            {
                Name = tbName.Text,
                Poster = PosterPath,
                Address = tbAddress.Text,
                Mac = MacUnmask.Text,
                Username = string.Empty,
                Password = string.Empty,
                SerialNumber = tbSerialNumber.Text,
                DeviceID = tbDeviceId.Text,
                DeviceID2 = tbDeviceId2.Text,
                Firmware = tbFirmware.Text,
                StbModel = tbStbModel.Text,
                TimeZone = tbTimeZone.Text,
                UserAgent = tbUserAgent.Text,
                ForceUserAgent = forceUserAgent
            };

            // Assigning _result completes the polling loop in Show, which returns this account to
            // the caller.
            _result = new AccountDialogResult(AccountButtonResult.Yes, acc);
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            _result = new AccountDialogResult(AccountButtonResult.No,null);
        }

        /// <summary>
        /// Toggles between the masked and plain MAC controls. The value is copied into whichever
        /// control is about to be shown, so both stay in sync. The icon and button height change to
        /// match the current state.
        /// </summary>
        private void RevealButtonMac_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MacHidden.Visibility != Visibility.Visible)
            {
                MacHidden.Password = MacUnmask.Text;
                MacHidden.Visibility = Visibility.Visible;
                MacUnmask.Visibility = Visibility.Hidden;
                RevealPathIcon.Data = (Geometry) FindResource("OpenEyeIconPath");
                RevealButtonMac.Height = 16;
            }
            else
            {
                MacUnmask.Text = MacHidden.Password;
                MacUnmask.Visibility = Visibility.Visible;
                MacHidden.Visibility = Visibility.Hidden;
                RevealPathIcon.Data = (Geometry) FindResource("CloseEyeIconPath");
                RevealButtonMac.Height = 12;
            }
        }


        private void RevealButtonMac_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RevealButtonMac.Background = (SolidColorBrush) FindResource("PillBtnHoverBackground");
        }

        /// <summary>
        /// Restores the normal background that the mouse-enter handler replaced with the hover
        /// brush.
        /// </summary>
        private void RevealButtonMac_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RevealButtonMac.Background = (Brush) FindResource("SolidBackgroundBrush");
        }

        private void DefaultPosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Resets to the default poster graphic. The empty path is what Yes_Click stores for an
            // account with no custom poster.
            PosterPath = String.Empty;
            PosterImage.Source = null;
            PosterImage.Visibility = Visibility.Collapsed;
            ViewboxPoster.Visibility = Visibility.Visible;
        }

        private void PosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = "Open file",
                RestoreDirectory = true,
                Filter = "JPEG files (*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG files (*.png)|*.png|BMP files (*.bmp)|*.bmp| All files (*.*)|*.*"
            };

            // ShowDialog returns a nullable bool, and GetValueOrDefault treats a null result the
            // same as a cancel.
            if (openFileDialog.ShowDialog(MainWindow.Instance).GetValueOrDefault())
            {
                // The path is stored before the image loads. If loading returns null, the path is
                // cleared again, exactly as in the constructor.
                PosterPath = openFileDialog.FileName;
                Task.Run(async () =>
                {
                    var image = await AccountStore.LoadImageAsync(PosterPath);


                    if (image != null)
                        DispatcherHelper.InvokeOnUI(() =>
                        {
                            PosterImage.Source = image;
                            PosterImage.Visibility = Visibility.Visible;
                            ViewboxPoster.Visibility = Visibility.Collapsed;
                        });
                    else
                        DispatcherHelper.InvokeOnUI(() =>
                        {
                            PosterPath = String.Empty;
                            PosterImage.Source = null;
                            PosterImage.Visibility = Visibility.Collapsed;
                            ViewboxPoster.Visibility = Visibility.Visible;
                        });
                        
                });
            }
            
        }

        private void Hyperlink_OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // With UseShellExecute enabled, the operating system opens the link in its default
            // handler rather than treating the URL as an executable path.
            var ps = new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            };
            Process.Start(ps);
            // Marking the event handled stops the hyperlink from also trying to navigate inside
            // the WPF page.
            e.Handled = true;
        }
    }
}
