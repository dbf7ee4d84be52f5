using UnityEngine;

public class PIEPIECESCRIPT : MonoBehaviour {
	
	private bool m_bForceApplied = false;
	public float ExplosionForce = 100.0f;
	public float ExplosionRadius = 1.0f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// A single explosion is applied to the first child's rigidbody on the first physics step,
	/// centred on this object.
	/// </summary>
	void FixedUpdate () {
		if(!m_bForceApplied)
		{
			m_bForceApplied = true;
			transform.GetChild(0).rigidbody.AddExplosionForce(ExplosionForce, transform.position, ExplosionRadius);
		}
	}
}
