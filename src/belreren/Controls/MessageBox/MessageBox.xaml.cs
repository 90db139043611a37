/*
 * Shows a caption and a message as a page with either an OK button or Yes, No and Cancel buttons,
 * and lets callers await the chosen answer. Show builds the page on the UI thread and pushes it
 * onto the owning player page, or onto the main window when there is no owner. It returns the task
 * of a completion source. A click goes through Close, which pops the same stack the page went onto
 * and then completes that task with the button's result.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Playback;
using belreren.Helpers;

namespace belreren.Controls.MessageBox
{
    public partial class MessageBox : Page
    {
        /// <summary>
        /// Continuations of awaiting callers are queued instead of running inside the click
        /// handler's TrySetResult call.
        /// </summary>
        private readonly TaskCompletionSource<MsgBoxResult> _answer = new TaskCompletionSource<MsgBoxResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly PlayerPage _owner;

        private MessageBox(PlayerPage owner, string message, string caption, MsgBoxButtons buttons)
        {
            InitializeComponent();
            _owner = owner;
            TbCaption.Text = caption;
            TbMessage.Text = message;
            BtnOk.Visibility = buttons == MsgBoxButtons.Ok ? Visibility.Visible : Visibility.Collapsed;
            // A buttons value that is neither Ok nor YesNoCancel leaves no button visible.
            BtnYes.Visibility = buttons == MsgBoxButtons.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            BtnNo.Visibility = BtnYes.Visibility;
            BtnCancel.Visibility = BtnYes.Visibility;
        }

        public static Task<MsgBoxResult> Show(PlayerPage owner, string message, string caption, MsgBoxButtons? buttons = null)
        {
            MessageBox box = null;
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                box = new MessageBox(owner, message, caption, buttons ?? MsgBoxButtons.Ok);
                if (owner != null)
                {
                    owner.ShowPage(box);
                }
                else
                {
                    MainWindow.AddPage(box);
                }
            });
            // box is set inside the callback, so this line needs CheckInvokeOnUI to have run that
            // callback before returning; if the callback were only queued, box would still be null
            // here.
            return box._answer.Task;
        }

        public static Task<MsgBoxResult> Show(PlayerPage owner, string message, MessageBoxId id)
        {
            return Show(owner, message, StringResolver.Resolve(-370825674), MsgBoxButtons.Ok);
        }

        private void Close(MsgBoxResult result)
        {
            if (_owner != null)
            {
                _owner.DismissTopPage();
            }
            else
            {
                MainWindow.RemovePage();
            }
            _answer.TrySetResult(result);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close(MsgBoxResult.Ok);
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            Close(MsgBoxResult.Yes);
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Close(MsgBoxResult.No);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close(MsgBoxResult.Cancel);
        }
    }
}
