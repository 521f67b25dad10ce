/*
 * Holds the shared SoundPlayer that other scripts reach through Sound.player. Start creates it
 * with the saved mute setting and loads the "Sound" resources, and Update ticks it every frame, so
 * player is null until Start has run.
 */
using UnityEngine;

public class Sound : SingletonMono<Sound> {

    public static SoundPlayer  player      { get { return I().sound; } }

    //--

    private SoundPlayer sound;

	void Awake()
	{
        if (CheckAlreadyExists())
        {
            return;
        }
	}

	// Use this for initialization
	void Start()
    {
        sound = new SoundPlayer(this.gameObject, 20);
        sound.SetMute(UserData.savedata.isMute);

        player.Load( "Sound" );
    }

	// Update is called once per frame
	void Update()
    {
        sound.Update(Time.deltaTime);
    }
}
