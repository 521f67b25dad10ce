/*
 * Drives one stage button on the selection screen. The screen calls SetStageIndex to write a
 * one-based label into a one-, two- or three-digit number display, then SetupIcon to switch the
 * locked, opened and cleared visuals. A press runs OnPush, which plays a sound and reports
 * stageIndex to the StageSelect component that Awake finds under /Script. Awake must run before
 * either setter, because it caches the digit children they use.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageIcon : MonoBehaviour {
	/// <summary>ステージ番号</summary>
	public int stageIndex {
		get;
		set;
	}

	enum State {
		Nop = 0,
	}

	[SerializeField]
	private GameObject LockObj;
	[SerializeField]
	private GameObject OpenedObj;
	[SerializeField]
	private GameObject ClearedObj;
	[SerializeField]
	private GameObject NumberObj;
	/// <summary>
	/// Cached in Awake from NumberObj's children; SetStageIndex hides the two that do not fit the
	/// label's digit count.
	/// </summary>
	private GameObject Num1keta = null;
	private GameObject Num2keta = null;
	private GameObject Num3keta = null;
	[SerializeField]
	private Image GemObj;

	private GameObject m_StarRoot;

	private StageSelect m_StageSelectScript = null;
	private AnimatorEx m_Anim;

	private TState<State> m_State = new TState<State>();


	// ------------------------------------------------------
	void Awake() {
		this.stageIndex = 1;

		this.m_StageSelectScript = GameObject.Find("/Script").GetComponent<StageSelect>();

		this.Num1keta = NumberObj.transform.FindChild("1keta").gameObject;
		this.Num2keta = NumberObj.transform.FindChild("2keta").gameObject;
		this.Num3keta = NumberObj.transform.FindChild("3keta").gameObject;

		m_State.Add(State.Nop, null);

		m_State.Set(State.Nop);
	}

	// Update is called once per frame
	void Update() {
		this.m_State.Update(Time.deltaTime);
	}


	/// <summary>
	/// ステージ番号を設定する
	/// </summary>
	/// <param name="index"></param>
	public void SetStageIndex(int index) {
		this.stageIndex = index;
		if(this.stageIndex > 999) {
			this.stageIndex = 999;
		}

		// The label is one-based, e.g. index 104 shows 105.
		int setindex = index + 1;

		// The display is chosen by digit count: label 7 uses the one-digit display, 42 the
		// two-digit one and 105 the three-digit one. A label outside 0 to 999 matches no branch
		// and leaves the displays unchanged.
		if(0 <= setindex && setindex < 10) {
			Num1keta.GetComponent<NumImgCtrl>().Set(setindex % 100);
			Num2keta.SetActive(false);
			Num3keta.SetActive(false);
		} else if(10 <= setindex && setindex < 100) {
			Num1keta.SetActive(false);
			Num2keta.GetComponent<NumImgCtrl>().Set(setindex);
			Num3keta.SetActive(false);
		} else if(100 <= setindex && setindex < 1000) {
			Num1keta.SetActive(false);
			Num2keta.SetActive(false);
			Num3keta.GetComponent<NumImgCtrl>().Set(setindex);
		}

	}

	/// <summary>
	/// アイコンを設定する
	/// </summary>
	public void SetupIcon(bool opened, bool cleared, bool star, bool gem_appear) {
		// Locked shows only when neither flag is set, and opened only before clearing. The number
		// shows whenever either flag is set, so opened and cleared together give the cleared
		// visual with the number.
		this.LockObj.SetActive(!opened && !cleared);
		this.OpenedObj.SetActive(opened && !cleared);
		this.NumberObj.SetActive(opened || cleared);

		if(cleared) {
			var root = this.ClearedObj.transform.FindChild("Star");
			root.gameObject.SetActive(star);
		}
		this.ClearedObj.SetActive(cleared);
		this.GemObj.gameObject.SetActive(gem_appear);

		// For the last selected stage, each channel of the cleared button's normal color is
		// averaged with its pressed color, e.g. 1.0 and 0.6 give 0.8. A second call on the same
		// icon blends again.
		if(this.stageIndex == SingletonMono<UserData>.I().GetLastSelectedStageIdx()) {
			var button = this.ClearedObj.GetComponent<Button>();
			ColorBlock c = button.colors;
			c.normalColor = (c.normalColor + c.pressedColor) * 0.5f;
			button.colors = c;
		}
	}



	/// <summary>
	/// アイコンが押されたとき
	/// </summary>
	public void OnPush() {
		Sound.player.Play( "soundeffectlab__decision23", 1.0f, 1.0f );

		// Sends the stageIndex property, which stays 1 from Awake until SetStageIndex runs.
		m_StageSelectScript.OnStageIconPush(stageIndex);
	}
}
