/*
 * Recolours every light under this object each frame from its facing. The X part of the forward
 * direction blends yellow toward green, and the Z part blends that toward red for the PLTest light
 * only. Forward (0,0,1) gives yellow lights and a red PLTest.
 */
using UnityEngine;

public class BALLOON : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
		float normal_x = Mathf.Abs(transform.forward.x);
		float normal_z = Mathf.Abs(transform.forward.z);
		
		Color lamp_base = Color.Lerp(Color.yellow, Color.green, normal_x);
		Color lamp = Color.Lerp(lamp_base,Color.red, normal_z);
		
		Component[] pointLights = GetComponentsInChildren(typeof(Light), true) as Component[];
		foreach (Light light in pointLights)
		{
			if (light.gameObject.name == "PLTest")
			{
				light.color = lamp;
			}
			else
			{			
				light.color = lamp_base;
			}
		}
	}

	void FixedUpdate ()
	{
	}
	
	void OnApplicationQuit ()
	{
	}

	void OnDisable ()
	{
	}
	
	void OnCollisionEnter (Collision TheCollision)
	{

	}
	
	void OnTriggerEnter (Collider TheCollider)
	{
	}
}
