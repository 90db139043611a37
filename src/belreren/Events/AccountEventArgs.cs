/*
 * Event data pairing an Account with an optional UI element that is null when omitted; both are
 * set once and cannot be changed by outside code.
 */
using System;
using System.Windows;
using belreren.Classes;

namespace belreren.Events
{
    public class AccountEventArgs : EventArgs
    {
        public AccountEventArgs(Account account, FrameworkElement element = null)
        {
            Acc = account;
            Element = element;
        }

        public Account Acc { get; private set; }
        public FrameworkElement Element { get; private set; }
    }
}
