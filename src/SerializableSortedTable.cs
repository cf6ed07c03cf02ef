/*
 * Keeps string keys mapped to object values in a list sorted by key, where lookups use
 * List.BinarySearch with SerializableEntry.CompareTo. Add inserts and re-sorts or overwrites an
 * existing value, while AddFastUnsortedNoDuplicate only appends and leaves ordering to a later
 * Sort. Remove and the read-only indexer search the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableSortedTable
{
    [Serializable]
    public class SerializableEntry : IComparable<SerializableEntry>
    {
        public string Key;
        public object Value;
        public SerializableEntry(string key, object val)
        {
            Key = key;
            Value = val;
        }
        public int CompareTo(SerializableEntry b)
        {
            // Same culture-sensitive comparison as Sort, so the sorted order matches what
            // BinarySearch expects.
            return string.Compare(this.Key, b.Key);
        }

        public override string ToString()
        {
            return this.Key + "|" + this.Value;
        }
    }
    public List<SerializableEntry> Items;

    public void Add(string key, object theValue)
    {
        if (Items == null)
        {
            Items = new List<SerializableEntry>();
        }
        // The null-valued probe only carries the key for CompareTo.
        int index = Items.BinarySearch(new SerializableEntry(key, null));
        if (index < 0)
        {
            Items.Add(new SerializableEntry(key, theValue));
            // Appending breaks the ordering, so the whole list is re-sorted before the next
            // search.
            Sort();
        }
        else
            Items[index].Value = theValue;
    }

    /// <summary>
    /// Leaves the list unsorted; call Sort before any lookup or Add, or binary search may miss
    /// keys.
    /// </summary>
    public void AddFastUnsortedNoDuplicate(string key, object theValue)
    {
        if (Items == null)
        {
            Items = new List<SerializableEntry>();
        }
        try
        {
            Items.Add(new SerializableEntry(key, theValue));
        }
        catch (Exception e)
        {
            Debug.LogError("SerializableSortedStrings Error: " + e.ToString());
        }
    }

    public void Sort()
    {
        if (Items == null)
        {
            return;
        }
        Items.Sort(
        (SerializableEntry x, SerializableEntry y) =>
        {
            return string.Compare(x.Key, y.Key);
        });
    }

    public bool Remove(string key)
    {
        // Nothing to remove if nothing was ever added, since Items is still null.
        if (Items == null)
        {
            return false;
        }
        int index = Items.BinarySearch(new SerializableEntry(key, null));
        if (index >= 0)
        {
            Items.RemoveAt(index);
            return true;
        }
        return false;
    }

    public object this[string key]
    {
        get
        {
            if (Items != null)
            {
                // A missing key and a key stored with a null value both read as null.
                int index = Items.BinarySearch(new SerializableEntry(key, null));
                if (index >= 0)
                {
                    return Items[index].Value;
                }
            }
            return null;
        }
    }

    public static int Compare(SerializableEntry a, SerializableEntry b)
    {
        // Same ordering as CompareTo and Sort.
        return string.Compare(a.Key, b.Key);
    }
    public IEnumerator<SerializableEntry> GetEnumerator()
    {
        // Lets foreach walk the entries in their current list order.
        return Items.GetEnumerator();
    }
}
