/*
 * Moves an object back and forth horizontally between two end points, pausing at each end, driven
 * by a four-state machine. Start works out the end points from the starting position and the
 * initial state. It then marks the AutoShadowSprite components as locally moving, registers one
 * handler per state with TState and enters init_state. Update first counts down starting_wait,
 * then advances the state machine by the frame time. Each move handler interpolates over
 * timesec_to_edge seconds and, at the end, switches to the wait state or the opposite move.
 */
using UnityEngine;

public class parts_lift_h : parts_base {
	enum State {
		MoveRight,
		WaitOnRight,
		MoveLeft,
		WaitOnLeft
	}

	[SerializeField]
	State init_state;
	
	public float starting_wait;
	
	Vector2 default_pos;
	Vector2 right_pos;
	Vector2 left_pos;

	public float timesec_to_edge = 1.0f;
	public float move_limit_px = 100.0f;
	public float pause_sec_on_right = 0.5f;
	public float pause_sec_on_left = 0.5f;

	TState<State> state = new TState<State>();

	// Use this for initialization
	void Start () {
		default_pos.Set(transform.position.x, transform.position.y);
		
		// MoveRight and WaitOnLeft start at the left end, so the right end lies move_limit_px
		// further right. MoveLeft and WaitOnRight (the default case) start at the right end.
		// Example: x = 2 and move_limit_px = 3 with MoveLeft gives right 2 and left -1.
		switch ( init_state ) {
		case State.MoveRight:
			left_pos.Set(transform.position.x, transform.position.y);
			right_pos.Set(transform.position.x + move_limit_px, transform.position.y);
			break;

		case State.WaitOnLeft:
			left_pos.Set(transform.position.x, transform.position.y);
			right_pos.Set(transform.position.x + move_limit_px, transform.position.y);
			break;
			
		case State.MoveLeft:
			right_pos.Set(transform.position.x, transform.position.y);
			left_pos.Set(transform.position.x - move_limit_px, transform.position.y);
			break;
		
		default:
			right_pos.Set(transform.position.x, transform.position.y);
			left_pos.Set(transform.position.x - move_limit_px, transform.position.y);
			break;
		}

		AutoShadowSprite autoShadow = GetComponent<AutoShadowSprite>();
		if (autoShadow != null)
		{
			autoShadow.LocalMovingObject = true;
		}
		
		AutoShadowSprite[] autoShadows = GetComponentsInChildren<AutoShadowSprite>();
		foreach (AutoShadowSprite it in autoShadows)
		{
			it.LocalMovingObject = true;
		}

		state.Add(State.MoveLeft, StateMoveLeft);
		state.Add(State.MoveRight, StateMoveRight);
		state.Add(State.WaitOnLeft, StateWaitOnLeft);
		state.Add(State.WaitOnRight, StateWaitOnRight);
		
		state.Set(init_state);
	}
	
	/*
	 * ========================================================================
	 * Events / Commands
	 * ========================================================================
	 */
	void cmdRestart() {
		// Restarts the cycle from init_state, keeping the end points computed in Start.
		state.Set(init_state);
	}

	// Update is called once per frame
	void Update () {
		// The lift stays still until starting_wait runs out, and the state machine is not advanced
		// while it does.
		if (starting_wait > 0) {
			starting_wait -= Time.deltaTime;
			return;
		}
		state.Update(Time.deltaTime);
	}
	
	/*
	 * ========================================================================
	 * Event processing
	 * ========================================================================
	 */
	void StateMoveLeft() {
		// The fraction of the trip done, capped at 1. For example, timesec_to_edge 2 with 0.5 s
		// spent in the state gives 0.25, a quarter of the way from right to left.
		float t = state.Time / timesec_to_edge;
		if (t > 1) {
			t = 1;
		}
		
		Vector2 pos = Vector2.Lerp(right_pos, left_pos, t);
		// Sets the world position, as the end points were taken from it.
		transform.SetPosition( pos.x, pos.y, transform.position.z );
		
		if (t >= 1.0f) {
			// With a pause of zero, the lift turns around at once instead of entering a wait
			// state.
			if (pause_sec_on_left > 0) {
				state.Set(State.WaitOnLeft);
			} else {
				state.Set(State.MoveRight);
			}
		}
	}
	
	void StateWaitOnLeft() {
		if (state.Time >= pause_sec_on_left) {
			state.Set(State.MoveRight);
		}
	}
	
	void StateMoveRight() {
		float t = state.Time / timesec_to_edge;
		if (t > 1) {
			t = 1;
		}
		
		Vector2 pos = Vector2.Lerp(left_pos, right_pos, t);
		transform.SetPosition( pos.x, pos.y, transform.position.z );

		if (t >= 1.0f) {
			if (pause_sec_on_right > 0) {
				state.Set(State.WaitOnRight);
			} else {
				state.Set(State.MoveLeft);
			}
		}
	}
	
	void StateWaitOnRight() {
		if (state.Time >= pause_sec_on_right) {
			state.Set(State.MoveLeft);
		}
	}
}
