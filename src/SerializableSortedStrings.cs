/*
 * Keeps a string-to-string map as a list of entries sorted by key, so lookups, adds and removals
 * find keys by binary search over Items. Values read through the indexer, GetValue or an entry's
 * Value pass through an optional overrideGetValue hook that may substitute a result, while
 * _baseValue keeps the stored string. Add, AddFastSequential, Remove and Increment report changes
 * to OnChangedCallback. Merge helpers copy another instance's entries, optionally adding or
 * stripping a key prefix. ToNetString and ParseNetString turn the map into a "~"-separated string
 * and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[Serializable]
public class SerializableSortedStrings
{
    [Serializable]
    public class SerializableStringEntry : IComparable<SerializableStringEntry>
    {
        public string Key;
        public string _baseValue;
        [NonSerialized]
        SerializableSortedStrings parent;
        public SerializableStringEntry(string key, string val, SerializableSortedStrings Parent)
        {
            Key = key;
            _baseValue = val;
            parent = Parent;
        }
        
        /// <summary>
        /// Value passes through the parent's override hook; _baseValue holds the stored string.
        /// </summary>
        public string Value 
        {
            get 
            {
                string theValue = _baseValue;
                if (parent != null && parent.overrideGetValue != null)
                {
                    string newValue = null;
                    // The hook receives the key, the stored value and the owning collection;
                    // newValue is used only when the hook returns true, otherwise the stored
                    // string is returned.
                    if (parent.overrideGetValue(Key, _baseValue, parent, out newValue))
                    {
                        theValue = newValue;
                    }
                }
                return theValue;
            }
        }
        public int CompareTo(SerializableStringEntry b)
        {
            // Same culture-sensitive, case-sensitive comparison as Sort, so List.Sort with default
            // ordering and the list order agree.
            return string.Compare(this.Key, b.Key);
        }

        public string ToNetString()
        {
            // Key "a" with value "1" gives "a~1"; the collection's ToNetString joins these pieces
            // with further "~" separators.
            return this.Key + "~" + this.Value;
        }

        public override string ToString()
        {
            return this.Key + "|" + this.Value;
        }
    }

    /// <summary>
    /// Only the comparer inside BinarySearch reads this flag.
    /// </summary>
    public bool CaseSensitive = true;
    public List<SerializableStringEntry> Items;
    /// <summary>
    /// The only constructor that sets OnChangedCallback, so the other constructors fill the list
    /// without notifying anyone.
    /// </summary>
    public SerializableSortedStrings(System.Action<string,string> onChangedCallback)
    {
        Items = new List<SerializableStringEntry>();
        this.OnChangedCallback = onChangedCallback;
    }
    /// <summary>
    /// Arguments alternate key, value; an odd count logs an error and adds nothing.
    /// </summary>
    public SerializableSortedStrings(params string[] parms)
    {
        Items = new List<SerializableStringEntry>();
        AddFastSequential(parms);
    }
    public SerializableSortedStrings(SerializableSortedStrings copyFrom)
    {
        Items = new List<SerializableStringEntry>();
        // Copies through the indexer, so each key goes through Add and takes the source entry's
        // Value after its override hook, not its _baseValue.
        Merge(copyFrom);
    }
    public SerializableSortedStrings(string prefix, SerializableSortedStrings copyFrom)
    {
        Items = new List<SerializableStringEntry>();
        // Example: prefix "p." and source key "hp" store the value under "p.hp".
        MergeAbsorb(prefix, copyFrom);
    }
    public void Add(params string[] parms)
    {
        if (parms.Length % 2 != 0)
        {
            Debug.LogError("[SerializableSortedStrings] Tried to create table with uneven number of hash parameters!");
            return;
        }
        // Replaces the shared search probe with a fresh one owned by this instance before the
        // lookups in the loop.
        DummySearchEntry = new SerializableStringEntry(string.Empty, null, this);
        for (int i = 0; i < parms.Length; i += 2)
        {
            this.Add(parms[i], parms[i + 1]);
        }
    }

    public void Add(string key, string theValue)
    {
        if (Items == null)
        {
            Items = new List<SerializableStringEntry>();
        }
        // A negative result means the key is absent; the new entry is appended and the list
        // re-sorted instead of being inserted at that position.
        int index = BinarySearch(key);
        if (index < 0)
        {
            Items.Add(new SerializableStringEntry(key, theValue, this));
            // Re-sorts the whole list after each new key; use AddFastSequential for bulk loads.
            Sort();
        }
        else
            Items[index]._baseValue = theValue;

        // Fires for both a new key and an overwritten one, passing the raw value rather than an
        // overridden one.
        if (OnChangedCallback != null)
            OnChangedCallback(key, theValue);
    }

    /// <summary>
    /// Appends without duplicate checks and sorts once at the end; duplicate keys stay as separate
    /// entries.
    /// </summary>
    public void AddFastSequential(params string[] parms)
    {
        if (parms.Length % 2 != 0)
        {
            Debug.LogError("[SerializableSortedStrings] Tried to create table with uneven number of hash parameters!");
            return;
        }
        DummySearchEntry = new SerializableStringEntry(string.Empty, null, this);
        for (int i = 0; i < parms.Length; i += 2)
        {
            this.AddFastSequential(parms[i], parms[i + 1]);
        }
        // One sort after all pairs are appended keeps the list searchable.
        Sort();
    }

    public void AddFastSequential(string key, string theValue)
    {
        if (Items == null)
        {
            Items = new List<SerializableStringEntry>();
        }
        // Failures here, including any thrown by the callback, are logged instead of propagated.
        try
        {
            Items.Add(new SerializableStringEntry(key, theValue, this));
            if (OnChangedCallback != null)
                OnChangedCallback(key, theValue);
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
        (SerializableStringEntry x, SerializableStringEntry y) =>
        {
            return string.Compare(x.Key, y.Key);
        });
    }

    public bool Remove(string key)
    {
        if (Items == null)
        {
            return false;
        }
        // Removal is reported with an empty string, the same value the indexer returns for a
        // missing key.
        int index = BinarySearch(key);
        if (index >= 0)
        {
            Items.RemoveAt(index);
            if (OnChangedCallback != null)
                OnChangedCallback(key, string.Empty);
            return true;
        }
        return false;
    }

    public void Merge(SerializableSortedStrings copyFrom)
    {
        if (copyFrom.Items == null)
        {
            return;
        }
        foreach (SerializableStringEntry pair in copyFrom.Items)
        {
            // Each assignment goes through Add, so every new key triggers a full sort and a
            // callback.
            this[pair.Key] = pair.Value;
        }
    }

    public void MergeAbsorb(string prefix, SerializableSortedStrings copyFrom)
    {
        if (copyFrom.Items == null)
        {
            return;
        }
        foreach (SerializableStringEntry pair in copyFrom.Items)
        {
            this[prefix + pair.Key] = pair.Value;
        }
    }

    public void MergeSubset(string prefix, SerializableSortedStrings copyFrom)
    {
        if (copyFrom.Items == null)
        {
            return;
        }
        foreach (SerializableStringEntry pair in copyFrom.Items)
        {
            // Example: prefix "p." with source keys "p.hp" and "q.mp" copies only the first,
            // stored as "hp".
            if (pair.Key.StartsWith(prefix))
            {
                // Replace removes every occurrence of the prefix, not only the leading one.
                this[pair.Key.Replace(prefix, string.Empty)] = pair.Value;
            }
        }
    }

    /// <summary>
    /// Removes straight from Items, so OnChangedCallback is not called; null or empty prefixes
    /// remove nothing.
    /// </summary>
    public void RemoveAllWithPrefix(params string[] prefixes)
    {
        if (Items == null)
        {
            return;
        }
        if (prefixes == null || prefixes.Length <= 0) return;
        // Iterates backwards so RemoveAt does not skip the next entry.
        for (int i = Items.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < prefixes.Length; j++)
            {
                if (Items[i].Key.StartsWith(prefixes[j]))
                {
                    Items.RemoveAt(i);
                    // The entry is gone, so the remaining prefixes are not checked against index
                    // i.
                    break;
                }
            }
        }
    }

    public List<SerializableStringEntry> GetAllWithPrefix(string prefix)
    {
        // Linear scan that returns the live entry objects in key order, so changing an entry's
        // fields changes this collection.
        List<SerializableStringEntry> toReturn = new List<SerializableStringEntry>();
        if (Items == null)
        {
            return toReturn;
        }
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Key.StartsWith(prefix))
            {
                toReturn.Add(Items[i]);
            }
        }
        return toReturn;
    }

    public bool Exists(string key)
    {
        if (Items == null)
        {
            return false;
        }
        int index = BinarySearch(key);
        return index >= 0;
    }

    /// <summary>
    /// Same result as Exists.
    /// </summary>
    public bool Contains(string key)
    {
        return Exists(key);
    }

    internal SerializableStringEntry DummySearchEntry = null;
    /// <summary>
    /// Reuses one entry as the search probe, so concurrent searches on one instance would clash.
    /// </summary>
    public int BinarySearch(string key)
    {
        if (DummySearchEntry == null)
            DummySearchEntry = new SerializableStringEntry(string.Empty, null, this);
        // Only the key is set on the probe; the comparer looks at nothing else.
        DummySearchEntry.Key = key;

        // Case-insensitive search assumes the list is sorted compatibly; Sort always uses the
        // default culture-sensitive comparison.
        return Items.BinarySearch(DummySearchEntry, ComparisonEx.AsComparer<SerializableStringEntry>((SerializableStringEntry a, SerializableStringEntry b) => { return string.Compare(a.Key, b.Key, !CaseSensitive); }));
    }

    /// <summary>
    /// Missing keys read as empty and setting always adds or overwrites.
    /// </summary>
    public string this[string key] { get { return GetValue(key, true); } set { Add(key, value); } }
    /// <summary>
    /// Returns the stored entry itself, or null when the key is absent or Items is null.
    /// </summary>
    public SerializableStringEntry GetEntry(string key)
    {
        if (Items != null)
        {
            int index = BinarySearch(key);
            if (index >= 0)
            {
                return Items[index];
            }
        }
        return null;
    }

    /// <summary>
    /// Return true and set newValue to replace the value; currentValue is empty when the key is
    /// missing.
    /// </summary>
    public delegate bool OverrideGetValue(string key, string currentValue, SerializableSortedStrings allProperties, out string newValue);
    public OverrideGetValue overrideGetValue = null;

    public string GetValue(string key, bool allowOverriding)
    {
        // A missing key starts as empty, and the hook can still supply a value for it.
        string theValue = string.Empty;
        if (Items != null)
        {
            int index = BinarySearch(key);
            if (index >= 0)
            {
                theValue = Items[index]._baseValue;
            }
        }
        if (allowOverriding && overrideGetValue != null)
        {
            string newValue = null;
            if (overrideGetValue(key, theValue, this, out newValue))
            {
                theValue = newValue;
            }
        }
        return theValue;
    }

    /// <summary>
    /// Listeners are notified twice: once by the setter and once here.
    /// </summary>
    public int Increment(string key, int amt = 1)
    {
        // Starts from the indexer value, which has passed the override hook, and stores the sum as
        // the new base value.
        int val = this[key].Int() + amt;
        this[key] = val.ToString();
        if (OnChangedCallback != null)
            OnChangedCallback(key, val.ToString());

        return val;
    }
    
    public float Increment(string key, float amt = 1)
    {
        float val = this[key].Float() + amt;
        // float.ToString uses the current culture, so the stored decimal separator follows it.
        this[key] = val.ToString();
        if (OnChangedCallback != null)
            OnChangedCallback(key, val.ToString());
        return val;
    }
    public static SerializableSortedStrings ParseNetString(string netString)
    {
        if (string.IsNullOrEmpty(netString))
        {
            // The params constructor with no arguments yields an empty collection.
            return new SerializableSortedStrings();
        }
        // Example: "a~1~b~2" gives a=1, b=2; a "~" inside a key or value shifts the pairs.
        return new SerializableSortedStrings(netString.Split('~'));
    }

    public string ToNetString()
    {
        StringBuilder sb = new StringBuilder();
        if (Items != null)
        {
            foreach (SerializableStringEntry pair in Items)
            {
                sb.Append(pair.ToNetString() + "~");
            }
        }
        // Drops the trailing "~" left after the last pair, so one entry a=1 gives "a~1".
        if (sb.Length > 0)
            sb.Length--;
        return sb.ToString();
    }
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        if (Items != null)
        {
            foreach (SerializableStringEntry pair in Items)
            {
                sb.Append("\t" + pair.Key + " | " + pair.Value + "\n");
            }
        }
        return sb.ToString();
    }
    public string ToString(bool allowValueOverride)
    {
        StringBuilder sb = new StringBuilder();
        if (Items != null)
        {
            foreach (SerializableStringEntry pair in Items)
            {
                // With false, the stored _baseValue is shown and the override hook is bypassed.
                sb.Append("\t" + pair.Key + " | " + (allowValueOverride ? pair.Value : pair._baseValue) + "\n");
            }
        }
        return sb.ToString();
    }
    public string ToStringOneLine()
    {
        StringBuilder sb = new StringBuilder();
        if (Items != null)
        {
            foreach (SerializableStringEntry pair in Items)
            {
                // Each pair ends with ", ", including the last.
                sb.Append(pair.Key + " | " + pair.Value + ", ");
            }
        }
        return sb.ToString();
    }

    public int Count
    {
        get
        {
            return (Items != null) ? Items.Count : 0;
        }
    }

    /// <summary>
    /// Clears without calling OnChangedCallback.
    /// </summary>
    public void Clear()
    {
        if (Items != null)
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// Receives the key and the new value, or an empty string on removal.
    /// </summary>
    public System.Action<string, string> OnChangedCallback = null;
}
