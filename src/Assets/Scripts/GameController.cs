/*
 * Drives the flow between the start, game and end scenes and the high-score display. Button
 * handlers scale a colored overlay up to cover the screen. A coroutine then waits 0.5 s, swaps the
 * active scenes and scales an overlay back down. Update watches BirdController.isover to run the
 * game-over transition and camera shake once per game. Each frame it also compares the live score
 * with the saved best, storing a new record and showing the share panel. The flags isgameover,
 * isback, isagain and issharebutton gate these transitions.
 */
using UnityEngine;
using System.Collections;
public class GameController : MonoBehaviour {

	public GameObject GameScene;
	public GameObject StartScene;
	public GameObject EndScene;
	public GameObject White;
	public GameObject Red;
	public GameObject Green;
	public GameObject RBG;
	public GameObject Music1;
	public GameObject Music2;
	public GameObject SHARE;
	public GameObject CameraOb;
	public GameObject ScoreText;
	public tk2dTextMesh HighScore;
	public tk2dTextMesh _Score;
	
	public AudioClip BGM;
	
	/// <summary>
	/// True means the next isover should trigger the end-of-game transition. Update clears it, and
	/// StartGame or RestartGame set it again.
	/// </summary>
	private bool isgameover=true;
	private int score;
	
	/// <summary>
	/// While this is true, backmenu and restartmenu do nothing. It becomes true when a new record
	/// shows the share panel, and false when ShareButton or quit closes that panel.
	/// </summary>
	private bool issharebutton=false;
	
	void Start () {
		Application.targetFrameRate = 60;		
		iTween.ScaleTo(
			this.gameObject,
			iTween.Hash(
			)
		);
		BackgroundMusicController.Instance.Play(BGM);
		// Music1 and Music2 show sprite "4" when background music is on and "3" when off;
		// CheckSound repeats this after a toggle.
		if(PlayerPrefsController.Instance.bgMusicState == AudioState.turnOn){
			Music1.GetComponent<tk2dSlicedSprite>().SetSprite("4");
			Music2.GetComponent<tk2dSlicedSprite>().SetSprite("4");
		}
		else{
			Music1.GetComponent<tk2dSlicedSprite>().SetSprite("3");
			Music2.GetComponent<tk2dSlicedSprite>().SetSprite("3");
		}
	}
	
	void SoundSwitch()
    {
		// The click plays before the states flip, so it is still heard when sound is being turned
		// off. One button toggles both background music and effects together.
		EffectMusicController.Instance.PlayButtonAudio();
        PlayerPrefsController.Instance.ChangeBgMusicState();
        PlayerPrefsController.Instance.ChangeSoundEffectState();
		CheckSound();
    }

	void CheckSound(){
		if(PlayerPrefsController.Instance.bgMusicState == AudioState.turnOn){
			Music1.GetComponent<tk2dSlicedSprite>().SetSprite("4");
			Music2.GetComponent<tk2dSlicedSprite>().SetSprite("4");
		}
		else{
			Music1.GetComponent<tk2dSlicedSprite>().SetSprite("3");
			Music2.GetComponent<tk2dSlicedSprite>().SetSprite("3");
		}
	}
	
	bool isback=false;
	bool isagain=false;
	
	void startmenu(){
		iTween.ScaleTo(
			Green.gameObject,
			iTween.Hash(
					"x",5,
					"y",5,
					"time",0.5f 
			)
		);
		StartCoroutine(StartGame());
	}
	
	void backmenu(){
		isback=true;
		// isback was just set, so this checks that the share panel is closed and restart was not
		// pressed first. Update resets both flags at each game over, so only the first of back or
		// restart runs.
		if(!issharebutton && isback && !isagain){
			iTween.ScaleTo(
				Red.gameObject,
				iTween.Hash(
						"x",5,
						"y",5,
						"time",0.5f 
				)
			);
			StartCoroutine(ShowStartScene());
		}
	}
	
	void restartmenu(){
		isagain=true;
		// Mirrors backmenu: restart runs only if back was not pressed first since the last game
		// over.
		if(!issharebutton && !isback && isagain){
			iTween.ScaleTo(
				Red.gameObject,
				iTween.Hash(
						"x",5,
						"y",5,
						"time",0.5f 
				)
			);
			StartCoroutine(RestartGame());
		}
	}
	
	IEnumerator ShowEndScene(){
		yield return new WaitForSeconds(0.5f);
		// Resets the camera, which the game scrolled upward, before the end scene shows.
		CameraOb.transform.position = new Vector3(0,0,-10);
		GameScene.SetActive(false);
		EndScene.SetActive(true);
		iTween.ScaleTo(
			Red.gameObject,
			iTween.Hash(
					"x",1,
					"y",1,
					"time",0.5f 
			)
		);
		yield return new WaitForSeconds(0.5f);
		// After the 0.5 s scale-down, the Red overlay is moved to z = -0.1.
		Vector3 po = Red.gameObject.transform.position;
		po.z=-0.1f;
		Red.gameObject.transform.position = po;
	}
	
	IEnumerator StartGame(){
		yield return new WaitForSeconds(0.5f);
		StartScene.SetActive(false);		
		// Clears the game-over flag and resets the shared enemy speed before GameScene is enabled.
		// Setting isgameover to true re-arms Update's game-over check.
		BirdController.isover = false;
		Enemy.speed = 200;
		isgameover = true;
		GameScene.SetActive(true);
		// FontChange runs when White finishes shrinking. It restores the score text size that
		// Update changed at game over.
		iTween.ScaleTo(
			White.gameObject,
			iTween.Hash(
					"x",1,
					"y",1,
					"time",0.5f,
					"oncomplete","FontChange",
					"oncompletetarget",this.gameObject
			)
		);		
	}
	
	IEnumerator ShowStartScene(){
		yield return new WaitForSeconds(0.5f);
		RBG.SetActive(false);
		EndScene.SetActive(false);
		StartScene.SetActive(true);
		iTween.ScaleTo(
			Green.gameObject,
			iTween.Hash(
					"x",1,
					"y",1,
					"time",0.5f 
			)
		);
	}
	
	IEnumerator RestartGame(){
		yield return new WaitForSeconds(0.5f);
		RBG.SetActive(false);
		EndScene.SetActive(false);
		BirdController.isover = false;
		Enemy.speed = 200;
		isgameover = true;
		GameScene.SetActive(true);
		iTween.ScaleTo(
			White.gameObject,
			iTween.Hash(
					"x",1,
					"y",1,
					"time",0.5f,
					"oncomplete","FontChange",
					"oncompletetarget",this.gameObject
			)
		);
	}
	
	void FontChange(){
		ScoreText.GetComponent<TextMesh>().characterSize = 100;
		ScoreText.GetComponent<TextMesh>().fontSize = 50;
	}
	
	/// <summary>
	/// t runs from 0 to 1 over shakeTime seconds. The offset circles at angular rate `rate` while
	/// its radius shrinks linearly from shakeStrength to 0. With the values Update passes (0.2, 14,
	/// 0.4), the shake lasts 0.4 s and ends back at the saved position.
	/// </summary>
	IEnumerator ShakeCamera (float shakeStrength, float rate, float shakeTime) {	
		float t = 0;
		float speed = 1 / shakeTime;
		Vector3 orgPosition = CameraOb.transform.localPosition;		
		while (t < 1f) {		
			t += Time.deltaTime * speed;			
			CameraOb.transform.position =  orgPosition + new Vector3(Mathf.Sin(rate * t), Mathf.Cos(rate * t), 0) * Mathf.Lerp(shakeStrength, 0, t);
			yield return null;
		}		
		CameraOb.transform.position = orgPosition;		
	}
	
	void ShareButton(){
		SHARE.SetActive(false);
		issharebutton=false;
		
		// Maps the saved best i to a percentage j: below 3 gives i, 3–4 gives i+5, 5–15 gives
		// i+30, 16–59 gives i+40, and above 59 gives 99. For example, i = 10 gives j = 40.
		int i = PlayerPrefs.GetInt("13842_HighScore");
		int j=0;
		
		if(i<3){
			j=i;
		}
		if(i>=3 && i<5){
			j=i+5;
		}
		if(i>=5 && i<=15){
			j=i+30;
		}
		if(i>15 && i<=59){
			j=i+40;
		}
		if(i>59){
			j=99;
		}
		
		// The same message, built from i and j, is passed as both arguments.
		EasySDK.CallShare("我在火鸡哔哔(感恩节版)中冲破了"+i+"层障碍，超过了全宇宙"+j+"%的人,谁敢挑战一下吗？","我在火鸡哔哔(感恩节版)中冲破了"+i+"层障碍，超过了全宇宙"+j+"%的人,谁敢挑战一下吗？");
		
	}
	
	void quit(){
		issharebutton=false;
		SHARE.SetActive(false);
	}
	
	void FeedBack(){		
		EasySDK.CallFeedBack();
	}
	
	void ShowRank(){
	}
	
	void Update () {
		if(Input.GetKey(KeyCode.Escape)) { Application.Quit(); }
		
		// Runs once per game, because isgameover is cleared here and set again only by StartGame
		// or RestartGame.
		if(BirdController.isover && isgameover){
			isback=false;
			isagain=false;
			isgameover=false;
			Vector3 temp = White.gameObject.transform.position;
			temp.z = -3f;
			White.gameObject.transform.position = temp;
			// Sets the small characterSize and large fontSize used during the game-over zoom;
			// FontChange reverses this.
			ScoreText.GetComponent<TextMesh>().characterSize = 5;
			ScoreText.GetComponent<TextMesh>().fontSize = 1000;
			iTween.ScaleTo(
			White.gameObject,
			iTween.Hash(
					"x",5,
					"y",5,
					"time",0.5f 
			)
			);
			
			StartCoroutine(ShakeCamera(0.2f, 14, 0.4f));  
			StartCoroutine(ShowEndScene());
		}
		
		// The stored best is read every frame. When the live score passes it, RBG and SHARE are
		// enabled and the record is saved immediately, so later frames take the else branch.
		score = PlayerPrefs.GetInt("13842_HighScore");
		if(BirdController._score>score){
			RBG.SetActive(true);
			SHARE.SetActive(true);
			issharebutton=true;
			PlayerPrefs.SetInt("13842_HighScore",BirdController._score);
			HighScore.text = ""+BirdController._score;
			_Score.text = ""+BirdController._score;
		}
		else{
			HighScore.text = ""+score;
			_Score.text = ""+BirdController._score;
		}
	}
}
