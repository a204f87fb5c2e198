// Stand-in for an object pool plug-in: prefabs with a BNPoolableObject reuse inactive instances; others are made and destroyed as usual.
using System.Collections.Generic;
using UnityEngine;

// Marks a prefab as pooled; an instance knows the prefab it came from.
public partial class BNPoolableObject : MonoBehaviour
{
	[System.NonSerialized]
	internal GameObject prefab;
}

public static partial class BNObjectPoolController
{
	static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();

	static Stack<GameObject> Pool(GameObject prefab)
	{
		Stack<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new Stack<GameObject>();
		return pool;
	}

	// A new instance, inactive in the pool.
	static GameObject Create(GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		go.SetActive(false);
		go.GetComponent<BNPoolableObject>().prefab = prefab;
		return go;
	}

	public static void Preload(GameObject prefab)
	{
		if (prefab != null && prefab.GetComponent<BNPoolableObject>() != null) Pool(prefab).Push(Create(prefab));
	}

	public static GameObject Instantiate(GameObject prefab)
	{
		return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab.GetComponent<BNPoolableObject>() == null) return (GameObject)Object.Instantiate(prefab, position, rotation);
		var pool = Pool(prefab);
		GameObject go = null;
		while (go == null && pool.Count > 0) go = pool.Pop();
		if (go == null) go = Create(prefab);
		go.transform.position = position;
		go.transform.rotation = rotation;
		go.SetActive(true);
		return go;
	}

	// A pooled instance goes back to its pool inactive; anything else is destroyed.
	public static void Destroy(GameObject go)
	{
		var poolable = go != null ? go.GetComponent<BNPoolableObject>() : null;
		Stack<GameObject> pool;
		if (poolable != null && poolable.prefab != null && pools.TryGetValue(poolable.prefab, out pool))
		{
			go.SetActive(false);
			if (!pool.Contains(go)) pool.Push(go);
		}
		else if (go != null)
		{
			Object.Destroy(go);
		}
	}

	// Destroys the pooled (inactive) instances of the prefab and forgets its pool.
	public static void DestroyPool(GameObject prefab)
	{
		Stack<GameObject> pool;
		if (prefab == null || !pools.TryGetValue(prefab, out pool)) return;
		foreach (var go in pool) if (go != null) Object.Destroy(go);
		pools.Remove(prefab);
	}
}
