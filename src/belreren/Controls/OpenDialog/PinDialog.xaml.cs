/*
 * Shows a PIN prompt over the given player, or as a page of the main window when there is no
 * player, and lets callers await the user's choice. Show pauses a playing player and then polls
 * the static _result every 100 ms on a worker thread until a button handler sets it. It then
 * removes the page, resumes playback it paused, and clears _result for the next prompt. Because
 * the result, player and playing flag are static, only one prompt at a time can be tracked.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using libmpv.Extensions;
using Playback;
using belreren.Controls.MessageBox;
using belreren.Helpers;

namespace belreren.Controls.OpenDialog
{
    public partial class PinDialog : Page
    {
        private readonly string _pinPassword;
        private static MsgBoxResult? _result;
        private static PlayerPage _localPlayer;
        private static bool _wasPlaying;

        public PinDialog(string password)
        {
            InitializeComponent();
            _pinPassword = password;
        }

        public static async Task<MsgBoxResult> Show(string password, PlayerPage player)
        {
            // The pause and page display are posted to the UI thread; if that post is queued, the
            // wait below can start before the page appears, which is harmless because the wait
            // only watches _result.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                _localPlayer = player;
                _wasPlaying = player != null && player.IsPlaying();
                if (_wasPlaying) {
                    player.Pause();
                }
                if (player != null) {
                    player.ShowPage(new PinDialog(password));
                }
                else {
                    MainWindow.AddPage(new PinDialog(password));
                }
            });
            await Task.Run(async () => {
                while (_result == null) {
                    await Task.Delay(100);
                }
            });

            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                if (_localPlayer != null) {
                    _localPlayer.DismissTopPage();
                }
                else {
                    MainWindow.RemovePage();
                }
                // Playback resumes only if this call found the player playing and it is still not
                // playing, so a player that was stopped beforehand stays stopped.
                if (_localPlayer != null && _wasPlaying && !_localPlayer.IsPlaying()) {
                    _localPlayer.Play();
                }
            });
            // _result is read and then cleared, so the next Show waits again for a fresh choice;
            // the dismissal above may still be queued when this returns.
            var result = _result;
            _result = null;
            return result ?? MsgBoxResult.Cancel;
        }

        private void Unlock_OnClick(object sender, RoutedEventArgs e)
        {
            var pin = PinBox.Password;
            // An empty entry gives No even if the stored password is empty, and any mismatch also
            // gives No. Either way Show returns at once, so a wrong PIN closes the dialog rather
            // than letting the user retry.
            if (pin.Any() && pin == _pinPassword) {
                _result = MsgBoxResult.Yes;
            }
            else {
                _result = MsgBoxResult.No;
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            _result = MsgBoxResult.Cancel;
        }
    }
}
