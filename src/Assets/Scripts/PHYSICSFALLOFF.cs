/*
 * Shrinks an object, then destroys it, after it first touches something tagged Floor, through
 * either a collision or a trigger. That contact starts FixedUpdate advancing a timer by the fixed
 * step. After a delay, the scale shrinks to 0.02 of its original over FallOffTime. After one
 * second of contact, the rigidbody becomes kinematic and the collider becomes a trigger. Update
 * destroys the object once the coefficient reaches its floor.
 */
using UnityEngine;

public class PHYSICSFALLOFF : MonoBehaviour 
{
    public float FallOffTime = 3f;
    public float FallOffDelay = 3f;
    private float m_fFallOffCoef = 1.0f;//between 1 = start and 0 = finish
    private bool m_bFallingOff = false;
    private float m_fFallOffTimer = 0f;
    private float m_fPhyisicsDelay = 1f;

    Vector3 m_OriginScale;
    Color m_OriginColor;
    Color m_FadeColor;

	// Use this for initialization
	void Start () 
    {
        // Start replaces the inspector values with 1 second of delay and 1 second of shrinking.
        FallOffTime = 1.0f;
        FallOffDelay = 1.0f;
        m_OriginScale = transform.localScale;
        m_FadeColor = m_OriginColor;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_fFallOffCoef <= 0.02f)
        {
            Destroy(gameObject);
        }
	}

    void FixedUpdate()
    {
        if (m_bFallingOff)
        {
            m_fFallOffTimer = Mathf.Clamp(m_fFallOffTimer + Time.fixedDeltaTime, 0f, FallOffTime + FallOffDelay);
            float remainingtime = Mathf.Clamp(m_fFallOffTimer - FallOffDelay, 0f, FallOffTime);
            // With the values of 1 and 1, a timer of 1.5 gives 0.5 seconds of fading, so the
            // coefficient is (1 - 0.5) / 1 = 0.5.
            m_fFallOffCoef = (FallOffTime - remainingtime) / FallOffTime;
            m_fFallOffCoef = Mathf.Clamp(m_fFallOffCoef, 0.02f, 1.0f);
            m_FadeColor.a = m_OriginColor.a * m_fFallOffCoef;
            transform.localScale = m_OriginScale * m_fFallOffCoef;

            // For a little time the object tumbles about on the floor, giving us some anarchic visuals (fun times), then it turns into a static trigger box.
            m_fPhyisicsDelay -= Time.fixedDeltaTime;
            // Until this delay runs out, the body stays under physics. After that it stops moving
            // and only reports overlaps.
            if( m_fPhyisicsDelay <= 0f )
            {
                rigidbody.isKinematic = true;
                collider.isTrigger = true;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // The !m_bFallingOff check stops a second floor contact from restarting the timers.
        if (collision.collider.gameObject.tag == "Floor" && !m_bFallingOff )
        {
            m_bFallingOff = true;
            m_fFallOffCoef = 1f;
            m_fFallOffTimer = 0f;
            m_fPhyisicsDelay = 1f;
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        // Handles floor contact through a trigger the same way as a collision, including the same
        // guard against restarting.
        if (collision.collider.gameObject.tag == "Floor" && !m_bFallingOff )
        {
            m_bFallingOff = true;
            m_fFallOffCoef = 1f;
            m_fFallOffTimer = 0f;
            m_fPhyisicsDelay = 1f;
        }
    }
}
