// Stand-in for AlbeLix.Collections.SerializableDictionary (the maker's library, not available):
// a dictionary, as its callers only read it.
using System.Collections.Generic;

namespace AlbeLix.Collections
{
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
