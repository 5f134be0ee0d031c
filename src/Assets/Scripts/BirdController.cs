/*
 * Ends the game when the bird touches an Arrow or the EnemyRecyle zone. Otherwise it scores one
 * point for each row it enters that is higher than any row scored since OnEnable, so re-entering a
 * row adds nothing.
 */
using UnityEngine;

public class BirdController : MonoBehaviour {
	
	public static bool isover=false;
	public static int _score=0;
	
	// 已計分的最高一排障礙
	private float top;
	
	void OnEnable(){
		top = float.MinValue;
	}
	
	void OnTriggerEnter(Collider other){
		if(isover){
			return;
		}
		if(other.tag=="Arrow" || other.tag=="EnemyRecyle"){
			isover = true;
		}
		else if(other.GetComponent<Enemy>()!=null && other.transform.position.y>top){
			top = other.transform.position.y;
			_score++;
		}
	}
}
