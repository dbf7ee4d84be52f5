using UnityEngine;

/// <summary>
/// Empty component; attaching it adds no behaviour.
/// </summary>
public class TUTORIAL_INFO_HELPER : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
