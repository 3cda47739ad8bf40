using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects under a parent, in child order, each by its T component; an inactive one is free.
/// </summary>
public class ObjectPool<T> where T : Component {
	
	public List<T> Items { get; private set; }
	int next;
	
	public ObjectPool(Transform parent) {
		Items = new List<T>();
		foreach (Transform child in parent) {
			T item = child.GetComponent<T>();
			IndexedPoolItem indexed = item as IndexedPoolItem;
			if (indexed) {
				indexed.PoolIndex = Items.Count;
			}
			Items.Add(item);
		}
	}
	
	public T this[int index] {
		get { return Items[index]; }
	}
	
	/// <summary>
	/// The next inactive item after the last one handed out, or null when all are in use.
	/// </summary>
	public T GetNextObject() {
		for (int i = 0; i < Items.Count; i++) {
			T item = Items[(next + i) % Items.Count];
			if (!item.gameObject.active) {
				next = (next + i + 1) % Items.Count;
				return item;
			}
		}
		return null;
	}
}
