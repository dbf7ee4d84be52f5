/*
 * Spins a particle-effect object, and on Decay stops its emitters and fades its lights and trails
 * linearly to zero over DecayTime, then destroys it. Start records each light's intensity and each
 * trail's time as the full-strength values for the fade.
 */
using UnityEngine;

public class PFXMAXSPINANIMATOR : MonoBehaviour 
{
	public GameObject[] Lights;
	private float[] LightOs;
	
	public GameObject[] Particles;
	
	public GameObject[] Trails;
	private float[] TrailOs;
	
	public float DecayTime = 0.5f;
	private bool bDecaying;
	private float fTimer;
	
	public bool debugDecayNow;
	
	// Use this for initialization
	void Start () 
	{
		bDecaying = false;
		fTimer = DecayTime;
		LightOs = new float[Lights.Length];
		
		for(int i = 0; i < Lights.Length; ++i)
		{
			Light l = null;
			// Entries without a Light component keep 0 and are skipped while fading.
			if((l = Lights[i].light) != null )
			{
				LightOs[i] = l.intensity;	
			}
		}
		TrailOs = new float[Trails.Length];
		for(int i = 0; i < Trails.Length; ++i)
		{
			 TrailOs[i] = Trails[i].GetComponent<TrailRenderer>().time;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{ 	
		// Scaled by deltaTime, so the spin rate does not depend on frame rate.
		transform.RotateAroundLocal(Vector3.up,-Time.deltaTime*2*Mathf.PI);
		if(bDecaying)
		{
			if(fTimer <= 0)
			{
				Destroy(gameObject);
				return;
			}
			else
			{
				for(int i = 0; i < Lights.Length; ++i)
				{
					Light l = null;
					if((l = Lights[i].light) != null )
					{
						// Linear fade, e.g. DecayTime 0.5 with 0.25 s left gives half the original
						// intensity.
						l.intensity = (fTimer/DecayTime)*LightOs[i];	
					}
				}
				
				for(int i = 0; i < Trails.Length; ++i)
				{
					 Trails[i].GetComponent<TrailRenderer>().time = (fTimer/DecayTime)*TrailOs[i];
				}
				
				
				fTimer -= Time.deltaTime;
			}
		}
		// Inspector toggle that triggers Decay once and then clears itself.
		if(debugDecayNow)
		{
			Decay();
			debugDecayNow = false;
		}
	}
	
	public void Decay()
	{
		this.bDecaying = true;
		// Calling Decay again restarts the fade from full strength.
		this.fTimer = this.DecayTime;
		for(int i = 0; i < Particles.Length; ++i)
		{
			Particles[i].GetComponent<ParticleEmitter>().emit = false;	
		}
	}
}
