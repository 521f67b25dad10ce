/*
 * Holds a stage's target step count and turns an unset zero into 5 at Start.
 */
using UnityEngine;

public class StageRule : MonoBehaviour {
	public int ClearStep;

	void Start(){
		if(ClearStep == 0){
			ClearStep = 5;
		}
	}
	
}
