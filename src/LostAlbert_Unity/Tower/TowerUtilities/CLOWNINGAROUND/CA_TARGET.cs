using UnityEngine;

/// <summary>
/// CA_TARGET.cs
/// Base class for all clown target objects that will be hit inside the Clown In Around game.
/// This should never been attached to any game objects directly, instead it should be used as the base class for any new clown targets.
/// Clown targets can be spawned onto the layers of the scene (of which there are 6).
/// </summary>
public abstract class CA_TARGET : MonoBehaviour
{
    /// <summary>
    /// Every value needs a points entry in the manager's hit-area table, or scoring a hit on it
    /// throws KeyNotFoundException.
    /// </summary>
    public enum HITAREA
    {
        HEAD,
        BODY,
        ARM,
        LEG,
        FOOT
    };

    /// <summary>
    /// Order matters: the manager treats values below 3 as left-side starts and uses value % 3 as
    /// the layer, so LEFT_LAYERn and RIGHT_LAYERn share a layer.
    /// </summary>
    public enum STARTPOS
    {
        LEFT_LAYER1,
        LEFT_LAYER2,
        LEFT_LAYER3,
        RIGHT_LAYER1,
        RIGHT_LAYER2,
        RIGHT_LAYER3
    }

	/// <summary>
	/// Run if a hit to a target is detected.  
	/// </summary>
	/// <param name="hit">Hit Area.</param>
	public abstract void OnHit(CA_TARGET.HITAREA hit);

	/// <summary>
	/// Called when the target leaves its trigger.
	/// </summary>
	/// <param name="isLeft">Which side the target left through.</param>
	public abstract bool OnExitTrigger(bool isLeft);
}
