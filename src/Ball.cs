/*
 * Runs the player ball for one stage. Start caches the spawn point, loads the effect prefabs and
 * finds the stage objects it needs, then calls Restart. If the scene has no gem, it spawns one at
 * the goal, and it hides the gem when UserData reports none for this stage. Collisions with "Bar"
 * objects fill m_JumpCheck, which FixedUpdate clears every physics step and JumpButton reads
 * through isJumpEnable; the same collisions reparent the ball root onto moving parts. Leaving the
 * screen, damage triggers and the goal trigger end the run by writing miss, damaged and clear
 * flags into UserData's stage record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ball : MonoBehaviour
{
    const float ScreenWidth_    = 750.0f;
    const float ScreenWidthHalf_= 375.0f;

    //--

    bool isAlive { get; set; }

    //--

    Vector3             default_pos;

    GameObject          damage_eff_prefab = null;
    GameObject          goal_eff_prefab = null;

    BallImg             m_BallImg;

	/// <summary>
	/// Handle returned by Sound.player.Play for the looping music, kept so OnMiss, OnDamage and
	/// OnClear can stop that exact sound.
	/// </summary>
	int					hBgm;

    /// <summary>
    /// Rigidbody position sampled at the start of each FixedUpdate; OnDamage uses it together with
    /// the current position when it orients the damage effect.
    /// </summary>
    Vector3             prev_pos;

    StageRule           m_StageRule;

    GameObject          m_DefaultParent;
    GameObject          m_BallRoot;
    GameObject          m_Goal;

    /// <summary>
    /// Seconds since the last jumpable stay contact: FixedUpdate adds each fixed step and
    /// OnCollisionStay2D resets it. OnCollisionEnter2D plays the landing click only once this
    /// passes 0.334.
    /// </summary>
    float               m_NoContactTime = 0.0f;

    float               screenshot_process_sec;
    const float         ScreenShotWaitSec = 0.5f;

    /// <summary>
    /// One bool per contact point plus one for their average, added by the collision callbacks.
    /// FixedUpdate clears it, and Unity runs collision callbacks after FixedUpdate, so it holds
    /// only the results of the latest physics step.
    /// </summary>
    List<bool>          m_JumpCheck = new List<bool>();

    enum Direction
    {
        Right,
        Left,
    }
    /// <summary>
    /// Facing the sprite currently shows, so SetFlipX is called only when the horizontal velocity
    /// changes sign and not every frame.
    /// </summary>
    Direction           m_Direction = Direction.Right;


    //--

    void Start()
    {
        // Taken before anything moves the ball; Restart puts the ball back here.
        default_pos = transform.position;
        damage_eff_prefab = Resources.Load<GameObject>("Stage/Ball/Particle_miss");
        goal_eff_prefab = Resources.Load<GameObject>("Stage/Ball/Particle_clear");

        m_DefaultParent = GameObject.Find("STAGE_SET");
        // The ball's parent, not the ball itself, is what gets reparented onto moving parts, so
        // the ball needs a parent object.
        m_BallRoot = transform.parent.gameObject;

        m_Goal = GameObject.FindGameObjectWithTag("Goal");

        m_BallImg = FindObjectOfType<BallImg>();
        
        m_StageRule   = FindObjectOfType<StageRule>();

        GameObject gem = GameObject.FindGameObjectWithTag("Gem");
        if( gem == null )
        {
            var goal    = GameObject.FindGameObjectWithTag("Goal");
            var gem_prefab = Resources.Load("Stage/parts/gem") as GameObject;
            gem = GameObject.Instantiate( gem_prefab );
            gem.transform.position = goal.transform.position;
        }
        // Either way the gem stays in the scene; it is only deactivated when existsStageGem is
        // false for the current stage index.
        if( !UserData.I().existsStageGem( UserData.I().stage.stageIdx ) )
        {
            gem.SetActive( false );
        }

        Restart();
    }

    //--

    void FixedUpdate()
	{
        // The old sample is copied before the new one is taken, so isTouchingAnyLayer always holds
        // the value from one step earlier than isTouchingAnyLayerPrev.
        isTouchingAnyLayer = isTouchingAnyLayerPrev;
		prev_pos = GetComponent<Rigidbody2D>().position;
        isTouchingAnyLayerPrev = GetComponent<Rigidbody2D>().IsTouchingLayers();

        m_JumpCheck.Clear();

        m_NoContactTime += Time.fixedDeltaTime;
    }

    //-- 接触が終了するタイミングをPhysicsで取れないので、強引な方法ではありますが前回の値と比較してみました

    bool isTouchingAnyLayer { get; set; }
    bool isTouchingAnyLayerPrev { get; set; }

    //--

    void UpdateImageDirection()
    {
        // When the avatar does not flip, m_Direction is not tracked and stays as Restart set it.
        if (!m_BallImg.useReverse) { return; }

        // 右向き判定
        switch( m_Direction )
        {
        // 右向き
        case Direction.Right:
            // A strictly negative x flips; zero velocity keeps the current facing.
            if( GetComponent<Rigidbody2D>().velocity.x < 0.0f )
            {
                m_BallImg.SetFlipX( true );
                m_Direction = Direction.Left;
            }
            break;
        // 左向き
        case Direction.Left:
            if (GetComponent<Rigidbody2D>().velocity.x > 0.0f)
            {
                m_BallImg.SetFlipX( false );
                m_Direction = Direction.Right;
            }
            break;
        }
    }

    //--

	void Update()
    {
        // In screenshot mode the stage is captured after a short wait and then unloads itself, so
        // AutoScreenShot goes on to the next stage.
        if( UserData.developStageScreenShotMode && screenshot_process_sec < ScreenShotWaitSec )
        {
            screenshot_process_sec += Time.deltaTime;
            if( screenshot_process_sec >= ScreenShotWaitSec )
            {
                ScreenCapture.CaptureScreenshot( gameObject.scene.name + ".png" );
                SceneManager.UnloadSceneAsync( gameObject.scene );
            }
        }

        if( isAlive )
        {
            UpdateImageDirection();

            // OnMiss clears isAlive, so this check and the miss fire only once per run.
            if ( CheckScreenOut() )
            {
                OnMiss();
            }

            // After a clear the ball is snapped to the goal every frame, so it follows the goal
            // while the result is pending.
            if (UserData.I().stage.clear)
            {
                transform.position = m_Goal.transform.position;
            }
        }
    }

    //--

    void Restart()
    {
        m_BallImg.SetFlipX( false );
        m_Direction = Direction.Right;

        m_BallImg.Restart();

        // Both the body and the transform are set, so physics and rendering agree on the spawn
        // point at once.
        GetComponent<Rigidbody2D>().position = default_pos;

        transform.position = default_pos;

        FullStop();
        gameObject.SetActive(true);

		// Looping music; the handle is overwritten on every Restart.
		hBgm = Sound.player.Play( "senses-circuit__loop_41", 0.4f, 1.0f, true, 0.0f, 0.0f );

        isAlive = true;

        UserData.I().stage.Restart();
    }

    //--

    public void FullStop(bool angular_stop=true)
    {
        // Only linear velocity is zeroed unless angular_stop is true. JumpButton passes false so
        // the ball keeps spinning into a jump.
        Vector2 velocity = GetComponent<Rigidbody2D>().velocity;

        velocity.x = 0.0f;
        velocity.y = 0.0f;

        GetComponent<Rigidbody2D>().velocity = velocity;

        if (angular_stop)
        {
            GetComponent<Rigidbody2D>().angularVelocity = 0f;
        }
    }

    //--

    bool CheckScreenOut()
    {
        // The collider radius is a margin around the screen. With radius 20 the ball is out once
        // its centre is below y -20 or outside x -20 to Screen.width+20. There is no top test, so
        // flying above the screen never counts.
        float       ball_radius_ = GetComponent<CircleCollider2D>().radius;
        Vector3 scrPos = Camera.main.WorldToScreenPoint(transform.position);
        if (scrPos.y < 0-ball_radius_) {
            return true;
        }
        if (scrPos.x < 0.0f - ball_radius_) {
            return true;
        }
        if (scrPos.x > Screen.width + ball_radius_) {
            return true;
        }
        return false;
    }

    //-- ミスとダメージ

    void OnMiss()
    {
        // A screen-out miss spawns no effect, and BallImg.OnMiss plays no animation.
        Sound.player.Play("maou_boom", 1.0f, 1.0f, false, 0.0f, 0.0f);

		Sound.player.Stop( hBgm, 0.65f );

        isAlive = false;

        UserData.I().stage.miss = true;
        m_BallImg.OnMiss( Vector3.zero );
    }

    void OnDamage( Vector3 effpos)
    {
        // The collider goes off first, so no further collisions or triggers reach this ball. Zero
        // gravity and FullStop then freeze it at the hazard, and a zero trail time removes the
        // trail.
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Rigidbody2D>().position = effpos;
        GetComponent<Rigidbody2D>().gravityScale = 0.0f;
        FullStop(true);
        GetComponent<TrailRenderer>().time = 0.0f;

        GameObject dmgEff = GameObject.Instantiate(damage_eff_prefab);
        dmgEff.transform.position = this.transform.position;
        dmgEff.transform.rotation = Quaternion.FromToRotation(prev_pos, transform.position - prev_pos) * dmgEff.transform.rotation;

        Sound.player.Play("onjin_wareru", 1.0f, 1.0f, false, 0.0f, 0.0f);

		Sound.player.Stop( hBgm, 0.65f );

        isAlive = false;

        UserData.I().stage.miss = true;
        // Stage reads damaged to wait 2 seconds before the result, instead of 0 for a plain miss.
        UserData.I().stage.damaged = true;
        m_BallImg.OnDamaged( effpos );
    }

    void OnClear(Vector3 effpos)
    {
        // Detaches from any moving part first; OnTriggerStay2D then attaches the root to the goal.
        SetDefaultParent();

        GetComponent<Rigidbody2D>().position = effpos;
        GetComponent<Rigidbody2D>().gravityScale = 0.0f;
        FullStop(true);
        GetComponent<Collider2D>().enabled = false;

        GameObject goalEff = GameObject.Instantiate(goal_eff_prefab);
        goalEff.transform.position = this.transform.position;

        m_BallImg.OnClear( effpos );

        Sound.player.Play("soundeffectlab__decision23", 1.0f, 1.0f, false, 0.0f, 0.0f );

		// A fade time of 0 cuts the music immediately, unlike the 0.65 second fade on a miss.
		Sound.player.Stop( hBgm, 0.0f );

        UserData.I().stage.clear = true;

        // step counts jumps (JumpButton increments it). With ClearStep 3, clearing in 3 jumps sets
        // nice and 4 jumps does not.
        if( UserData.I().stage.step <= m_StageRule.ClearStep )
        {
            UserData.I().stage.nice = true;
        }
    }

    //-- 

    public Vector2 jump_power;
    public Vector2 jump_power_x2;

    /// <summary>
    /// True when any contact from the latest physics step passed the angle test.
    /// </summary>
    public bool isJumpEnable { get { return (m_JumpCheck.Contains(true)); } }
    public float JumpableDegree = 80f;


    /// <summary>
    /// Measures the angle from the ball centre to the contact, where -90 is straight down. A
    /// jumpable_degree of 80 allows -170 to -10: a contact directly below (-90) passes, and one
    /// directly to the right (0) fails. It also overwrites the public JumpableDegree.
    /// </summary>
    bool CheckHitDirDegree4Jump( Vector3 contact_point, float jumpable_degree )
    {
        JumpableDegree = jumpable_degree;

        float   min = -90 - JumpableDegree;
        float   max = -90 + JumpableDegree;

        Vector3 ball_to_coll = contact_point - this.transform.position;
        ball_to_coll.z = 0;

        float   ball_to_coll_deg = Mathf.Rad2Deg * Mathf.Atan2(ball_to_coll.y, ball_to_coll.x );
        if( min <= ball_to_coll_deg && ball_to_coll_deg <= max )
        {
            return true;
        }

        return false;
    }

    //--

    GameObject last_contact;

    /// <summary>
    /// Guards SetDefaultParent, so the root is moved back only after SetParentParts attached it.
    /// </summary>
    bool    isConnectingParentParts = false;

    void SetParentParts( GameObject obj )
    {
        isConnectingParentParts = true;
        m_BallRoot.transform.SetParent( obj.transform );
    }

    public void SetDefaultParent()
    {
        if( !isConnectingParentParts ) { return; }

        isConnectingParentParts = false;
        m_BallRoot.transform.SetParent( m_DefaultParent.transform );
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        switch (coll.collider.tag)
        {

        case "Bar":

            // Bars with no parts_base on the collided object use 80 degrees.
            float   jumpableDegree = 80f;
            {
                parts_base  pb = coll.gameObject.GetComponent<parts_base>();
                if( pb != null )
                {
                    jumpableDegree = pb.GetJumpableDegree();
                }
            }

            Vector2     impact_pos = Vector2.zero;
            var     is_hit_jump = false;
            foreach( ContactPoint2D contact in coll.contacts )
            {
                bool b = CheckHitDirDegree4Jump( contact.point, jumpableDegree );
                m_JumpCheck.Add( b );
                is_hit_jump |= b;

                impact_pos += contact.point;
            }

            if( coll.contacts.Length > 0 )
            {
                // Averages the contact points into one extra sample: contacts (0,-10) and (10,-10)
                // give (5,-10).
                impact_pos *= ( 1.0f / coll.contacts.Length );
                bool    b = CheckHitDirDegree4Jump( impact_pos, jumpableDegree );
                m_JumpCheck.Add(b);
                is_hit_jump |= b;
            }


            {
                // Unlike the lookup above, this one also searches parents, because kinematic parts
                // may carry parts_base higher up.
                parts_base  pb = coll.gameObject.GetComponentInParent<parts_base>();
                if( pb != null && is_hit_jump && pb.isKinematicOnTouching )
                {
                    SetParentParts( coll.gameObject );
                }
                else
                {
                    SetDefaultParent();
                }
            }

            // Click only on a jumpable landing after more than 0.334 s without jumpable contact,
            // and only when it is on a different object than the previous collision.
            if (is_hit_jump && m_NoContactTime > 0.334f && last_contact != coll.gameObject)
            {
                Sound.player.Play("click1", 1.0f, 1.0f, false, 0.0f, 0.0f);
            }

            break;

        default:

            break;
        }

        // Updated for every tag, not only bars.
        last_contact = coll.gameObject;

    }

    void OnCollisionStay2D(Collision2D coll)
    {
        switch (coll.collider.tag)
        {

        case "Bar":

            Vector2     impact_pos = Vector2.zero;
            var     is_hit_jump = false;
            float   jumpableDegree = 80f;
            {
                parts_base  pb = coll.gameObject.GetComponent<parts_base>();
                if (pb != null)
                {
                    // 本当は継承側で設定するようにしたいのですが、致し方無いので速度対策でこのような形に
                    jumpableDegree = pb.GetJumpableDegree();
                }
            }

            foreach( ContactPoint2D contact in coll.contacts )
            {
                bool    b = CheckHitDirDegree4Jump( contact.point, jumpableDegree );
                m_JumpCheck.Add(b);
                is_hit_jump |= b;

                impact_pos += contact.point;
            }

            if( coll.contacts.Length > 0 )
            {
                impact_pos *= (1.0f / coll.contacts.Length );
                bool    b = CheckHitDirDegree4Jump( impact_pos, jumpableDegree );
                m_JumpCheck.Add(b);
                is_hit_jump |= b;
            }

            if( is_hit_jump )
            {
                // Rolling on a bar keeps resetting this, so staying on the same bar never re-arms
                // the click.
                m_NoContactTime = 0.0f;
            }

            //--

            if( !isConnectingParentParts )
            {
                parts_base  pb = coll.gameObject.GetComponent<parts_base>();
                if (pb == null)
                {
                    pb = coll.gameObject.GetComponentInParent<parts_base>();
                }
                if( pb != null )
                {
                    if (is_hit_jump && pb.isKinematicOnTouching)
                    {
                            SetParentParts( coll.gameObject );
                    }
                }
            }

            break;

        default:

            break;
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        switch (coll.collider.tag)
        {
        case "Bar":

            // Leaving any bar detaches the root, even if it is attached to a different part.
            SetDefaultParent();

            break;

        default:

            break;
        }
    }

    //--

    void OnTriggerEnter2D( Collider2D coll )
    {
        // Gems and hazards are ignored when UserData reports that the stage is not playing.
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        switch ( coll.tag )
        {
        case "Gem":
            UserData.I().stage.got_gem = true;
            coll.gameObject.SetActive( false );
            Sound.player.Play( "kouka-on-lab__money-drop1", 1.0f, 1.0f, false, 0.0f, 0.0f );
            break;
        case "Damage":
            if (UserData.I().stage.isPlaying)
            {
                OnDamage( coll.transform.position );
            }
            break;
        }
    }

    void OnTriggerStay2D( Collider2D coll )
    {
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        switch (coll.tag )
        {
        case "Goal":
            Vector3     goal = coll.gameObject.transform.position;
            goal.z = 0f;
            Vector3     ball = this.transform.position;
            ball.z = 0f;
            var distance = Vector3.Distance( goal, ball );
            // The distance is measured in the XY plane only. The clear needs the centres within
            // 27.5 units, not just an overlap. OnClear disables the collider, so this normally
            // fires once.
            if( distance <= 27.5f )
            {
                OnClear( coll.transform.position );
                // Runs after OnClear's detach, so the root ends up attached to the goal object.
                SetParentParts( coll.gameObject );
            }
            break;
        }
    }

    //--

    public bool CheckCollision_DeviceWall()
    {
        // Pushes the ball back inside the screen edges and returns true when it moved it. Only one
        // side is corrected per call, and the left side is checked first.
        var rb = GetComponent<Rigidbody2D>();
        var col = GetComponent<CircleCollider2D>();
        var radius = col.radius;
        var pos = rb.transform.position;
        var left_edge = pos;
        left_edge.x -= radius;
        var right_edge = pos;
        right_edge.x += radius;

        var scrPos = Camera.main.WorldToScreenPoint(pos);
        var left_scrPos = Camera.main.WorldToScreenPoint(left_edge);
        var right_scrPos = Camera.main.WorldToScreenPoint(right_edge);

        // The walls are the screen edges, 0 and Screen.width, in WorldToScreenPoint's units.
        var left_wall_x = 0.0f;
        var right_wall_x = (float)Screen.width;
        // Screen pixels per world unit across the ball, so that a pixel overlap moves the ball by
        // the matching world distance.
        var pixelsPerUnit = (right_scrPos.x - left_scrPos.x) / (right_edge.x - left_edge.x);
        
        if ( left_scrPos.x < left_wall_x)
        {
            // The pixel overlap is converted to world units: at 2 px per unit, a left edge at -10
            // px moves the ball 5 units right.
            var offset = (left_wall_x - left_scrPos.x) / pixelsPerUnit;
            pos.x += offset;
            rb.transform.position = pos;
            return true;
        }
        if ( right_scrPos.x > right_wall_x )
        {
            var offset = (right_wall_x - right_scrPos.x) / pixelsPerUnit;
            pos.x += offset;
            rb.transform.position = pos;
            return true;
        }
        return false;
    }
}
