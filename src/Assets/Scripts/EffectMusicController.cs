/*
 * Keeps one persistent sound-effect player. Instance finds or creates the component, and Awake
 * keeps the first copy across scene loads and destroys any later one. Setup makes sure an
 * AudioSource exists. Play and PlayButtonAudio move the object to the main camera's position
 * before playing a clip once. Volume follows the saved sound-effect setting.
 */
using UnityEngine;

/// <summary>
/// 音效控制器
/// </summary>
public class EffectMusicController : MonoBehaviour {
	
	/// <summary>
	/// Set by Awake for the first copy, or by Instance when it is read before any Awake has run.
	/// </summary>
	private static EffectMusicController instance;
	
	// 音效播放器引用
	AudioSource audioSrc;
	// 按钮点击音效
	AudioClip buttonAudioClip;
	
	GameObject cameraTemp;
	
	public static EffectMusicController Instance
    {
        get
        {
            if (instance == null)
            {
                // An existing instance in the scene is preferred; a new "AudioController" object
                // is created only when none is found.
                instance = FindObjectOfType(typeof(EffectMusicController)) as EffectMusicController;
                if (instance == null)
                    instance = new GameObject("AudioController").AddComponent<EffectMusicController>();
            }
            return instance;
        }
    }
	
	void Awake()
    {
		cameraTemp = GameObject.FindGameObjectWithTag("MainCamera");
        if (instance == null)
        {
            instance = this;
            //加入的物件不可以刪掉
            DontDestroyOnLoad(gameObject);
			// Only the surviving first copy loads the button clip.
			buttonAudioClip = Resources.Load("button_click") as AudioClip;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
		// Duplicates return before this point, so only the kept copy sets up its AudioSource.
		Setup();
    }
	
	void Setup()
    {
		// 如果音效播放器為空
        if(audioSrc == null)
        {
			// 取得本物件上音效播放器的引用
            audioSrc = gameObject.GetComponent<AudioSource>();
        }
		
		// 如果取不到音效播放器的引用，則新增此組件
        if (audioSrc == null)
        {
			// 該物件下放置相關組件
            audioSrc = gameObject.AddComponent<AudioSource>();
            // 開始事件時取消撥放
			audioSrc.playOnAwake = false;
			
			// Volume is synced only when the AudioSource is newly added. An AudioSource already on
			// the object keeps its own volume until CheckSoundEffectState is called again.
			CheckSoundEffectState();			
        }
    }

    /// <summary>
    /// 播放指定音樂
    /// </summary>
    public void Play(AudioClip clip)
    {
		if (camera == null)
        {
            // 指定主攝影機
			cameraTemp = GameObject.FindGameObjectWithTag("MainCamera");
        }
		
        // Moving to the camera puts the sound at the listener's position. PlayOneShot lets clips
        // overlap instead of cutting each other off.
        gameObject.transform.position = cameraTemp.transform.position;
		audioSrc.PlayOneShot(clip);
    }

    /// <summary>
    /// 停止撥放
    /// </summary>
    public void Stop()
    {
        audioSrc.Stop();
    }

    /// <summary>
    /// 播放按鈕點擊音效
    /// </summary>
    public void PlayButtonAudio()
    {        
		if (camera == null)
        {
            // 指定主攝影機
			cameraTemp = GameObject.FindGameObjectWithTag("MainCamera");
        }
		
        gameObject.transform.position = cameraTemp.transform.position;
		audioSrc.PlayOneShot(buttonAudioClip);
    }
	
	/// <summary>
	/// Sets volume to 0.5 when effects are on and 0 when off. PlayerPrefsController calls this
	/// after each toggle.
	/// </summary>
	public void CheckSoundEffectState(){
		
		if(PlayerPrefsController.Instance.soundEffectState == AudioState.turnOn){
			audioSrc.volume = 0.5f;
		}
		else{
			audioSrc.volume = 0f;
		}
		
	}
}
