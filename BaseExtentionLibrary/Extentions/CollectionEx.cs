/*
 * Extension helpers for lists: an in-place Fisher–Yates shuffle over one shared Random, locked
 * because Random is not thread-safe, and adding a sequence to an ObservableCollection item by
 * item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BaseExtentionLibrary.Extentions
{
    public static class CollectionEx
    {
        private static readonly Random random = new Random();

        public static void Shuffle<T>(this IList<T> list)
        {
            lock (random)
            {
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    T item = list[i];
                    list[i] = list[j];
                    list[j] = item;
                }
            }
        }

        public static void xAddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // Each Add raises its own CollectionChanged event.
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
