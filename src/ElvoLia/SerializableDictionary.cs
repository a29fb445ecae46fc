/*
 * Stores key/value pairs in a list that both Unity and Newtonsoft.Json serialize, and keeps a
 * separate, non-serialized map from each key to its index in that list for fast lookups. The map
 * is built lazily from the list on first access. After Unity deserialization it is rebuilt by
 * replacing the Lazy wrapper, so the list stays the source of truth. Additions append to the end
 * of the list, and removals shift later entries down and rewrite their indices, keeping both
 * structures in step. Entries keep list insertion order, and a null list or index field is
 * recreated on demand before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// The non-generic base of every SerializableDictionary, one type that an editor drawer can target for all of them.
    /// </summary>
    [Serializable]
    public abstract class SerializableDictionary
    {
    }

    /// <summary>
    /// 
    /// Serializable dictionary for Unity and Json. (Unofficial Newtonsoft.Json.Dictionary Wrapper.)
    /// 
    /// This implementation relies on an internal list of key->value pairs for serialization and deserialization.
    /// 
    /// To keep key/value pairs references from being replaced and causing <see cref="InvalidOperationException"/>
    /// this implementation also relies on having an internal <see cref="Dictionary{TKey, Int32}"/> for key to index
    /// position in the internal list for quick key lookups and maintenance
    /// 
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : SerializableDictionary, IDictionary<TKey, TValue>,
        ISerializationCallbackReceiver
    {
        /// <summary>
        /// Keeps track of the index position of the keys.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private Lazy<Dictionary<TKey, uint>> keyPositions;

        /// <summary>
        /// All internal lookups go through this property rather than the field, so a null list or
        /// unset Lazy is recreated first. The first read then builds the index from the list's
        /// current contents.
        /// </summary>
        [JsonIgnore]
        private Dictionary<TKey, uint> KeyPositions
        {
            get
            {
                ArrayInstance();
                return keyPositions.Value;
            }
        }

        /// <summary>
        /// <see cref="KeyValuePair{TKey, TValue}"/> list that is what is being serialized.
        /// </summary>
        [JsonProperty("list_SerDic")]
        [SerializeField]
        private List<SerializableKeyValuePair> list = new List<SerializableKeyValuePair>();

        #region Ctors

        /// <summary>
        /// Starts empty; PostInit sets up the lazy index over the empty list.
        /// </summary>
        public SerializableDictionary()
        {
            PostInit();
        }

        /// <summary>
        /// Copies by enumerating the other dictionary in its list order and adding each pair, so
        /// the copy has its own list and index. A null argument throws after PostInit has already
        /// run.
        /// </summary>
        public SerializableDictionary(SerializableDictionary<TKey, TValue> other)
        {
            PostInit();
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            foreach (var v in other)
            {
                Add(v.Key, v.Value);
            }
        }

        /// <summary>
        /// Each pair goes through Add, which fills the index as it goes; the source's enumeration
        /// order becomes the list order.
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            list = new List<SerializableKeyValuePair>();
            PostInit();
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            foreach (var v in dictionary)
            {
                Add(v.Key, v.Value);
            }
        }

        /// <summary>
        /// Newtonsoft.Json is directed to this constructor for deserialization. A null sequence
        /// yields an empty dictionary instead of throwing, unlike the public constructors.
        /// </summary>
        [JsonConstructor]
        internal SerializableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            PostInit();
            if (pairs == null)
            {
                return;
            }

            foreach (var v in pairs)
            {
                Add(v.Key, v.Value);
            }
        }

        #endregion

        /// <summary>
        /// Ensures the list exists and installs a fresh Lazy index that will be computed from the
        /// list on first use, discarding any index built earlier.
        /// </summary>
        private void PostInit()
        {
            if (list == null)
            {
                list = new List<SerializableKeyValuePair>();
            }

            keyPositions = new Lazy<Dictionary<TKey, uint>>(KeyPositionsFactory);
        }

        /// <summary>
        /// Unlike PostInit, this keeps an existing Lazy, so an index already built is reused; it
        /// only fills in fields that are null.
        /// </summary>
        private void ArrayInstance()
        {
            if (list == null)
            {
                list = new List<SerializableKeyValuePair>();
            }

            if (keyPositions == null)
            {
                keyPositions = new Lazy<Dictionary<TKey, uint>>(KeyPositionsFactory);
            }
        }

        /// <summary>
        /// Builds the key-to-index map by scanning the list in order, skipping null entries while
        /// still counting their slots, so each key maps to its real list index. For the list [a,
        /// null, b] the result is a→0, b→2.
        /// </summary>
        private Dictionary<TKey, uint> KeyPositionsFactory()
        {
            if (list is null)
            {
                list = new List<SerializableKeyValuePair>();
            }

            var keyPositionsLocal = new Dictionary<TKey, uint>(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                var serializablePair = list[i];
                if (serializablePair == null)
                {
                    continue;
                }

                // The list alone does not forbid duplicate keys, so they are reported here, on the
                // first lookup after loading, rather than one being silently kept.
                if (keyPositionsLocal.ContainsKey(serializablePair.Key))
                {
                    throw new InvalidOperationException("Key " + serializablePair.Key + " exists twice.");
                }

                keyPositionsLocal.Add(serializablePair.Key, (uint)i);
            }

            return keyPositionsLocal;
        }

        #region Static format

        /// <summary>
        /// Same as the IDictionary constructor, with the null check made before any construction.
        /// </summary>
        public static SerializableDictionary<TKey, TValue> FromDictionary(IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            return new SerializableDictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Builds a separate Dictionary from the enumerated pairs, so later additions or removals
        /// on either one do not affect the other.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary(SerializableDictionary<TKey, TValue> serializableDictionary)
        {
            if (serializableDictionary == null)
            {
                throw new ArgumentNullException(nameof(serializableDictionary));
            }

            return new Dictionary<TKey, TValue>(serializableDictionary);
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            return new Dictionary<TKey, TValue>(this);
        }

        #endregion Static format

        #region ISerializationCallbackReceiver

        public void OnBeforeSerialize()
        {
        } // Not needed since its a serialized list

        /// <summary>
        /// The list has just been replaced with loaded data, so the old index may point to wrong
        /// slots; a new Lazy makes the next access rebuild it from the loaded list.
        /// </summary>
        public void OnAfterDeserialize()
        {
            keyPositions = new Lazy<Dictionary<TKey, uint>>(KeyPositionsFactory);
        } // Needed to refresh index nodes

        #endregion

        public TValue this[TKey key]
        {
            get
            {
                // A missing key makes the index lookup throw KeyNotFoundException, as Dictionary's
                // indexer does.
                var index = KeyPositions[key];
                var keypair = list[(int)index];
                return keypair.Value;
            }
            set
            {
                // An existing key keeps its slot and only its value is replaced in place, so list
                // order and the pair object are unchanged.
                if (KeyPositions.TryGetValue(key, out var index))
                {
                    list[(int)index].SetValue(value);
                }
                else
                {
                    // A new key is appended: with three entries it is indexed 3, then the list
                    // grows to four, keeping index and list in step.
                    KeyPositions.Add(key, (uint)list.Count);
                    list.Add(new SerializableKeyValuePair(key, value));
                }
            }
        }

        [JsonIgnore]
        public ICollection<TKey> Keys
        {
            get
            {
                // Returns a new snapshot in list order, not a live view, so later changes to the
                // dictionary are not reflected in it.
                var output = new List<TKey>(list.Count);
                foreach (var serializablePair in list)
                {
                    if (serializablePair != null)
                    {
                        output.Add(serializablePair.Key);
                    }
                }

                return output;
            }
        }

        [JsonIgnore]
        public ICollection<TValue> Values
        {
            get
            {
                // Values come out in the same list order as Keys, skipping the same null slots, so
                // the two snapshots line up position by position.
                var output = new List<TValue>(list.Count);
                foreach (var serializablePair in list)
                {
                    if (serializablePair != null)
                    {
                        output.Add(serializablePair.Value);
                    }
                }

                return output;
            }
        }

        public void Add(TKey key, TValue value)
        {
            // Duplicate keys are rejected before anything is written, so a failed Add leaves both
            // structures unchanged.
            if (KeyPositions.ContainsKey(key))
            {
                throw new ArgumentException("Key already exists", nameof(key));
            }

            KeyPositions.Add(key, (uint)list.Count);
            list.Add(new SerializableKeyValuePair(key, value));
        }

        public bool ContainsKey(TKey key)
        {
            return KeyPositions.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            if (!KeyPositions.TryGetValue(key, out var index))
            {
                return false;
            }

            // Removing from the middle shifts every later entry down one slot. With keys [a, b, c]
            // at 0, 1, 2, removing b leaves [a, c], and the loop below resets c from 2 to 1;
            // without it, c would point past the end of the list.
            var keypos = KeyPositions;
            keypos.Remove(key);

            list.RemoveAt((int)index); //Remove at the position

            //Decrement all positions after this point to maintain sync for the keys
            for (var i = index; i < list.Count; i++)
            {
                keypos[list[(int)i].Key] = i;
            }

            return true;
        }

        /// <summary>
        /// A missing key returns false with value set to the type's default instead of throwing.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (KeyPositions.TryGetValue(key, out var index))
            {
                value = list[(int)index].Value;
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Copies the Keys snapshot into a List the caller can change freely.
        /// </summary>
        public List<TKey> GetListOfKeys()
        {
            return new List<TKey>(Keys);
        }

        public List<TValue> GetListOfValues()
        {
            return new List<TValue>(Values);
        }

        [JsonIgnore]
        public int Count
        {
            // Reads the list length directly, giving 0 when the list is null.
            get { return list?.Count ?? 0; }
        }

        [JsonIgnore]
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Add <see cref="KeyValuePair{TKey, TValue}"/> type to the KeyPositions dictionary and list.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Clears previously saved key and value list as well as the hashed Keys.
        /// </summary>
        public void Clear()
        {
            // Both are cleared together; clearing only the list would leave index entries pointing
            // at slots that no longer exist.
            list.Clear();
            KeyPositions.Clear();
        }

        /// <summary>
        /// Checks if both the key and value exist and then returns true.
        /// </summary>
        /// <param name="item">Make sure this is already <see cref="KeyValuePair{TKey, TValue}"/></param>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Values are compared with TValue's default equality comparer, so reference types
            // without an Equals override match only the same instance.
            return TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        /// <summary>
        /// Copies <see cref="KeyValuePair{TKey, TValue}"/>
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            // These checks match ICollection.CopyTo: arrayIndex may equal the array length only
            // when there is nothing to copy, and the space from arrayIndex must hold Count pairs.
            if (arrayIndex < 0 || arrayIndex > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(arrayIndex));
            }

            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentException("arrayIndex", nameof(array));
            }

            // Pairs are written in list order starting at arrayIndex.
            foreach (var serializablePair in list)
            {
                array[arrayIndex] = new KeyValuePair<TKey, TValue>(serializablePair.Key, serializablePair.Value);
                ++arrayIndex;
            }
        }

        /// <summary>
        /// Remove the keypair value from the dictionary.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // The pair is removed only if the key is present and its value matches, so a matching
            // key with a different value is left alone.
            if (!Contains(item))
            {
                return false;
            }

            return Remove(item.Key);
        }

        /// <summary>
        /// Will attempt to get an enumerator.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Null slots are skipped, and pairs are yielded in list order as new KeyValuePair
            // instances.
            foreach (var serializablePair in list)
            {
                if (serializablePair is null)
                {
                    continue;
                }

                yield return new KeyValuePair<TKey, TValue>(serializablePair.Key, serializablePair.Value);
            }
        }

        /// <summary>
        /// GetEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Secondary representation of the key and value.
        /// </summary>
        [Serializable]
        internal class SerializableKeyValuePair
        {
            /// <summary>
            /// Sets the value.
            /// </summary>
            public void SetValue(TValue value) => Value = value;

            /// <summary>
            /// The parameters are bound to the same JSON names as the fields, so Newtonsoft.Json
            /// can pass both stored values straight to this constructor.
            /// </summary>
            [JsonConstructor]
            public SerializableKeyValuePair([JsonProperty("Key_SerDic")] TKey key, [JsonProperty("Value_SerDic")] TValue value)
            {
                Key = key;
                Value = value;
            }

            /// <summary>
            /// In this code Key is assigned only by the constructor, which keeps the index built
            /// from it valid; afterwards only Value changes, through SetValue.
            /// </summary>
            [JsonProperty("Key_SerDic")]
            [SerializeField]
            internal TKey Key;

            /// <summary>
            /// Stored under its own JSON name alongside the key. SetValue changes it in place, so
            /// the pair object in the list stays the same.
            /// </summary>
            [JsonProperty("Value_SerDic")]
            [SerializeField]
            internal TValue Value;
        }
    }
}
