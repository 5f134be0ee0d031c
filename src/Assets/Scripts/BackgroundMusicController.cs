/*
 * Keeps a single looping music player: Instance finds the live controller or makes one, and Awake
 * lets the first controller keep its object and destroys the object of any later one. The first
 * controller adds an AudioSource whose volume comes from the saved music setting, at Awake and
 * whenever CheckBGMusicState runs again.
 */
using UnityEngine;

/// <summary>
/// 背景音樂控制器
/// </summary>
public class BackgroundMusicController : MonoBehaviour {
	
	private static BackgroundMusicController instance;
	
	// 背景音樂播放器引用
	AudioSource audioSrc;
	
	public static BackgroundMusicController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(BackgroundMusicController)) as BackgroundMusicController;
				if (instance == null)
					instance = new GameObject("BackgroundMusicController").AddComponent<BackgroundMusicController>();
			}
			return instance;
		}
	}
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			//加入的物件不可以刪掉
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}
		// Only the kept instance gets here, because a duplicate returns right after destroying its
		// object.
		audioSrc = gameObject.AddComponent<AudioSource>();
		CheckBGMusicState();
	}
	
	/// <summary>
	/// 循環播放指定音樂
	/// </summary>
	public void Play(AudioClip clip)
	{
		audioSrc.clip = clip;
		audioSrc.loop = true;
		audioSrc.Play();
	}
	
	public void CheckBGMusicState(){
		
		// On plays at half volume and off mutes; the clip keeps playing either way.
		if(PlayerPrefsController.Instance.bgMusicState == AudioState.turnOn){
			audioSrc.volume = 0.5f;
		}
		else{
			audioSrc.volume = 0f;
		}
		
	}
}
