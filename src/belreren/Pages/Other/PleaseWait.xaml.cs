/*
 * A waiting page: its cancel button re-raises the click as CancelClick with the page as sender,
 * and IsArcsActive reads and writes the Arcs element's IsActive directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace belreren.Pages.Other
{
    public partial class PleaseWait : Page
    {
        public PleaseWait()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler CancelClick;

        public bool IsArcsActive
        {
            get { return Arcs.IsActive; }
            set { Arcs.IsActive = value; }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, e);
        }
    }
}
