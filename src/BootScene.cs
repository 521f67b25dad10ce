/*
 * Boot scene that waits m_IntervalSeconds after load, then checks the stage table, updates the
 * saved boot and version fields, and starts loading the title once. On the very first boot it
 * marks the save and sends a one-time analytics event. On a later boot with a different m_Version,
 * it resets the last stage to the first tutorial, clears the reviewed flag, saves and raises
 * newVersionFlag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BootScene : MonoBehaviour
{
	public		int		m_Version				= 200;
	public		float	m_IntervalSeconds		= 0.5f;
	
	private Step m_Step	= Step.WaitAsync;
	
	// Use this for initialization
	void Start()
	{
		Input.simulateMouseWithTouches = false;
		Application.targetFrameRate = 60;
	}
	
	// Update is called once per frame
	void Update()
	{
		switch( m_Step )
		{
		case Step.WaitAsync:
			{
				if( Time.timeSinceLevelLoad >= m_IntervalSeconds )
				{
					StageFileTable.ErrorCheck();
					
					if( UserData.savedata.mark_1stboot )
					{
						if( UserData.savedata.app_version != m_Version )
						{
							UserData.savedata.app_version	= m_Version;
							UserData.savedata.last_stage	= STAGE.TUTORIAL1;		//プレイリストの変化に合わせて、TUTORIALのステージを変更をしてね。
							UserData.savedata.reviewed	 	= false;
							SingletonMono<UserData>.I().Save();
							
							SingletonMono<UserData>.I().newVersionFlag		= true;
						}
					}
					else if( !UserData.savedata.mark_1stboot )
					{
						UserData.savedata.mark_1stboot	= true;
						UserData.savedata.app_version	= m_Version;
						var eventName = "User";
						var param = new Dictionary<string, System.Object>
						{
							{ "1stboot", 1},
						};
						ElnebexAnalytics.CustomEvent(eventName, param);
						
						SingletonMono<UserData>.I().Save();
					}
					
					SceneLoader.LoadAsyncTransitionImmediately( SceneLoader.Title );
					// Switching to Nop keeps the save update and the title load from repeating on
					// later frames.
					m_Step = Step.Nop;
				}
			}
			break;
		}
	}
	
	private enum Step
	{
		Nop,
		WaitAsync,
	}
}
