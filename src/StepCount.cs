/*
 * Shows the stage's target step count and the current step from the shared stage data, and colors
 * the current number by miss or nice. Update redraws only when miss, nice or step differs from
 * last frame's copies, then saves the new copies.
 */
using UnityEngine;
using UnityEngine.UI;

public class StepCount : MonoBehaviour {
	private StageRule m_StageRule;
	[SerializeField]
	private GameObject m_ClearStep1keta;
	[SerializeField]
	private GameObject m_ClearStep2keta;
	[SerializeField]
	private GameObject m_CurrentStep;

	private bool prevMiss = false;
	private bool prevNice = false;

	private Color colorStep = Color.white;
	private Color colorMiss = new Color(0.80784315f, 0.0f, 0.0f);
	private Color colorNice = new Color(1f, 0.6431373f, 0.0f);

	/// <summary>
	/// Starting at 99 makes the first Update redraw for any step other than 99.
	/// </summary>
	int prevStep = 99;
	void Start () {
		m_StageRule = FindObjectOfType<StageRule>();
		// Repeats StageRule's default because Start order across objects is not fixed, so this can
		// run before StageRule.Start.
		if(m_StageRule.ClearStep == 0){
			m_StageRule.ClearStep = 5;
		}
		// Targets of 10 and up use the two-digit display.
		if(m_StageRule.ClearStep < 10){
			m_ClearStep2keta.SetActive(false);
			m_ClearStep1keta.GetComponent<NumImgCtrl>().Set(m_StageRule.ClearStep);
		}else{
			m_ClearStep1keta.SetActive(false);
			m_ClearStep2keta.GetComponent<NumImgCtrl>().Set(m_StageRule.ClearStep);
		}
		m_CurrentStep.GetComponent<NumImgCtrl>().Set(0);
	}
	void Update () {
		if(CheckChanged()){
			m_CurrentStep.GetComponent<NumImgCtrl>().Set(SingletonMono<UserData>.I().stage.step);
			SetCurrentStepColor();
		}
		prevMiss = SingletonMono<UserData>.I().stage.miss;
		prevNice = SingletonMono<UserData>.I().stage.nice;
		prevStep = SingletonMono<UserData>.I().stage.step;
	}

	/// <summary>
	/// Miss colour after a miss, nice colour after a nice clear, the step colour otherwise.
	/// </summary>
	private void SetCurrentStepColor(){
		Color color = colorStep;
		// A miss takes precedence over nice.
		if(SingletonMono<UserData>.I().stage.miss){
			color = colorMiss;
		}else if(SingletonMono<UserData>.I().stage.nice){
			color = colorNice;
		}
		foreach(GameObject digit in m_CurrentStep.GetComponent<NumImgCtrl>().m_NumObjects){
			digit.GetComponent<Image>().color = color;
		}
	}

	private bool CheckChanged(){
		if(prevMiss != SingletonMono<UserData>.I().stage.miss){return true;}
		if(prevNice != SingletonMono<UserData>.I().stage.nice){return true;}
		if(prevStep != SingletonMono<UserData>.I().stage.step){return true;}
		return false;
	}
}
