// Stand-in for iTween: ScaleTo scales the object to "x" and "y" over "time" (1 s when not given), then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	Hashtable args;
	Vector3 from;
	float done;

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for(int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		var t = target.AddComponent<iTween>();
		t.args = args;
		t.from = target.transform.localScale;
	}

	float Get(string key, float otherwise) { return args[key] == null ? otherwise : Convert.ToSingle(args[key]); }

	void Update() {
		done = Math.Min(1, done + Time.deltaTime / Get("time", 1));
		// Linear here; iTween's default ease is easeOutExpo.
		transform.localScale = from + (new Vector3(Get("x", from.x), Get("y", from.y), from.z) - from) * done;
		if(done < 1) return;
		Destroy(this);
		if(args["oncomplete"] != null) ((GameObject)args["oncompletetarget"] ?? gameObject).SendMessage((string)args["oncomplete"]);
	}
}
