/*
 * Shows a fading popup driven by a TState state machine. Start collects every Image and Button
 * under m_PartsRoot, registers the Open and Close states and opens at once. Open fades alpha up
 * over m_FadeSec. It then waits for any click (NoButton) or a Yes/No button (HasButton), invokes
 * the callback once, holds 0.5 s and fades out to Nop. Set supplies the texts and callback, and
 * must run before the answer arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// シンプルポップアップ
/// </summary>
public class SimplePopup : MonoBehaviour
{
	//----------------------------------------------------
	// constant
	//----------------------------------------------------

	public enum Answer		// 返答
	{
		/// <summary>
		/// Values repeat: Ok equals Yes (1) and NoAns equals No (2), so a callback cannot tell them
		/// apart. Waiting (0) means no answer yet.
		/// </summary>
		Ok			= 1,
		NoAns		= 2,

		Waiting = 0,
		Yes = 1,
		No = 2,
		Cancel = 3,
	}

	//----------------------------------------------------

	[SerializeField] GameObject m_PartsRoot = null;
	[SerializeField] GameObject m_TitleTextObj = null;
	[SerializeField] GameObject m_ContentTextObj = null;

	//フレーム機能拡張
	private Action<Answer> m_Cb;

	//--

	private Answer m_Ans;

	//--

	[SerializeField] Type m_Type = Type.NoButton;	// 超シンプル機能拡張(ボタンタイプ判別)

	public enum Type : int
	{
		NoButton,
		HasButton,
	}

	// 透過処理

	[SerializeField] float m_FadeSec = 0.34f;
	private float m_CurrAlpha = 0;
	/// <summary>
	/// Every Image under the parts root, button images included, so all of them get the window
	/// color in SetAlpha.
	/// </summary>
	private List<Image> m_FrameParts = new List<Image>();

	private List<Button> m_Buttons = new List<Button>();
	private Color m_FontRGB = new Color( 16f/255f, 16f/255f, 16f/255f );		// #101010
	private Color m_WindowRGB = new Color (0.98039216f, 0.98039216f, 0.98039216f, 0.9411765f);

	//ステート
	public enum State
	{
		Nop,
		Open,
		Close,
	}

	private TState<State> m_State = new TState<State>();


	void Start()
	{
		//パーツを格納
		var images = m_PartsRoot.GetComponentsInChildren<Image>();
		foreach (Image image in images)
		{
			m_FrameParts.Add( image );
		}
		var buttons = m_PartsRoot.GetComponentsInChildren<Button>();
		foreach (Button button in buttons)
		{
			m_Buttons.Add( button );
		}

		//ステート初期化
		m_State.Add( State.Nop  , null );
		m_State.Add( State.Open , StateOpen  );
		m_State.Add( State.Close, StateClose );
		m_State.Set( State.Nop  , 0 );


		Open();
	}

	void Update()
	{
		m_State.Update( Time.deltaTime );
	}

	//コールバック
	void Callback(Answer ans)
	{
		if (m_Cb != null)
		{
			m_Cb(ans);
		}
	}
	//ボタンイベント
	public void OnClick_Yes()
	{
		m_Ans = SimplePopup.Answer.Yes;
	}
	public void OnClick_No()
	{
		m_Ans = SimplePopup.Answer.No;
	}

	//ステートOpen
	void StateOpen()
	{
		if (m_State.Is1stUpdate())
		{
		}
		switch ( m_State.Step )
		{
		case 0: //開く
			if( m_CurrAlpha < 1.0f )
			{
				// At m_FadeSec 0.34 and 60 fps, alpha rises about 0.049 per frame and reaches 1 in
				// 21 frames. A fade time of 0 or less opens in one frame.
				m_CurrAlpha += (m_FadeSec > 0.0f) ? Time.deltaTime/m_FadeSec : 1.0f;
				// The state advances once alpha reaches 1.
				if( 1.0f <= m_CurrAlpha )
				{
					m_CurrAlpha = 1.0f;

					// OK等、ボタンなしの場合
					if( m_Type == Type.NoButton )
					{
						m_State.Step = 1;
					}
					// OK/NG,YES/NO等、ボタンありの場合
					else if( m_Type == Type.HasButton )
					{
						m_State.Step = 2;
					}
				}
			}
			SetAlpha( m_CurrAlpha );
			break;
//--- NoButton

		case 1: //OK!　クリック待機
			// Any click anywhere ends a popup that has no buttons, and answers Ok.
			if( Input.GetMouseButtonDown(0) )	//画面押したら終了
			{
				m_Ans = SimplePopup.Answer.Ok;
				Callback( m_Ans );
				m_State.Step = 3;
			}
			break;
//--- HasButton

		case 2: //クリック待機
			// OnClick_Yes or OnClick_No can set m_Ans at any time, so a click during the fade-in
			// is acted on as soon as this step is reached.
			if (m_Ans != SimplePopup.Answer.Waiting)
			{
				Callback( m_Ans );
				m_State.Step = 3;
			}
			break;

		case 3: //すぐ閉じるとアニメが見えないのでちょっと余韻を設ける
			if (m_State.StepTime > 0.5f)
			{
				m_State.Set( State.Close, 0 );
			}
			break;
		}
	}

	//ステートClose
	void StateClose()
	{
		// A popup still fully transparent when it starts closing drops straight to Nop.
		if( m_State.Is1stUpdate() && m_CurrAlpha <= 0.0f )	//不透明度が0ならばいきなり閉じる
		{
			m_State.Set( State.Nop, 0 );
			return;
		}

		m_CurrAlpha -= (m_FadeSec > 0.0f) ? Time.deltaTime/m_FadeSec : 1.0f;
		// Closing mid fade-in starts from the current alpha, so the fade-out is shorter.
		if( m_CurrAlpha < 0.0f )
		{
			m_CurrAlpha = 0.0f;
			m_State.Set( State.Nop, 0 );
		}
		SetAlpha( m_CurrAlpha );
	}

	//ポップアップ開けと言われたら開きます！
	public void Set( string title, string message, Action<Answer> callback )
	{
		// text設定
		m_TitleTextObj.GetComponent<Text>().text = title;
		m_ContentTextObj.GetComponent<Text>().text = message;

		m_Cb = callback;
	}
	
	public void Open()
	{
		// Resets the answer so a reopened popup does not resolve at once with the previous answer.
		m_Ans = SimplePopup.Answer.Waiting;
		m_CurrAlpha = 0.0f;
		SetAlpha(m_CurrAlpha);
		m_State.Set( State.Open, 0 );
	}
	public void Close()
	{
		// Close is ignored only when the popup is already closed or closing.
		if (m_State.Is(State.Nop) || m_State.Is(State.Close))
        {
			return;
        }
		m_State.Set( State.Close, 0 );
	}

	//透過処理
	void SetAlpha(float alpha)
	{
		if (alpha < 0.0f){ alpha = 0.0f; }
		if (alpha > 1.0f){ alpha = 1.0f; }

		//テキスト
		Color newTextColor = m_FontRGB;
		// Alpha scales the base alpha: text reaches 1, but the window only 0.94 when fully open.
		newTextColor.a *= alpha;
		m_TitleTextObj.GetComponent<Text>().color = newTextColor;
		m_ContentTextObj.GetComponent<Text>().color = newTextColor;

		//フレーム
		Color newWindowColor = m_WindowRGB;
		newWindowColor.a *= alpha;
		for( int plateIdx=0; plateIdx < m_FrameParts.Count; ++plateIdx )
		{
			m_FrameParts[plateIdx].color = newWindowColor;
		}

		//ボタン
		for( int buttonFrameIdx=0; buttonFrameIdx < m_Buttons.Count; ++buttonFrameIdx )
		{
		}
	}
}
