using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Adding several items to and sorting an ObservableCollection in place.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items.ToList())
                collection.Add(item);
        }

        /// <summary>
        /// Reorders the items by key with Move, so bound views keep their item containers.
        /// </summary>
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector, bool ascending)
        {
            var sorted = ascending ? collection.OrderBy(keySelector).ToList() : collection.OrderByDescending(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int old = collection.IndexOf(sorted[i]);
                if (old != i)
                    collection.Move(old, i);
            }
        }
    }
}
