/*
 * Sets up and runs one round. On enable, it resets the bird, camera, background and score marker
 * and places five obstacles going upward from y = 350. In Update, each click makes the bird jump,
 * and the camera and background follow it upward. A new obstacle is placed whenever Enemy raises
 * isbuild. po holds the height for the next obstacle, shared between setup and later additions.
 */
using UnityEngine;

public class MainGameController : MonoBehaviour {
	
	/// <summary>
	/// Counts enables across rounds; reaching 6 drops it by 5, so it cycles 1, 2, 3, 4, 5, 1.
	/// </summary>
	public static int count;
	
	public GameObject Bird;
	public GameObject CameraOb;
	public GameObject GameBG;
	public GameObject ScoreOb;
	
	public AudioClip BirdClip;
	
	public Enemy enemy;
	
	private Vector3 po;
	
	void OnEnable(){
		
		count++;
		
		if(count>=6){
			count-=5;
		}
		
		BirdController._score=0;
		// Gravity stays off until the first click, so the bird hovers at the start.
		Bird.gameObject.GetComponent<Rigidbody>().useGravity=false;
		Bird.gameObject.rigidbody.velocity = Vector3.up*0;
		CameraOb.transform.position = new Vector3(0,0,-10);
		GameBG.transform.position = new Vector3(0,0,1);
		ScoreOb.transform.position = new Vector3(6,-0,0);
		Bird.transform.position = new Vector3(0,0,-1);
		po = new Vector3(0,350,-1);
		// Each obstacle is 350–500 units above the previous one, or 370–500 when count is 5.
		for(int i=0;i<5;i++){
			enemy.Spawn(po);
			if(count<5){
				po.y += Random.Range(350f,500f);
			}
			if(count>=5){
				po.y += Random.Range(370f,500f);
			}
		}
		
	}

	void Start () {
		enemy.CreatePool();
	}
	
	void Update () {
		if(BirdController.isover){
			Bird.gameObject.GetComponent<Rigidbody>().useGravity=false;
		}
		if(Input.GetMouseButtonDown(0) && !BirdController.isover){		
			if(!Bird.gameObject.GetComponent<Rigidbody>().useGravity){
				Bird.gameObject.GetComponent<Rigidbody>().useGravity=true;
			}			
			// The first click turns gravity on. Every click sets the upward velocity to 500 rather
			// than adding to it, restarts the flap animation and plays the sound.
			Bird.gameObject.rigidbody.velocity = Vector3.up*500;
			Bird.gameObject.GetComponent<tk2dSpriteAnimator>().Stop();
			Bird.gameObject.GetComponent<tk2dSpriteAnimator>().Play("Clip1");
			EffectMusicController.Instance.Play(BirdClip);
		}
		
		// Once the bird is 200 above ScoreOb, ScoreOb, the camera and the background move to 200
		// below the bird; they never move down. For example, with the bird at 600 and ScoreOb at
		// 350, all three move to y = 400.
		if(ScoreOb.transform.position.y+200  <= Bird.transform.position.y){
			Vector3 pos = ScoreOb.transform.position ;
			pos.y = Bird.transform.position.y - 200;
			ScoreOb.transform.position  = pos;
			Vector3 temp = CameraOb.transform.position;
			Vector3 temp1 = GameBG.transform.position;
			
			temp.y = ScoreOb.transform.position.y;
			temp1.y = ScoreOb.transform.position.y;
			CameraOb.transform.position = temp;
			GameBG.transform.position = temp1;
		}
		
		// Each raised flag adds one obstacle at po, then raises po by another gap.
		if(Enemy.isbuild){
			Enemy.isbuild=false;
			enemy.Spawn(po);
			
			if(count<5){
				po.y += Random.Range(350f,500f);
			}
			if(count>=5){
				po.y += Random.Range(370f,500f);
			}
			
		}
	}
}
