using UnityEngine;

/// <summary>
/// A pool item that knows its place in its ObjectPool (the pool numbers it). It declares no
/// OnEnable: subclasses have their own.
/// </summary>
public class IndexedPoolItem : MonoBehaviour {
	public int PoolIndex { get; set; }
}
