/*
 * Adds items to a ReactiveCollection one Add at a time in enumeration order, so each item raises
 * its own change notification.
 */
using System.Collections.Generic;
using Reactive.Bindings;

namespace FenveLia.ProcessorControl.Launcher
{
    public static class ReactiveCollectionExtensions
    {
        public static void AddRange<T>(this ReactiveCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
