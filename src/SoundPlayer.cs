using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed number of AudioSource channels on one GameObject. Play returns a handle that Stop
/// takes; Update runs the fades, so the owner calls it every frame.
/// </summary>
public class SoundPlayer
{
	private class Channel
	{
		public AudioSource source;
		public int handle = -1;
		public float volume;
		public float fadeInSec;
		public float fadeInTime;
		public float fadeOutSec;
		public float fadeOutTime;
		public bool fadingOut;

		public bool isFree {
			get {
				return !source.isPlaying;
			}
		}
	}

	private List<Channel> m_Channels = new List<Channel>();
	private Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
	private int m_NextHandle = 0;

	public bool isMute { get; private set; }

	public SoundPlayer(GameObject owner, int channels)
	{
		for(int i=0; i<channels; ++i) {
			Channel ch = new Channel();
			ch.source = owner.AddComponent<AudioSource>();
			m_Channels.Add(ch);
		}
	}

	/// <summary>
	/// Takes every AudioClip under the Resources path, by name.
	/// </summary>
	public void Load(string path)
	{
		foreach(AudioClip clip in Resources.LoadAll<AudioClip>(path)) {
			m_Clips[clip.name] = clip;
		}
	}

	/// <summary>
	/// Plays on a free channel and returns its handle; -1 for an unknown clip, no free channel, or
	/// while muted. fadeInSec raises the volume from 0 over that time; startSec is where in the clip
	/// it starts.
	/// </summary>
	public int Play(string name, float volume = 1, float pitch = 1, bool loop = false, float fadeInSec = 0, float startSec = 0)
	{
		if(isMute) {
			return -1;
		}
		AudioClip clip;
		if(!m_Clips.TryGetValue(name, out clip)) {
			Debug.LogWarning("SoundPlayer: no clip " + name);
			return -1;
		}
		Channel ch = m_Channels.Find(c => c.isFree);
		if(ch == null) {
			return -1;
		}

		ch.handle = m_NextHandle++;
		ch.volume = volume;
		ch.fadeInSec = fadeInSec;
		ch.fadeInTime = 0;
		ch.fadingOut = false;
		ch.source.clip = clip;
		ch.source.pitch = pitch;
		ch.source.loop = loop;
		ch.source.volume = (fadeInSec > 0) ? 0 : volume;
		ch.source.time = startSec;
		ch.source.Play();
		return ch.handle;
	}

	/// <summary>
	/// Fades the sound of that handle out over fadeSec (0: at once) and stops it.
	/// </summary>
	public void Stop(int handle, float fadeSec)
	{
		if(handle < 0) {
			return;
		}
		foreach(Channel ch in m_Channels) {
			if(ch.handle == handle && !ch.isFree) {
				StopChannel(ch, fadeSec);
			}
		}
	}

	/// <summary>
	/// Fades every sound of that clip out over fadeSec (0: at once) and stops it.
	/// </summary>
	public void Stop(string name, float fadeSec)
	{
		foreach(Channel ch in m_Channels) {
			if(!ch.isFree && ch.source.clip != null && ch.source.clip.name == name) {
				StopChannel(ch, fadeSec);
			}
		}
	}

	public bool IsPlaying(string name)
	{
		foreach(Channel ch in m_Channels) {
			if(ch.source.isPlaying && ch.source.clip != null && ch.source.clip.name == name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Muting stops every channel; Play does nothing while muted.
	/// </summary>
	public void SetMute(bool mute)
	{
		isMute = mute;
		if(mute) {
			foreach(Channel ch in m_Channels) {
				StopChannel(ch, 0);
			}
		}
	}

	public void Update(float dt)
	{
		foreach(Channel ch in m_Channels) {
			if(!ch.source.isPlaying) {
				continue;
			}
			if(ch.fadingOut) {
				ch.fadeOutTime += dt;
				if(ch.fadeOutTime >= ch.fadeOutSec) {
					ch.fadingOut = false;
					ch.source.Stop();
				} else {
					ch.source.volume = ch.volume * (1 - ch.fadeOutTime / ch.fadeOutSec);
				}
			} else if(ch.fadeInTime < ch.fadeInSec) {
				ch.fadeInTime += dt;
				ch.source.volume = ch.volume * Mathf.Min(1, ch.fadeInTime / ch.fadeInSec);
			}
		}
	}

	/// <summary>
	/// Stops every channel and removes its AudioSource; Play then has no channel.
	/// </summary>
	public void Release()
	{
		foreach(Channel ch in m_Channels) {
			StopChannel(ch, 0);
			Object.Destroy(ch.source);
		}
		m_Channels.Clear();
	}

	private void StopChannel(Channel ch, float fadeSec)
	{
		if(fadeSec <= 0) {
			ch.fadingOut = false;
			ch.source.Stop();
			return;
		}
		// The fade starts from the volume it is at now.
		ch.volume = ch.source.volume;
		ch.fadeInSec = 0;
		ch.fadingOut = true;
		ch.fadeOutSec = fadeSec;
		ch.fadeOutTime = 0;
	}
}
