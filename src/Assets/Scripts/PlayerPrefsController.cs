/*
 * Holds the saved audio and review settings in a lazily created singleton. The first Instance
 * access reads each PlayerPrefs key, writing a default when one is missing. The fields then serve
 * as the in-memory copy. Each Change method flips a field and writes it back under the same key;
 * the audio ones also tell the matching controller to apply it. It is a plain class, not a
 * component, so it does not belong to any scene.
 */
using UnityEngine;

public class PlayerPrefsController {

    /// <summary>
    /// Saved settings are looked up under these keys; under a different key, a saved value is not
    /// found and the default is written.
    /// </summary>
    const string Game_BGMusicState = "13842_Game_BGMusicState";
    const string Game_SoundEffectState = "13842_Game_SoundEffectState";
	const string Game_ReviewState = "13842_Game_ReviewState";
    
    public AudioState bgMusicState;
    public AudioState soundEffectState;
	
	public ReviewState reviewState;

    static PlayerPrefsController instance;

    public static PlayerPrefsController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerPrefsController();
                // Loading happens only once; later writes to these keys made outside this class
                // are not re-read.
                instance.GetAllPrefs();
            }
            return instance;
        }
    }

    private void GetAllPrefs()
    {
        //BGMusicState
        if (PlayerPrefs.HasKey(Game_BGMusicState))
        {
            // Stored as the enum's int value and cast back.
            bgMusicState = (AudioState)PlayerPrefs.GetInt(Game_BGMusicState);
        }
        else
        {
            // A missing key defaults to on and is saved at once, so HasKey is true on later runs.
            bgMusicState = AudioState.turnOn;
            PlayerPrefs.SetInt(Game_BGMusicState, (int)bgMusicState);
        }

        //SoundEffect
        if (PlayerPrefs.HasKey(Game_SoundEffectState))
        {
            soundEffectState = (AudioState)PlayerPrefs.GetInt(Game_SoundEffectState);
        }
        else
        {
            soundEffectState = AudioState.turnOn;
            PlayerPrefs.SetInt(Game_SoundEffectState, (int)soundEffectState);
        }
		
		//ReviewState
		if (PlayerPrefs.HasKey(Game_ReviewState))
        {
            reviewState = (ReviewState)PlayerPrefs.GetInt(Game_ReviewState);
        }
        else
        {
            // Review defaults to Off.
            reviewState = ReviewState.Off;
            PlayerPrefs.SetInt(Game_ReviewState, (int)reviewState);
        }
    }

    //BGMusicState
    public void ChangeBgMusicState()
    {
        if (bgMusicState == AudioState.turnOn)
        {
            bgMusicState = AudioState.turnOff;
        }
        else
        {
            bgMusicState = AudioState.turnOn;
        }

        PlayerPrefs.SetInt(Game_BGMusicState, (int)bgMusicState);
        // The new state is saved before the background controller re-checks it.
        BackgroundMusicController.Instance.CheckBGMusicState();
    }

    //ChangeSoundEffectState
    public void ChangeSoundEffectState()
    { 
      

        if (soundEffectState == AudioState.turnOn)
        {
            soundEffectState = AudioState.turnOff;
        }
        else
        {
            soundEffectState = AudioState.turnOn;
        }
		
		Debug.Log(soundEffectState);
		
        PlayerPrefs.SetInt(Game_SoundEffectState, (int)soundEffectState);
        // EffectMusicController reads soundEffectState to set its volume to 0.5 or 0.
        EffectMusicController.Instance.CheckSoundEffectState();
		
		
    }
	
	//ChangeReviewState
    public void ChangeReviewState()
    {
        // Changes only from Off to On; once On, calling this again neither changes nor saves
        // anything.
        if (reviewState == ReviewState.Off)
        {
            reviewState = ReviewState.On;
            PlayerPrefs.SetInt(Game_ReviewState, (int)reviewState);
        }
    }
   
}
