/*
 * Draws the ball's avatar sprite. Start picks the sprite and its rotation and flip flags from
 * AvatarInfo for the current avatar. Update copies the ball's position every frame, and its
 * rotation only when inheritRot is set. Ball calls Restart, OnDamaged and OnClear to play the
 * matching animator states; OnMiss plays nothing.
 */
using UnityEngine;

public class BallImg : MonoBehaviour
{
    [SerializeField] GameObject m_Ball = null;

    AnimatorEx  m_Anim;

    //--

    public bool         inheritChildRotation
    {
        get; set;
    }
    public bool         useReverse
    {
        get; set;
    }

    //--

    void Start()
    {
        var info = AvatarInfo.Get( UserData.I().avatarId );

        inheritChildRotation = info.inheritRot;
        useReverse = info.useReverse;

        var path = AvatarInfo.GetResourcePath4Stage( UserData.I().avatarId );
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>( path );

        m_Anim = new AnimatorEx( GetComponent<Animator>(), "Base Layer." );
    }

    public void     SetFlipX( bool flip )
    {
        // Avatars that do not flip ignore every call, so Ball's facing changes have no visible
        // effect.
        if( !useReverse ) { return; }
        GetComponent<SpriteRenderer>().flipX = flip;
    }

    void Update()
    {
        // Follows the ball in Update, so the sprite trails the physics body by up to a frame.
        transform.position = m_Ball.transform.position;
        if( inheritChildRotation )
        {
            transform.rotation = m_Ball.transform.rotation;
        }
    }

    public void Restart()
    {
        m_Anim.Play( "default", 1.0f, 0.0f );
    }

    public void OnMiss( Vector3 effpos )
    {
    }

    public void OnDamaged( Vector3 effpos )
    {
        m_Anim.Play( "miss", 1.0f, 0.0f );
    }

    public void OnClear( Vector3 effpos )
    {
        m_Anim.Play( "clear", 1.0f, 0.0f );
    }
}
