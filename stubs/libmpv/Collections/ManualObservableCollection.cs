// Stand-in for libmpv's ManualObservableCollection: an observable collection whose range operations raise one Reset.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace libmpv.Collections
{
    public class ManualObservableCollection<T> : ObservableCollection<T>
    {
        public ManualObservableCollection()
        {
        }

        public ManualObservableCollection(List<T> list) : base(list)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (T item in items) Items.Add(item);
            RaiseReset();
        }

        public void ReplaceRange(IEnumerable<T> items, CancellationToken token)
        {
            CheckReentrancy();
            Items.Clear();
            foreach (T item in items)
            {
                if (token.IsCancellationRequested) break;
                Items.Add(item);
            }
            RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
