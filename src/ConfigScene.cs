/*
 * Drives a settings screen that works alongside the title scene through a small state machine:
 * Start registers handlers for In, Idle, Out and Restore, and Update ticks it with the frame time.
 * UI callbacks either act at once (sound mute, links, debug save edits) or switch state. Leaving
 * goes through Out, which hands control back to the title scene, swaps the ads back and unloads
 * the Config scene. Restore is entered only after the user confirms; it runs the purchase restore,
 * polls until it ends and reports the result in a dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ConfigScene : MonoBehaviour
{

	/// <summary>
	/// Stays null when no /TitleScene/Script object exists, which is why StateOut checks it before
	/// use.
	/// </summary>
	TitleScene m_TitleSceneScript;

	[SerializeField]
	GameObject m_MenuRoot;

	GameObject m_ToggleObject;

	[SerializeField]
	GameObject m_iOSRoot;
	[SerializeField]
	GameObject m_AndroidRoot;
    [SerializeField]
    GameObject m_LisenceRoot;

	enum State
	{
		In,
		Idle,
		Out,
        Restore
	}
	/// <summary>
	/// Holds the current State and the handler registered for it in Start; Idle is registered with
	/// no handler, so nothing runs while idle.
	/// </summary>
	TState<State> m_State = new TState<State>();

	// Use this for initialization
	void Start()
	{
		GameObject o = GameObject.Find("/TitleScene/Script");
		if (o != null)
		{
			m_TitleSceneScript = o.GetComponent<TitleScene>();
		}

        // Kept hidden until OnHelp shows it.
        m_LisenceRoot.SetActive(false);

		m_State.Add(State.In, StateIn);
		m_State.Add(State.Idle, null);
		m_State.Add(State.Out, StateOut);
        m_State.Add(State.Restore, StateRestore);
		m_State.Set(State.In);

		// uGUI ê›íË
		m_iOSRoot.SetActive(false);

		// Only the Android root's toggle is used; its initial isOn mirrors the player's mute
		// state, and OnSoundToggle later reads it back as the mute flag.
		m_ToggleObject = m_AndroidRoot.transform.FindChild("SoundToggle").gameObject;
		m_ToggleObject.GetComponent<Toggle>().isOn = Sound.player.isMute;

		// Swaps the bottom banner for a rectangle ad while this screen is up; StateOut makes the
		// reverse two calls.
		SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerBottom);
		SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.Rectangle);
	}
	
	// Update is called once per frame
	void Update()
	{
		m_State.Update(Time.deltaTime);
	}

	void StateIn()
	{
		if (m_State.Is1stUpdate())
		{
		}
	}
	void StateOut()
	{
		if (m_State.Is1stUpdate())
		{
		}

        if(m_TitleSceneScript != null)
        {
            m_TitleSceneScript.StartEnterAnimation();
        }


		SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
		SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.Rectangle);

		SceneLoader.Unload("Config");
	}

    public void StateRestore()
    {

        // The first tick only starts the restore; the result is polled on later ticks.
        if (m_State.Is1stUpdate())
        {
            SingletonMono<PurchaseMgr>.I().Restore();
            return;
        }

        switch (m_State.Step)
        {
            case 0:
                {
                    // Waits tick by tick until PurchaseMgr reports the restore has finished.
                    if (!SingletonMono<PurchaseMgr>.I().isRestoring)
                    {
                        string msg = string.Empty;
                        // Nop and Failure share the failure text; any other value leaves msg
                        // empty.
                        switch (SingletonMono<PurchaseMgr>.I().restoreState)
                        {
                            case PurchaseMgr.RestoreState.Success:
                                msg = TextData.AskRestore_Success;
                                break;
                            case PurchaseMgr.RestoreState.Nop:
                            case PurchaseMgr.RestoreState.Failure:
                                msg = TextData.AskRestore_Failure;
                                break;
                        }

                        PlatformDialog.SetButtonLabel(TextData.Common_OK, null);
                        PlatformDialog.Show(
                            msg,
                            PlatformDialog.Type.SubmitOnly,
                            () =>
                            {
                                // Input was turned off in OnRestore and stays off until the user
                                // closes this dialog.
                                m_State.Set(State.Idle);
                                UISupport.SetCanvasRaycasterEnable(true);
                            },
                            null
                            );

                        // No case matches -1, so later ticks do nothing and the dialog is shown
                        // only once while waiting for the user.
                        m_State.Step = -1;
                    }
                }
                break;
        }

    }

	public void OnSoundToggle()
	{
		var toggle = m_ToggleObject.GetComponent<Toggle>();
		// isOn is read as the mute flag, the same meaning Start gave it.
		bool isMute = toggle.isOn;

		Sound.player.Play("click1");

		Sound.player.SetMute(isMute);
		// Stored in save data and written out at once, alongside the player's own mute setting.
		UserData.savedata.isMute = isMute;
		SingletonMono<UserData>.I().Save();

		// Only when sound is turned back on is that track started again.
		if (!isMute)
		{
			Sound.player.Play("amachamusic_bird", 0.65f, 1f, true);
		}
	}

	public void OnReturnToHome()
	{
		// The teardown itself happens in StateOut, not here.
		m_State.Set(State.Out);
		Sound.player.Play("click1");
	}

	public void OnHelp()
	{
		Sound.player.Play("click1");
        // Shows the panel that Start hid.
        m_LisenceRoot.SetActive(true);
    }

	public void OnWebPageURL()
	{
		URLSupport.JumpToWebPage();
		// Logs a Website event with FromHelp set to 1 after opening the page.
		ElnebexAnalytics.CustomEvent("Website", new System.Collections.Generic.Dictionary<string, object> {
            {"FromHelp", 1}
           });
	}

	public void OnFacebookURL()
	{
		URLSupport.JumpToFacebook();

		// Same event shape as OnWebPageURL, under the Facebook name.
		ElnebexAnalytics.CustomEvent("Facebook", new System.Collections.Generic.Dictionary<string, object> {
            {"FromHelp", 1}
           });
	}
	public void OnDbgReset()
	{
		Sound.player.Play("click1");

		// Debug action: wipes the save data, marks it as first boot, then loads it again.
		SingletonMono<UserData>.I().ResetSaveData();
		// get newly prepared status.
		UserData.savedata.mark_1stboot = true;
		SingletonMono<UserData>.I().Load();
	}

	public void OnDbgAddGem()
	{
		Sound.player.Play("click1");

		// Debug action: adds 999 gems and saves at once.
		SingletonMono<UserData>.I().AddUserGem(999);
		SingletonMono<UserData>.I().Save();
	}

	public void OnNonameButton()
	{
		Sound.player.Play("click1");
	}

	public void OnRestore()
	{
		Sound.player.Play("click1");

		PlatformDialog.SetButtonLabel(TextData.AskRestore_Yes, TextData.AskRestore_No);
		// Confirmation first; cancelling does nothing and leaves the current state as it was.
		PlatformDialog.Show(TextData.AskRestore, PlatformDialog.Type.OKCancel, () =>
		{
			// StateRestore's dialog turns input back on.
			UISupport.SetCanvasRaycasterEnable(false);
			m_State.Set(State.Restore);
		}, () =>
		{
		});
	}

	public void OnTokusyohou()
	{
		Sound.player.Play("click1");
		URLSupport.JumpToTokusyohou();
	}

}
