/*
 * Moves an obstacle whose Arrow child slides sideways and wraps between x = -330 and 330. Each
 * time it is enabled it picks a random direction, sprite and start x. Touching the EnemyRecyle
 * trigger raises the shared isbuild flag and calls Recycle. After the bird's game is over, it
 * calls Recycle on itself after half a second.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour {
	public GameObject Arrow;
	public GameObject left;
	public GameObject right;
	/// <summary>
	/// Vector3.left or Vector3.right, picked in OnEnable; Update scales it by speed.
	/// </summary>
	Vector3 Dir;
	public static bool isbuild=false;
	private bool isrec=false;
	/// <summary>
	/// Shared by every enemy; GameController resets it to 200 at each game start.
	/// </summary>
	public static float speed=200;
	void OnEnable () {
		
		isrec = false;
		// i picks the fork or knife sprite and j picks the direction. The ".1" sprite names go
		// with leftward motion.
		int i = Random.Range(0,2);
		int j = Random.Range(0,2);
		if(j==0){
			Dir = Vector3.left;
			if(i==0){
				Arrow.GetComponent<tk2dSprite>().SetSprite("叉.1");
			}
			else{
				Arrow.GetComponent<tk2dSprite>().SetSprite("刀.1");
			}			
			Vector3 temp = Arrow.transform.position;
			temp.x = Random.Range(-320f,320f);
			Arrow.transform.position = temp;
		}
		if(j==1){
			Dir = Vector3.right;
			if(i==0){
				Arrow.GetComponent<tk2dSprite>().SetSprite("叉");
			}
			else{
				Arrow.GetComponent<tk2dSprite>().SetSprite("刀");
			}
			Vector3 temp = Arrow.transform.position;
			temp.x = Random.Range(-320f,320f);
			Arrow.transform.position = temp;
		}
	}

	void Start () {
		
	}
	
	void OnTriggerStay(Collider other){
		
		// isbuild tells MainGameController to place one more obstacle above the current ones.
		if(other.tag=="EnemyRecyle"){
			isbuild = true;
			this.Recycle();	
		}
	
	}
	
	IEnumerator rec(){
		yield return new WaitForSeconds(0.5f);
		this.Recycle();	
	}
	
	void Update () {
		Arrow.transform.Translate(speed * Dir * Time.deltaTime);
		// Past 330 moving right, the arrow jumps to -320; past -330 moving left, it jumps to 320.
		// This keeps it inside the 640-wide band.
		if(Arrow.transform.position.x >= 330){
			Vector3 temp = Arrow.transform.position;
			temp.x = -320;
			Arrow.transform.position = temp;
		}
		if(Arrow.transform.position.x <= -330){
			Vector3 temp = Arrow.transform.position;
			temp.x = 320;
			Arrow.transform.position = temp;
		}
		
		// isrec stops a new coroutine from starting every frame; OnEnable clears it.
		if(BirdController.isover && !isrec){
			isrec = true;
			StartCoroutine(rec());
		}
	}

}
