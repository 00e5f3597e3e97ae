using System;
using System.Collections.Generic;

namespace SpaceCraft
{
    // A dictionary that can be set in the inspector (e.g. items and their counts).
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
