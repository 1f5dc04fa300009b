// Stand-in for SimpleJson's JsonObject (with the game's additions TryGet, TrySet, KeysArray): a
// string → value dictionary that keeps insertion order; ToString gives compact JSON.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : OrderedDictionary<string, object>
    {
        /// <summary>The value at an insertion position.</summary>
        public object this[int index] => GetAt(index).Value;

        /// <summary>The keys in insertion order.</summary>
        public string[] KeysArray => new List<string>(Keys).ToArray();

        /// <summary>
        /// Follows a key path through nested objects (a key's text) and lists (an integer index);
        /// null when any step is missing.
        /// </summary>
        public object TryGet(params object[] path)
        {
            object current = this;
            foreach (object key in path)
            {
                if (current is IDictionary<string, object> dict)
                {
                    if (key == null || !dict.TryGetValue(key.ToString(), out current)) return null;
                }
                else if (current is IList list && key != null && int.TryParse(key.ToString(), out int i))
                {
                    if (i < 0 || i >= list.Count) return null;
                    current = list[i];
                }
                else
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>Sets (adds or replaces) one key.</summary>
        public void TrySet(string key, object value)
        {
            this[key] = value;
        }

        /// <summary>
        /// The last element is the value, the ones before it the key path; missing or non-object
        /// steps on the way become new JsonObjects.
        /// </summary>
        public void TrySet(params object[] pathThenValue)
        {
            if (pathThenValue.Length < 2) throw new ArgumentException("TrySet needs a key and a value");
            JsonObject current = this;
            for (int i = 0; i < pathThenValue.Length - 2; i++)
            {
                string key = pathThenValue[i].ToString();
                if (!(current.TryGetValue(key, out object next) && next is JsonObject obj))
                {
                    obj = new JsonObject();
                    current[key] = obj;
                }
                current = obj;
            }
            current[pathThenValue[pathThenValue.Length - 2].ToString()] = pathThenValue[pathThenValue.Length - 1];
        }

        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }

    /// <summary>A JSON array (any values); ToString gives compact JSON.</summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }
}
