using UnityEngine;

/// <summary>
/// Lets the scene's ambient light be driven through the public AmbientLightColour field. The field
/// starts from the current setting, and RenderSettings.ambientLight is written only on frames where
/// the field has changed.
/// </summary>
public class ANIMATEAMBIENTLIGHT : MonoBehaviour 
{
    public Color AmbientLightColour;
    private Color prev_AmbientLightColour;

	void Start () 
    {
        AmbientLightColour = RenderSettings.ambientLight;
        prev_AmbientLightColour = AmbientLightColour;
	}
	
	void Update () 
    {
        if (AmbientLightColour != prev_AmbientLightColour)
        {
            RenderSettings.ambientLight = AmbientLightColour;
            prev_AmbientLightColour = AmbientLightColour;
        }

    }
}
