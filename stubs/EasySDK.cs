// Stand-in for EasySDK, the phone's share and feedback service: it logs what it is handed.
using UnityEngine;

public static class EasySDK {
	public static void CallShare(string title, string text) { Debug.Log("share: " + text); }
	public static void CallFeedBack() { Debug.Log("feedback"); }
}
