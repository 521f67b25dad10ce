/*
 * Development tool that loads each stage scene additively in turn, starting from crStageNo, and
 * waits until that scene is no longer loaded before taking the next one. Between stages it
 * releases sound, destroys every object that has a MeshRenderer and unloads unused assets. Holding
 * Space, or passing the last stage index, clears the mode flag and halts the loop.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoScreenShot : MonoBehaviour
{
	enum State{ Capture, Wait };
	
	/// <summary>
	/// The field is static, so progress through the stages is kept across instances of this
	/// component.
	/// </summary>
	public static int crStageNo = STAGE.TUTORIAL1;	//100
	
	State state;
	Scene modeScene;
	Scene crScene;
	float interval;
	
	// Use this for initialization
	void Start()
	{
		UserData.developStageScreenShotMode = true;
		modeScene = SceneManager.GetSceneByName( "AutoScreenShotMode" );
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Input.GetKey( KeyCode.Space ) ) UserData.developStageScreenShotMode = false;

		if( UserData.developStageScreenShotMode )
		{
			if( state == State.Capture )
			{
				string	stageScene	= StageFileTable.GetSceneFile( crStageNo );
				SceneManager.LoadScene( stageScene, LoadSceneMode.Additive );
				crScene = SceneManager.GetSceneByName( stageScene );
				state = State.Wait;
			}
			else if( state == State.Wait )
			{
				// The loop only advances once crScene reports it is no longer loaded.
				if( crScene.isLoaded == false )
				{
					Sound.player.Release();
					Debug.Log( "processed: " + name );

					if( ++crStageNo >= StageFileTable.stageNum )
					{
						Debug.Log( "-- All Done! --(" + crStageNo + ")" );
						UserData.developStageScreenShotMode = false;
					}

					MeshRenderer[]	renderers	= FindObjectsOfType<MeshRenderer>();
					foreach( var cr in renderers )
					{
						Debug.Log( "destroy" );
						Destroy( cr.gameObject );
					}

					Resources.UnloadUnusedAssets();
					
					state = State.Capture;
				}
			}
		}
	}
}
