/*
 * Each frame, sizes the attached GUI texture's pixel inset to the full screen and moves the object
 * to x and y zero, keeping its z.
 */
using UnityEngine;

public class FULLSCREENGUITEXTURE : MonoBehaviour {

  Rect m_PixelInset = new Rect();
  Vector3 m_Position = Vector3.zero;

	// Update is called once per frame
	void Update () {
    m_PixelInset.x = 0;
    m_PixelInset.y = 0;
    m_PixelInset.width = Screen.width;
    m_PixelInset.height = Screen.height;
    guiTexture.pixelInset = m_PixelInset;
    m_Position.z = transform.position.z;
    transform.position = m_Position;
	}
}
