/*
 * Shows a panel for creating or editing a playlist account and hands the user's choice back to an
 * awaiting caller. Show builds the panel on the UI thread and adds it to the main window. It then
 * polls the static _result every 100 ms until the Yes, No or Close handler sets it, removes the
 * page, and returns and clears that result. Poster images load on a background task, and the
 * controls are updated back on the UI thread; a failed load empties PosterPath so the saved
 * account has no poster.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using libmpv.Extensions;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Helpers;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace belreren.Controls.OpenDialog;

/// <summary>
///     Interaktionslogik für AddPlaylistAccountDialog.xaml
/// </summary>
public partial class AddPlaylistAccountDialog
{
    /// <summary>
    /// Hand-off slot between the button handlers and the polling loop in Show; null means no choice
    /// has been made yet. Being static, it is a single slot shared by every instance.
    /// </summary>
    private static AccountDialogResult? _result;

    /// <summary>
    /// Pre-fills the fields only when an account is given; isEdit changes nothing but the header
    /// text.
    /// </summary>
    public AddPlaylistAccountDialog(Account account, bool isEdit)
    {
        InitializeComponent();
        NameBoxClearCommand = new RelayCommand(NameBoxClear);
        UserAgentBoxClearCommand = new RelayCommand(UserAgentBoxClear);

        if (account != null)
        {
            if (isEdit) TbHeader.Text = "Bearbeiten";
            tbName.Text = account.Name;
            tbLocation.Text = account.Address;
            tbUserAgent.Text = account.UserAgent;
            // The force flag is shown checked only when there is a user agent to force, so a
            // stored flag with an empty agent opens unchecked.
            cbForceUserAgent.IsChecked = account.ForceUserAgent && !string.IsNullOrEmpty(account.UserAgent);
            PosterPath = account.Poster;
            // The image loads off the UI thread, so both outcomes go through InvokeOnUI, since WPF
            // controls may only be touched on their dispatcher thread.
            if (PosterPath.Any())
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
                            // Emptying PosterPath here means a later Yes stores no poster rather
                            // than a path that failed to load.
                            PosterPath = string.Empty;
                            PosterImage.Source = null;
                            PosterImage.Visibility = Visibility.Collapsed;
                            ViewboxPoster.Visibility = Visibility.Visible;
                        });
                });
        }
    }

    public IRelayCommand NameBoxClearCommand { get; }
    public IRelayCommand UserAgentBoxClearCommand { get; }
    private string PosterPath { get; set; }

    /// <summary>
    /// Awaitable entry point: the returned result is whatever the Yes, No or Close handler stored
    /// in _result.
    /// </summary>
    public static async Task<AccountDialogResult> Show(Account account, bool isEdit)
    {
        DispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
            // Reset before the page is added, so a result left from an earlier dialog cannot end
            // the wait at once.
            _result = null;
            var dialogPanel = new AddPlaylistAccountDialog(account, isEdit);
            MainWindow.AddPage(dialogPanel);
        });

        // The loop has no timeout and ends only once a handler sets _result.
        await Task.Run(async () =>
        {
            while (_result == null) await Task.Delay(100);
        });

        DispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
            MainWindow.RemovePage();

            MainWindow.Instance.UpdateLayout();
        });

        // Copy, then clear, so the next Show starts with an empty slot.
        var result = _result;
        _result = null;
        return result;
    }

    public void NameBoxClear()
    {
        tbName.Text = string.Empty;
    }

    /// <summary>
    /// Clearing the agent also unchecks force, which keeps the rule that force needs a user agent.
    /// </summary>
    public void UserAgentBoxClear()
    {
        tbUserAgent.Text = string.Empty;
        cbForceUserAgent.IsChecked = false;
    }

    /// <summary>
    /// Closing the panel reports Cancel, which is a separate outcome from the No button.
    /// </summary>
    private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _result = new AccountDialogResult(AccountButtonResult.Cancel, null);
    }

    private void Grid_Loaded(object sender, RoutedEventArgs e)
    {
        Focus();
    }

    private void ChooseButton_OnClick(object sender, RoutedEventArgs e)
    {
        var openFileDialog = new libmpv.VistaDialog.VistaOpenFileDialog
        {
            Multiselect = false,
            Title = "Please select a file.",
            RestoreDirectory = true,
            Filter = "M3U Playlist (*.M3U)|*.M3U"
        };
        // Seeds the picker with the folder of the current location; any exception from parsing
        // that text is swallowed, and the picker still opens.
        if (tbLocation.Text.Any())
            try
            {
                openFileDialog.FileName = Path.GetDirectoryName(tbLocation.Text);
            }
            catch
            {
                // ignored
            }

        // ShowDialog returns a nullable bool, and only true, a confirmed pick, replaces the
        // location text.
        if (openFileDialog.ShowDialog(MainWindow.Instance) == true) tbLocation.Text = openFileDialog.FileName;
    }

    /// <summary>
    /// Name is checked before location, so when both are empty only the name message appears. On
    /// success, every device and credential field of the new account is set to an empty string.
    /// </summary>
    private void Yes_Click(object sender, RoutedEventArgs e)
    {
        string errorMsg = null;

        if (string.IsNullOrEmpty(tbName.Text))
            errorMsg = "Please enter a name.";
        else if (string.IsNullOrEmpty(tbLocation.Text)) errorMsg = "Please enter a playlist file or URL.";

        // On error, _result stays null, so the panel stays open and Show keeps waiting while the
        // message box is shown at Send priority.
        if (!string.IsNullOrEmpty(errorMsg))
            DispatcherHelper.InvokeOnUI(async () =>
                {
                    await MessageBox.MessageBox.Show(null, errorMsg, StringResolver.Resolve(-370825674));
                    MainWindow.SetBlurEffect();
                }
                , DispatcherPriority.Send);
        else
            _result = new AccountDialogResult(AccountButtonResult.Yes,
                new Account
                {
                    Name = tbName.Text,
                    Poster = PosterPath,
                    Address = tbLocation.Text,
                    Mac = string.Empty,
                    Username = string.Empty,
                    Password = string.Empty,
                    SerialNumber = string.Empty,
                    DeviceID = string.Empty,
                    DeviceID2 = string.Empty,
                    Firmware = string.Empty,
                    StbModel = string.Empty,
                    TimeZone = string.Empty,
                    UserAgent = tbUserAgent.Text,
                    ForceUserAgent = (cbForceUserAgent.IsChecked ?? false) && !string.IsNullOrEmpty(tbUserAgent.Text)
                });
    }

    /// <summary>
    /// Reports No with no account, as Close does with Cancel.
    /// </summary>
    private void No_Click(object sender, RoutedEventArgs e)
    {
        _result = new AccountDialogResult(AccountButtonResult.No, null);
    }

    /// <summary>
    /// Returns to the placeholder view and drops the chosen path, so the account is saved without a
    /// poster.
    /// </summary>
    private void DefaultPosterButton_OnClick(object sender, RoutedEventArgs e)
    {
        PosterPath = string.Empty;
        PosterImage.Source = null;
        PosterImage.Visibility = Visibility.Collapsed;
        ViewboxPoster.Visibility = Visibility.Visible;
    }

    private void PosterButton_OnClick(object sender, RoutedEventArgs e)
    {
        var openFileDialog = new libmpv.VistaDialog.VistaOpenFileDialog
        {
            Multiselect = false,
            Title = "Please select poster.",
            RestoreDirectory = true,
            Filter = "M3U Playlist (*.M3U)|*.JPG;*.PNG;*.BMP;*.WEBP;*.JPEG;*.GIF;*.ICO"
        };

        if (openFileDialog.ShowDialog(MainWindow.Instance) == true)
        {
            // The path is set before loading and is emptied again on the UI thread if the image
            // cannot be loaded, as in the constructor.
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
                        PosterPath = string.Empty;
                        PosterImage.Source = null;
                        PosterImage.Visibility = Visibility.Collapsed;
                        ViewboxPoster.Visibility = Visibility.Visible;
                    });
            });
        }
    }
}
