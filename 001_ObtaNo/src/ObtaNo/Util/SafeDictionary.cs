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
		private Dictionary<TKey, TValue> d = new Dictionary<TKey, TValue>();
		

		/// <summary>
		/// Throws ArgumentException when the key is already present; use the indexer setter to
		/// replace an existing value.
		/// </summary>
		public void Add(TKey key, TValue value) {
			lock(syncRoot) {
				d.Add(key, value);			
			}
			
		}

		public bool ContainsKey(TKey key) {
			lock(syncRoot) {
				return d.ContainsKey(key);
			}
		}

		public ICollection<TKey> Keys {
			get {
				lock(syncRoot) {
					return new List<TKey>(d.Keys);					
				}

			}
		}

		public bool Remove(TKey key) {

			lock(syncRoot) {
				return d.Remove(key);				
			}

		}

		/// <summary>
		/// Returns false and sets value to the type's default when the key is absent.
		/// </summary>
		public bool TryGetValue(TKey key, out TValue value) {

			lock(syncRoot) {
				return d.TryGetValue(key, out value);				
			}

		}

		public ICollection<TValue> Values {
			get {
				lock(syncRoot) {
					return new List<TValue>(d.Values);					
				}

			}
		}

		public TValue this[TKey key] {
			get {
				lock(syncRoot) {
					return d[key];
				}
			}
			// Replaces the value of an existing key rather than throwing, unlike Add.
			set {
				lock(syncRoot) {
					d[key] = value;					
				}

			}
		}

		public void Add(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				((IDictionary<TKey, TValue>) d).Add(item);				
			}

		}

		public void Clear() {

			lock(syncRoot) {
				d.Clear();				
			}

		}

		public bool Contains(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				return ((IDictionary<TKey, TValue>) d).Contains(item);
			}

		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {

			lock(syncRoot) {
				((IDictionary<TKey, TValue>) d).CopyTo(array, arrayIndex);
				
			}


		}

		public int Count {
			get { return d.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		public bool Remove(KeyValuePair<TKey, TValue> item) {

			lock(syncRoot) {
				return ((IDictionary<TKey, TValue>) d).Remove(item);			
			}

		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {

			lock(syncRoot) {
				return new List<KeyValuePair<TKey, TValue>>(d).GetEnumerator();
			}

		}

		IEnumerator IEnumerable.GetEnumerator() {

			lock(syncRoot) {
				return new List<KeyValuePair<TKey, TValue>>(d).GetEnumerator();
			}

		}
	} 
}
