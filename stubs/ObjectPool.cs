// Stand-in for the ObjectPool extensions: Spawn takes a recycled copy of the prefab or instantiates one, places and activates it; Recycle deactivates it and keeps it for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool {
	// The free copies of each prefab, under the prefab and under each of its copies.
	static Dictionary<Component, List<Component>> pools = new();

	public static void CreatePool<T>(this T prefab) where T : Component {
		if(!pools.ContainsKey(prefab)) pools[prefab] = new List<Component>();
	}

	public static T Spawn<T>(this T prefab, Vector3 position) where T : Component {
		prefab.CreatePool();
		var free = pools[prefab];
		var o = free.Count > 0 ? (T)free[0] : Object.Instantiate(prefab);
		free.Remove(o);
		pools[o] = free;
		o.transform.position = position;
		o.gameObject.SetActive(true);
		return o;
	}

	public static void Recycle<T>(this T obj) where T : Component {
		obj.gameObject.SetActive(false);
		pools[obj].Add(obj);
	}
}
