/*
 * Turns four UI buttons into jumps. Each handler does nothing unless the stage is playing and
 * Ball.isJumpEnable reports a jumpable contact. It then zeroes linear velocity, applies a
 * mass-scaled impulse, and counts one step and one jump. The left buttons negate the x of
 * jump_power or jump_power_x2; the right ones use it as is.
 */
using UnityEngine;

public class JumpButton : MonoBehaviour
{
    int layerMask;

    GameObject  m_BallObject;

    Ball        m_BallCtrl;

    //--

    void Start()
    {
        layerMask = LayerMask.GetMask("stage_parts");

        m_BallObject = GameObject.FindGameObjectWithTag( "Ball" );
        if( m_BallObject == null )
        {
            Debug.LogError( "m_BallObject is null." );
        }

        m_BallCtrl = m_BallObject.GetComponent<Ball>();
        if( m_BallCtrl == null )
        {
            Debug.LogError( "m_BallCtrl is null." );
        }
    }

    //--

    bool isBallOnBar
    {
        get
        {
            return m_BallCtrl.isJumpEnable;
        }
    }

    Vector2 jump_power
    {
        get
        {
            return m_BallCtrl.jump_power;
        }
    }

    Vector2 jump_power_x2
    {
        get
        {
            return m_BallCtrl.jump_power_x2;
        }
    }

    void BallStop()
    {
        m_BallCtrl.FullStop( false );
    }

    void BallAddForce(float x, float y )
    {
        float       mass = m_BallCtrl.GetComponent<Rigidbody2D>().mass;

        // An impulse changes velocity by force divided by mass, so scaling by mass makes the
        // velocity change equal jump_power. With mass 2 and jump_power (100, 200), the impulse is
        // (200, 400) and the ball leaves at (100, 200), since BallStop zeroed velocity first.
        x *= mass;
        y *= mass;

        // Detaches from any moving part so the jump is not carried along by it.
        m_BallCtrl.SetDefaultParent();

        m_BallCtrl.GetComponent<Rigidbody2D>().AddForce(new Vector2(x, y), ForceMode2D.Impulse);
        // In Unity 2D, positive torque turns counterclockwise, so a rightward jump spins the ball
        // clockwise.
        m_BallCtrl.GetComponent<Rigidbody2D>().AddTorque(-x * 20.0f, ForceMode2D.Impulse);
    }

    //--

    public void OnLeftButton()
    {
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        if ( isBallOnBar )
        {
            // Keeps angular velocity; only the linear part is reset before the impulse.
            BallStop();
            BallAddForce( -jump_power.x, jump_power.y );
            // step is what Ball.OnClear compares with ClearStep to award nice.
            UserData.I().stage.step++;
            UserData.I().AddJumpCount( 1 );
        }
    }

    public void OnRightButton()
    {
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        if ( isBallOnBar )
        {
            BallStop();
            BallAddForce( jump_power.x, jump_power.y );
            UserData.I().stage.step++;
            UserData.I().AddJumpCount( 1 );
        }
    }

    public void OnLeft2Button()
    {
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        if ( isBallOnBar )
        {
            BallStop();
            BallAddForce( -jump_power_x2.x, jump_power_x2.y );
            UserData.I().stage.step++;
            UserData.I().AddJumpCount( 1 );
        }
    }

    public void OnRight2Button()
    {
        if (!UserData.I().stage.isPlaying)
        {
            return;
        }

        if ( isBallOnBar )
        {
            BallStop();
            BallAddForce( jump_power_x2.x, jump_power_x2.y );
            UserData.I().stage.step++;
            UserData.I().AddJumpCount( 1 );
        }
    }
}
