// Stand-in for the Unity engine, which does not run here: rendering, animation and audio components, which hold
// their values; particle systems stop after their duration, animators advance a one-second clip, audio sources keep time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Blank placeholder art: a name and nothing else.
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public bool flipX { get; set; }
	}

	public class Canvas : Behaviour { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class Material : Object
	{
		internal Material() { }
	}

	public class TrailRenderer : Component
	{
		public float time { get; set; } = 5f;
	}

	// Plays whenever its object becomes active and stops once its duration has passed.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		bool m_Playing;
		float m_Time;

		public bool isStopped { get { return !m_Playing; } }

		public void Play()
		{
			m_Playing = true;
			m_Time = 0f;
		}

		internal override void EngineEnable() { Play(); }
		internal override void EngineTick(float dt)
		{
			if(!m_Playing) {
				return;
			}
			m_Time += dt;
			if(m_Time >= duration) {
				m_Playing = false;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool IsName(string name) { return m_Name != null && Animator.SameState(m_Name, name); }
	}

	// Every state is a one-second clip: normalizedTime grows by dt * speed and does not wrap.
	public class Animator : Behaviour
	{
		const string LayerPrefix = "Base Layer.";

		class Event
		{
			public string state;
			public string method;
			public float time;
		}

		internal string defaultState;
		List<Event> m_Events = new List<Event>();
		string m_State;
		float m_Time;
		bool m_FirstTick;

		public float speed { get; set; } = 1f;

		// normalizedTime NegativeInfinity (Unity's "unspecified") starts the state from the beginning.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_State = stateName;
			m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			m_FirstTick = true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = m_Time };
		}

		public bool IsInTransition(int layerIndex) { return false; }

		internal void AddEvent(string state, string method, float time)
		{
			m_Events.Add(new Event { state = state, method = method, time = time });
		}

		internal static bool SameState(string a, string b)
		{
			return StripLayer(a) == StripLayer(b);
		}
		static string StripLayer(string s)
		{
			return s.StartsWith(LayerPrefix, StringComparison.Ordinal) ? s.Substring(LayerPrefix.Length) : s;
		}

		internal override void EngineEnable()
		{
			if(defaultState != null) {
				Play(defaultState, 0, 0f);
			}
		}

		internal override void EngineTick(float dt)
		{
			if(m_State == null) {
				return;
			}
			string state = m_State;
			float prev = m_Time;
			float now = prev + dt * speed;
			bool first = m_FirstTick;
			m_Time = now;
			m_FirstTick = false;
			foreach(Event e in m_Events.ToArray()) {
				// An event handler may play another state; the rest of this state's events are then dropped.
				if(m_State != state) {
					break;
				}
				if(!SameState(e.state, state)) {
					continue;
				}
				bool passed = (prev < e.time && e.time <= now) || (first && e.time == prev);
				if(passed) {
					gameObject.Send(e.method, null);
				}
			}
		}
	}

	// Blank placeholder audio: a name and a length of 0 seconds.
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }

		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			if(clip == null) {
				return;
			}
			if(m_Playing) {
				time = 0f;
			}
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			time = 0f;
		}

		internal override void EngineTick(float dt)
		{
			if(!m_Playing) {
				return;
			}
			time += dt * pitch;
			float length = clip == null ? 0f : clip.length;
			if(time < length) {
				return;
			}
			if(!loop) {
				Stop();
			} else {
				time = length > 0f ? time % length : 0f;
			}
		}
	}
}
