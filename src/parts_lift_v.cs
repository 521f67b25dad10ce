/*
 * Moves an object up and down between two end points, pausing at each end, and is the vertical
 * counterpart of parts_lift_h. Awake caches the Rigidbody2D and the starting position. Start
 * derives the top and bottom ends from the initial state, marks AutoShadowSprite components as
 * locally moving, registers a handler per state, enters init_state and sets the inherited
 * isKinematicOnTouching flag. Update waits out starting_wait, then steps the state machine by the
 * frame time.
 */
using UnityEngine;

public class parts_lift_v : parts_base {
	enum State {
		MoveUp,
		WaitOnTop,
		MoveDown,
		WaitOnBottom
	}

	[SerializeField]
	State init_state;
	
	public float starting_wait;

	Vector2 default_pos;
	Vector2 top_pos;
	Vector2 bottom_pos;
	Rigidbody2D rigidBody;

	public float timesec_to_edge = 1.0f;
	public float move_limit_px = 100.0f;
	public float pause_sec_on_top = 0.5f;
	public float pause_sec_on_bottom = 0.5f;

	TState<State> state = new TState<State>();
	
	void Awake()
	{
		rigidBody = GetComponent<Rigidbody2D>();
		default_pos.Set(transform.position.x, transform.position.y);
	}

	// Use this for initialization
	void Start () {
		// MoveUp and WaitOnBottom start at the bottom, so the top lies move_limit_px above.
		// WaitOnTop and MoveDown (the default case) start at the top. Example: y = 5 and limit 2
		// with WaitOnTop gives top 5 and bottom 3.
		switch ( init_state ) {
		case State.MoveUp:
			top_pos.Set(transform.position.x, transform.position.y + move_limit_px);
			bottom_pos.Set(transform.position.x, transform.position.y);
			break;

		case State.WaitOnTop:
			top_pos.Set(transform.position.x, transform.position.y);
			bottom_pos.Set(transform.position.x, transform.position.y - move_limit_px);
			break;
			
		case State.WaitOnBottom:
			bottom_pos.Set(transform.position.x, transform.position.y);
			top_pos.Set(transform.position.x, transform.position.y + move_limit_px);
			break;
		
		default:
			top_pos.Set(transform.position.x, transform.position.y);
			bottom_pos.Set(transform.position.x, transform.position.y - move_limit_px);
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
		
		state.Add(State.MoveDown, StateMoveDown);
		state.Add(State.MoveUp, StateMoveUp);
		state.Add(State.WaitOnBottom, StateWaitOnBottom);
		state.Add(State.WaitOnTop, StateWaitOnTop);
		
		state.Set(init_state);
		// Sets the flag inherited from parts_base to true, whatever value the inspector held.
		isKinematicOnTouching = true;
	}
	
	/*
	 * ========================================================================
	 * Events / Commands
	 * ========================================================================
	 */
	void cmdRestart() {
		state.Set(init_state);
	}
	
	// Update is called once per frame
	void Update () {
		// Until starting_wait reaches zero, the lift neither moves nor advances its state.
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
	void StateMoveDown() {
		// Progress is capped at 1 so the lift stops exactly on the end. For example,
		// timesec_to_edge 1 with 1.2 s spent in the state gives t = 1, and the state switches.
		float t = state.Time / timesec_to_edge;
		if (t > 1) {
			t = 1;
		}

		Vector2 pos = Vector2.Lerp(top_pos, bottom_pos, t);
		// Sets the world position, which is consistent with how the end points were taken.
		transform.SetPosition( pos.x, pos.y, transform.position.z );

		if (t >= 1.0f) {
			// With a pause of zero, the lift heads straight back up instead of waiting.
			if (pause_sec_on_bottom > 0) {
				state.Set(State.WaitOnBottom);
			} else {
				state.Set(State.MoveUp);
			}
		}
	}
	
	void StateWaitOnBottom() {
		// Waits until state.Time reaches pause_sec_on_bottom, then starts moving up again.
		if (state.Time >= pause_sec_on_bottom) {
			state.Set(State.MoveUp);
		}
	}
	
	void StateMoveUp() {
		float t = state.Time / timesec_to_edge;
		if (t > 1) {
			t = 1;
		}
		
		Vector2 pos = Vector2.Lerp(bottom_pos, top_pos, t);
		transform.SetPosition( pos.x, pos.y, transform.position.z );
		
		if (t >= 1.0f) {
			if (pause_sec_on_top > 0) {
				state.Set(State.WaitOnTop);
			} else {
				state.Set(State.MoveDown);
			}
		}
	}
	
	void StateWaitOnTop() {
		if (state.Time >= pause_sec_on_top) {
			state.Set(State.MoveDown);
		}
	}	
}
