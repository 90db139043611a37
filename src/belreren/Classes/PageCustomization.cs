/*
 * Bundles a page's title, search-box text handler and button element; each starts null and nothing
 * validates them.
 */
using System.Windows;
using System.Windows.Controls;

namespace belreren.Classes
{
    public class PageCustomization
    {
        public PageCustomization()
        {
        }

        public string MainTitle { get; set; }

        public TextChangedEventHandler SearchBarEvent { get; set; }

        public FrameworkElement Buttons { get; set; }
    }
}
