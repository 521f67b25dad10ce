using System;
using System.Collections.Generic;

/// <summary>
/// State machine over an enum: one handler per state, called by Update. Time counts from the last
/// Set, StepTime from the last Set or Step change.
/// </summary>
public class TState<T> where T : struct, Enum
{
	private Dictionary<T, Action> m_Handlers = new Dictionary<T, Action>();
	private T m_State;
	private int m_Step = 0;
	private bool m_Is1st = false;
	private bool m_Next1st = false;
	// Bumped by Set and by Step, so Update does not add this frame's time to a count reset inside
	// the handler.
	private int m_SetCount = 0;
	private int m_StepCount = 0;

	public float Time { get; private set; }
	public float StepTime { get; private set; }

	public int Step {
		get {
			return m_Step;
		}
		set {
			m_Step = value;
			StepTime = 0;
			++m_StepCount;
		}
	}

	public void Add(T state, Action handler)
	{
		m_Handlers[state] = handler;
	}

	public void Set(T state, int step = 0)
	{
		m_State = state;
		m_Step = step;
		Time = 0;
		StepTime = 0;
		m_Next1st = true;
		++m_SetCount;
		++m_StepCount;
	}

	public bool Is(T state)
	{
		return EqualityComparer<T>.Default.Equals(m_State, state);
	}

	/// <summary>
	/// True for the whole first handler call after Set.
	/// </summary>
	public bool Is1stUpdate()
	{
		return m_Is1st;
	}

	public void Update(float dt)
	{
		m_Is1st = m_Next1st;
		m_Next1st = false;
		int setCount = m_SetCount;
		int stepCount = m_StepCount;

		Action handler;
		if(m_Handlers.TryGetValue(m_State, out handler) && handler != null) {
			handler();
		}
		m_Is1st = false;

		if(setCount == m_SetCount) {
			Time += dt;
		}
		if(stepCount == m_StepCount) {
			StepTime += dt;
		}
	}
}
