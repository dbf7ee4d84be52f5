/*
 * Serializable holder for a lollipop pattern array, empty rather than null by default.
 */
using UnityEngine;

[System.Serializable]
public class LOLLYPATTERNLIST 
{
    public LOLLIPOPPATTERN[] m_Patterns = new LOLLIPOPPATTERN[0];
}
