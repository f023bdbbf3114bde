/*
 * Wraps a Dictionary behind IDictionary so that reads and writes of entries are forwarded to the
 * inner dictionary inside a lock on one shared object, letting several threads use the map without
 * their calls interleaving. The members that take a KeyValuePair cast the inner map to IDictionary
 * to reach the Dictionary's explicit interface methods.
 */
using System.Collections.Generic;
using System.Collections;

namespace ObtaNo.Util {

	/// <summary>
	/// A fun wrapper around dictionary that waits for it to become unlocked.
	/// </summary>
	public class SafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Every call that reads or changes the entries takes this lock, so reads, adds, removes,
		/// sets and clears from different threads run one at a time; Keys, Values and enumeration
		/// give copies.
		/// </summary>
		private readonly object syncRoot = new object();
		private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
		

		/// <summary>
		/// As with Dictionary, adding a key that is already present throws instead of overwriting;
		/// use the indexer to replace a value.
		/// </summary>
		public void Add(TKey key, TValue value) {
			lock(syncRoot) {
				dictionary.Add(key, value);			
			}
			
		}

		public bool ContainsKey(TKey key) {
			lock(syncRoot) {
				return dictionary.ContainsKey(key);
			}
		}

		public ICollection<TKey> Keys {
			get {
				lock(syncRoot) {
					return new List<TKey>(dictionary.Keys);					
				}

			}
		}

		public bool Remove(TKey key) {

			lock(syncRoot) {
				return dictionary.Remove(key);				
			}

		}

		public bool TryGetValue(TKey key, out TValue value) {

			lock(syncRoot) {
				return dictionary.TryGetValue(key, out value);				
			}

		}

		public ICollection<TValue> Values {
			get {
				lock(syncRoot) {
					return new List<TValue>(dictionary.Values);					
				}

			}
		}

		/// <summary>
		/// Reading a missing key throws KeyNotFoundException; setting adds the key or overwrites
		/// its value.
		/// </summary>
		public TValue this[TKey key] {
			get {
				lock(syncRoot) {
					return dictionary[key];
				}
			}
			set {
				lock(syncRoot) {
					dictionary[key] = value;					
				}

			}
		}

		public void Add(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				((IDictionary<TKey, TValue>) dictionary).Add(item);				
			}

		}

		public void Clear() {

			lock(syncRoot) {
				dictionary.Clear();				
			}

		}

		/// <summary>
		/// True only when the key is present and its stored value equals the pair's value.
		/// </summary>
		public bool Contains(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				return ((IDictionary<TKey, TValue>) dictionary).Contains(item);
			}

		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {

			lock(syncRoot) {
				((IDictionary<TKey, TValue>) dictionary).CopyTo(array, arrayIndex);
				
			}


		}

		public int Count {
			get { return dictionary.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// Removes the entry only if the key maps to an equal value; a matching key with a
		/// different value stays.
		/// </summary>
		public bool Remove(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				return ((IDictionary<TKey, TValue>) dictionary).Remove(item);			
			}

		}

		/// <summary>
		/// Enumerates a list copied under the lock, so callers may add or remove entries while
		/// looping without the enumerator failing, but they will not see those changes.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {

			lock(syncRoot) {
				return new List<KeyValuePair<TKey, TValue>>(dictionary).GetEnumerator();
			}

		}

		IEnumerator IEnumerable.GetEnumerator() {

			lock(syncRoot) {
				return new List<KeyValuePair<TKey, TValue>>(dictionary).GetEnumerator();
			}

		}
	} 
}
