using belreren.Classes;

namespace belreren.Controls.OpenDialog
{
    /// <summary>
    /// The dialog passes a null Account for No and Cancel.
    /// </summary>
    public class AccountDialogResult
    {
        public AccountDialogResult(AccountButtonResult button, Account account)
        {
            Button = button;
            Account = account;
        }

        public AccountButtonResult Button { get; }

        public Account Account { get; }

        /// <summary>
        /// Both shortcuts yield null whenever Account is null.
        /// </summary>
        public string Address => Account?.Address;

        public string Name => Account?.Name;
    }
}
