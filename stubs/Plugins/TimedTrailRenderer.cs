// Stand-in for the TimedTrailRenderer script: keeps its settings, draws nothing.
using UnityEngine;

public class TimedTrailRenderer : MonoBehaviour
{
	public int RenderQueue;
}
