/*
 * Watches UserData's stage record. When the stage finishes, it shows the black filter for a miss
 * or the orange filter for a clear, then starts a coroutine that opens the Result scene after a
 * delay. For a clear, the coroutine captures a screenshot first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stage : MonoBehaviour
{
    GameObject black_filter;
    GameObject orange_filter;

    enum State
    {
        Idle,
        WaitResult,
    }

    State   m_State;

    void Awake()
    {
    }

    void Start()
    {
        var set_root = GameObject.Find( "/STAGE_SET" );
        orange_filter = set_root.transform.Find( "orange_filter" ).gameObject;
        orange_filter.SetActive( false );

        // --

        black_filter = set_root.transform.Find( "UICanvas/black_filter" ).gameObject;
        black_filter.SetActive( false );

    }

    void Update()
    {
        switch( m_State )
        {
        case State.Idle:
            if (UserData.I().stage.isStageFinished)
            {
                // Leaving Idle first means the coroutine starts once; nothing in this class
                // returns to Idle.
                m_State = State.WaitResult;

                if (UserData.I().stage.miss)
                {
                    black_filter.SetActive(true);
                    if (UserData.I().stage.damaged)
                    {
                        // Damage waits 2 s so the break animation plays; a screen-out miss moves
                        // on at once.
                        StartCoroutine(LoadSceneCoroutine(2.0f));
                    }
                    else
                    {
                        StartCoroutine(LoadSceneCoroutine(0.0f));
                    }
                }
                else
                {
                    orange_filter.SetActive(true);
                    StartCoroutine(LoadSceneCoroutine(2f));
                }
            }
            break;

        default:

            break;
        }
    }

    IEnumerator LoadSceneCoroutine( float wait_sec )
    {
        yield return new WaitForSeconds( wait_sec );

        if (UserData.I().stage.clear)
        {
            SingletonMono<ElnebexShare>.I().CaptureScreenshot();
        }

        // If the stage is playing again after the wait, for example after a restart, no Result is
        // loaded.
        if (UserData.I().stage.isPlaying)
        {
            yield break;
        }

        // Stage index -1 never opens Result.
        if( UserData.I().stage.stageIdx == -1 )
        {
            yield break;
        }

        SceneLoader.LoadAdditiveAsyncTransitionImmediately("Result");
    }
}
