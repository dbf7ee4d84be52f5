using UnityEngine;

/// <summary>
/// Holds settings only. This class defines no behaviour.
/// </summary>
public class GUITEXTURESCRNSCALED : MonoBehaviour {

  // Set this so that it's predictable for the current solution
    public int ScreenHeightDesign = 900;

    public TextAnchor Anchor;
    public Texture2D Texture;
    public Color ColourMultiply = Color.white;

}
