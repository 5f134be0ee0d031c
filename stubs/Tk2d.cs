// Stand-in for tk2d (2D Toolkit): sprites keep the name they are set to, text meshes their text, the animator its clip.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public string spriteName;
	/// <summary>
	/// Any name is kept here; tk2d looks it up in the sprite collection.
	/// </summary>
	public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSlicedSprite : tk2dSprite {}

public class tk2dTextMesh : MonoBehaviour {
	public string text;
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public string clip;
	public bool playing;
	public void Play(string name) { clip = name; playing = true; }
	public void Stop() { playing = false; }
}

public class tk2dSpriteCollectionData : MonoBehaviour {}
