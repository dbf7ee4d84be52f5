/*
 * Keeps a TextMesh showing Text after passing it through MYSTRINGFUNCTIONS.ApplySlashToNewLine,
 * and reapplies it only when Text changes. If Text is empty at Start, it is seeded from the mesh's
 * current text.
 */
using UnityEngine;

public class EDITOR_TEXTMESH_SLASHES : MonoBehaviour
{
    public string Text = string.Empty;
    private string prevtxt = "qwertyuiopasdfghjklzxcfvgbnm";

	// Use this for initialization
	void Start ()
	{
	    if ((Text == string.Empty)
            && (GetComponent<TextMesh>() != null))
        {
            Text = GetComponent<TextMesh>().text;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Text != prevtxt)
        {
            GetComponent<TextMesh>().text = MYSTRINGFUNCTIONS.ApplySlashToNewLine(Text);
            prevtxt = Text;
        }
	}
}
