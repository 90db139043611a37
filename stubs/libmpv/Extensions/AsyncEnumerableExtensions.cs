// Stand-in for libmpv's collection helpers: ordered (and one throttled parallel) loops over sequences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace libmpv.Extensions
{
    public static class AsyncEnumerableExtensions
    {
        public static void ForEachEnumerable<T>(this IEnumerable<T> source, Action<T> action, CancellationToken token = default)
        {
            foreach (T item in source)
            {
                if (token.IsCancellationRequested) return;
                action(item);
            }
        }

        public static void ForEachEnumerable<T>(this IEnumerable<T> source, Action<T, int> action, int startIndex, CancellationToken token = default)
        {
            int index = startIndex;
            foreach (T item in source)
            {
                if (token.IsCancellationRequested) return;
                action(item, index++);
            }
        }

        public static void ForEachEnumerable(this IEnumerable source, Action<object> action, CancellationToken token = default)
        {
            foreach (object item in source)
            {
                if (token.IsCancellationRequested) return;
                action(item);
            }
        }

        public static void ForEachStoppable<T>(this IEnumerable<T> source, Action<T> action, Func<bool> stop, CancellationToken token)
        {
            foreach (T item in source)
            {
                if (token.IsCancellationRequested || stop()) return;
                action(item);
            }
        }

        public static async Task ForEachAsync<T>(this IEnumerable source, Func<T, int, Task> func, int startIndex = 0)
        {
            int index = startIndex;
            foreach (object item in source)
                await func((T)item, index++);
        }

        public static async Task ParallelForEachAsync<T>(this IEnumerable<T> source, Func<T, CancellationToken, Task> body, int maxDegreeOfParallelism, CancellationToken token)
        {
            var items = new List<T>(source);
            using (var gate = new SemaphoreSlim(Math.Max(1, maxDegreeOfParallelism)))
            {
                var tasks = new List<Task>();
                foreach (T item in items)
                {
                    if (token.IsCancellationRequested) break;
                    await gate.WaitAsync().ConfigureAwait(false);
                    tasks.Add(Task.Run(async () =>
                    {
                        try { if (!token.IsCancellationRequested) await body(item, token).ConfigureAwait(false); }
                        catch (OperationCanceledException) when (token.IsCancellationRequested) { }
                        finally { gate.Release(); }
                    }));
                }
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }

        public static bool AnyEnumerable<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
                if (predicate(item)) return true;
            return false;
        }

        public static int IndexOfEnumerable<T>(this IEnumerable source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (object item in source)
            {
                if (item is T t && predicate(t)) return index;
                index++;
            }
            return -1;
        }
    }
}
