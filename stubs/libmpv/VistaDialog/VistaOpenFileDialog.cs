// Stand-in for libmpv's VistaOpenFileDialog, on the WPF Microsoft.Win32.OpenFileDialog.
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace libmpv.VistaDialog
{
    public class VistaOpenFileDialog
    {
        private readonly OpenFileDialog dialog = new OpenFileDialog();

        public bool Multiselect { set => dialog.Multiselect = value; }
        public bool RestoreDirectory { set => dialog.RestoreDirectory = value; }
        public string Title { set => dialog.Title = value; }
        public string Filter { set => dialog.Filter = value; }
        public string FileName
        {
            get => dialog.FileName;
            set
            {
                if (Directory.Exists(value)) { dialog.InitialDirectory = value; dialog.FileName = string.Empty; }
                else dialog.FileName = value;
            }
        }

        public bool? ShowDialog(Window owner) => owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
    }
}
