using UnityEngine;

public class PLAYSOUND : MonoBehaviour {

    public AUDIOPLAYER.SOUNDTYPE Sound;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Plays the configured Sound once and can be called from other components.
    /// </summary>
    public void PlaySound()
    {
        AUDIOPLAYER.PlayOneShotSound(Sound);
    }
}
