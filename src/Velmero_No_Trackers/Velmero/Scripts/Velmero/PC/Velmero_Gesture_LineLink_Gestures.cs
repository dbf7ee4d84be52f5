/*
 * Recognises a pointer gesture built from a fixed sequence of straight strokes, each in one of
 * eight compass directions, by following GESTURES.hnPosition frame by frame. Init must run first
 * to size the per-stroke arrays and record the start point. Update then alternates between two
 * phases: waiting for a stroke to leave its start point in roughly the right direction, and
 * following it until the per-frame movement turns away. Each stroke's end point is stored as the
 * next stroke's start. OnEnd closes any open stroke and applies the shape's optional checks on
 * start-end closeness, equal stroke lengths and crossing strokes before calling GestureComplete.
 * The subclasses only fill in the stroke directions and checks for each shape.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LINELINKGESTURE : GESTUREDETECTION {
	/// <summary>
	/// Values are used as indices into LinkStateDir and TravellingStoppedFuncs, so the order here
	/// must match both arrays built in the constructor.
	/// </summary>
	public enum LINKDIRECTION {
		NORTH = 0,
		NORTHEAST = 1,
		EAST = 2,
		SOUTHEAST = 3,
		SOUTH = 4,
		SOUTHWEST = 5,
		WEST = 6,
		NORTHWEST = 7,
	};
	/// <summary>
	/// Filled in the constructor. cos(pi/4) ≈ 0.7071 is both the diagonal component of the unit
	/// direction vectors and the 45° tolerance for starting a stroke; cos(pi/5) ≈ 0.809 is the 36°
	/// tolerance for a finished stroke.
	/// </summary>
	public float cos_pi_over_four;
	public float cos_pi_over_five;
	public float cos_pi_over_eight;
	public float fDirChangeDist = 0.16f;
	public float fDirChangeDistDouble = 0.32f;
	/// <summary>
	/// StartTravelling compares the squared distance from the stroke start against this, so a
	/// stroke is only judged once the pointer is more than 0.16 away (0.16² = 0.0256).
	/// </summary>
	public float fDirChangeDistSqr = 0.0256f;
	/// <summary>
	/// Unit vector for each LINKDIRECTION, with north as +y; for example NORTHEAST is (0.7071,
	/// 0.7071).
	/// </summary>
	public Vector2[] LinkStateDir;
	
	/// <summary>
	/// Pair of stroke indices that must cross. Stroke i runs from LinkPositions[i] to
	/// LinkPositions[i+1], so both indices must be below the stroke count.
	/// </summary>
	public struct LINKINTERSECTION {
		public int LineA;
		public int LineB;
		public LINKINTERSECTION(int A, int B) {
			LineA = A;
			LineB = B;
		}
	}
	
	public enum LINKSTATE {
		STARTLINK = 0,
		TRAVELLING = 1,
		DONE = 2,
		FAILED = 3,
	}
	/// <summary>
	/// Update leaves DONE and FAILED unchanged; only Init sets the state back to STARTLINK.
	/// </summary>
	public LINKSTATE m_State;
	public delegate bool TRAVELLINGSTOPPEDFUNCS(Vector2 heading);
	private TRAVELLINGSTOPPEDFUNCS[] TravellingStoppedFuncs;
	
	public int CurrentLink;
	public LINKDIRECTION m_CurrLinkDir;
	public Vector2 currPos;
	public Vector2 prevPos;
	public Vector2 headingdir;
	public Vector2 linkdir;
	/// <summary>
	/// Stroke end points: entry i is where stroke i starts and entry i+1 is where it ends, so the
	/// array holds one more entry than there are strokes. LineLens holds each stroke's length.
	/// </summary>
	public Vector2[] LinkPositions;
	public float[] LineLens;
	
	/// <summary>
	/// Largest distance allowed between the first stroke's start and the final position when
	/// m_SameStartEnd is set.
	/// </summary>
	public float fStartEndDist = 0.15f;
	
	/// <summary>
	/// Each stroke in a length set must differ from the set's average by less than this absolute
	/// amount.
	/// </summary>
	public float fLineLenDev = 0.2f;
	/// <summary>
	/// Fraction of each stroke's length, at either end, within which a crossing point does not
	/// count.
	/// </summary>
	public float fIntersectionDist = 0.1f;
	
	/// <summary>
	/// Expected direction of each stroke in drawing order. Init reads entry 0, so the list must
	/// hold at least one entry.
	/// </summary>
	public List<LINKDIRECTION> m_LinkStages;
	public bool m_SameStartEnd;
	/// <summary>
	/// Each inner list is a set of stroke indices whose lengths must be about equal.
	/// </summary>
	public List<List<int>> m_LineLengthChecks;
	public List<LINKINTERSECTION> m_LineIntersectionChecks;
	
	/// <summary>
	/// Set by OnEnd so that StillTravelling closes the current stroke on the final update whatever
	/// the heading.
	/// </summary>
	private bool bEnded;
	
	/// <summary>
	/// Diagnostic text naming the last outcome or failure reason; no decision reads it.
	/// </summary>
	public string failedcus = string.Empty;
	
	public LINELINKGESTURE() {
		cos_pi_over_four = Mathf.Cos(Mathf.PI/4f);
		cos_pi_over_five = Mathf.Cos(Mathf.PI/5f);
		cos_pi_over_eight = Mathf.Cos(Mathf.PI/8f);
		LinkStateDir = new Vector2[8];
		LinkStateDir[0] = new Vector2(0.0f, 1.0f);
		LinkStateDir[1] = new Vector2(cos_pi_over_four, cos_pi_over_four);
		LinkStateDir[2] = new Vector2(1.0f, 0.0f);
		LinkStateDir[3] = new Vector2(cos_pi_over_four, -cos_pi_over_four);
		LinkStateDir[4] = new Vector2(0.0f, -1.0f);
		LinkStateDir[5] = new Vector2(-cos_pi_over_four, -cos_pi_over_four);
		LinkStateDir[6] = new Vector2(-1.0f, 0.0f);
		LinkStateDir[7] = new Vector2(-cos_pi_over_four, cos_pi_over_four);
		
		// Per-direction test on one frame's movement that says the stroke has ended. Cardinal
		// directions end when the movement reverses or is no more along the axis than across it;
		// diagonals end when the movement leaves their quadrant. A zero movement passes every
		// test, so a frame without motion closes the stroke. For example, EAST ends on (0.01,
		// 0.02) because |x| <= |y|.
		TravellingStoppedFuncs = new TRAVELLINGSTOPPEDFUNCS[8];
		TravellingStoppedFuncs[0] = (Vector2 hd) => { return (hd.y <= 0.0f || Mathf.Abs(hd.y) <= Mathf.Abs(hd.x)); };
		TravellingStoppedFuncs[1] = (Vector2 hd) => { return (hd.x <= 0.0f || hd.y <= 0.0f); };
		TravellingStoppedFuncs[2] = (Vector2 hd) => { return (hd.x <= 0.0f || Mathf.Abs(hd.x) <= Mathf.Abs(hd.y)); };
		TravellingStoppedFuncs[3] = (Vector2 hd) => { return (hd.x <= 0.0f || hd.y >= 0.0f); };
		TravellingStoppedFuncs[4] = (Vector2 hd) => { return (hd.y >= 0.0f || Mathf.Abs(hd.y) <= Mathf.Abs(hd.x)); };
		TravellingStoppedFuncs[5] = (Vector2 hd) => { return (hd.x >= 0.0f || hd.y >= 0.0f); };
		TravellingStoppedFuncs[6] = (Vector2 hd) => { return (hd.x >= 0.0f || Mathf.Abs(hd.x) <= Mathf.Abs(hd.y)); };
		TravellingStoppedFuncs[7] = (Vector2 hd) => { return (hd.x >= 0.0f || hd.y <= 0.0f); };
	}
	
	/// <summary>
	/// Call before Update on each attempt. It sizes the arrays to the stage count and anchors
	/// stroke 0 at the current position, and it also resets prevPos so the first heading is
	/// measured from here.
	/// </summary>
	public override void Init() {
		LinkPositions = new Vector2[m_LinkStages.Count+1];
		LineLens = new float[m_LinkStages.Count];
		m_State = LINKSTATE.STARTLINK;
		CurrentLink = 0;
		m_CurrLinkDir = m_LinkStages[CurrentLink];
		LinkPositions[CurrentLink] = currPos = prevPos = GESTURES.hnPosition;
		failedcus = "Init";
	}
	
	public override void Update() {
		currPos = GESTURES.hnPosition;
		// Movement since the previous frame. Only this per-frame delta decides when a stroke
		// stops; the direction checks use the whole stroke.
		headingdir = currPos - prevPos;
		int Status = -1;
		switch(m_State) {
		case LINKSTATE.STARTLINK:
			Status = StartTravelling();
			// Status codes: 0 means keep waiting, 1 means advance, 2 means fail.
			if(Status == 2) {
				m_State = LINKSTATE.FAILED;
			} else if(Status == 1) {
				m_State = LINKSTATE.TRAVELLING;
			}
			break;
		case LINKSTATE.TRAVELLING:
			Status = StillTravelling();
			if(Status == 2) {
				// Debug lines are shifted along x by the detector id relative to GESTURE_NONE, so
				// each detector's strokes are drawn apart.
				Vector2 offset = new Vector2(m_ID-(int)GESTUREDETECTORID.GESTURE_NONE, 0);
				Debug.DrawLine(LinkPositions[CurrentLink]+offset, LinkPositions[CurrentLink+1]+offset, Color.red, 5.0f);
				m_State = LINKSTATE.FAILED;
			} else if(Status == 1) {
				Vector2 offset = new Vector2(m_ID-(int)GESTUREDETECTORID.GESTURE_NONE, 0);
				Debug.DrawLine(LinkPositions[CurrentLink]+offset, LinkPositions[CurrentLink+1]+offset, Color.magenta, 5.0f);
				// The new stroke starts where StillTravelling just stored the end point, and it is
				// only checked from the next frame, in STARTLINK.
				CurrentLink++;
				if(CurrentLink < m_LinkStages.Count) {
					m_CurrLinkDir = m_LinkStages[CurrentLink];
					m_State = LINKSTATE.STARTLINK;
				} else {
					m_State = LINKSTATE.DONE;
				}
			}
			break;
		case LINKSTATE.DONE:
			break;
		case LINKSTATE.FAILED:
			break;
		}
		// Must run last so that the next frame's heading, and the end point StillTravelling
		// stores, refer to this frame's position.
		prevPos = currPos;
	}
	
	
	public override void OnEnd() {
		bEnded = true;
		// This last Update runs with bEnded set, so a stroke still in TRAVELLING is closed and
		// judged now. Any state other than DONE after it falls through to FAILED below.
		Update();
		if (m_State == LINKSTATE.DONE) {
			//check start - end
			if(m_SameStartEnd) {
				// Measured against currPos, the final position, not the last stroke's stored end
				// point.
				float d = (LinkPositions[0] - currPos).magnitude;
				if(d > fStartEndDist) {
					failedcus = "StartEnd Not Close: "+d+"/"+fStartEndDist;
					m_State = LINKSTATE.FAILED;
					return;
				}
			}
			
			//check lengths
			if(m_LineLengthChecks != null) {
				foreach(List<int> sets in m_LineLengthChecks) {
					// Example: lengths 1.0, 1.1 and 0.7 average 0.933. The 0.7 stroke is off by
					// 0.233, which is not below 0.2, so the gesture fails.
					float avgdist = 0f;
					foreach(int a in sets) {
						avgdist += LineLens[a];
					}
					avgdist /= sets.Count;
					foreach(int a in sets) {
						if(Mathf.Abs(LineLens[a] - avgdist) >= fLineLenDev) {
							failedcus = "Failed Line Len "+a+": "+LineLens[a]+" - "+avgdist+" < "+fLineLenDev+" ("+Mathf.Abs(LineLens[a] - avgdist)+")";
							m_State = LINKSTATE.FAILED;
							return;
						}
					}
				}
			}
			
			//check intersections
			if(m_LineIntersectionChecks != null) {
				foreach(LINKINTERSECTION inter in m_LineIntersectionChecks) {
					bool bIntersect = false;
					float d1 = 0;
					float d2 = 0;
					Vector2 interp;
					// d1 and d2 give how far along each stroke the crossing lies, as a fraction of
					// its length; the crossing must fall strictly between 10% and 90% of both. If
					// no intersection point is returned, bIntersect stays false and the gesture
					// fails.
					if(MYMATH.GetLineLine2D_Intersection(LinkPositions[inter.LineA], LinkPositions[inter.LineA+1], LinkPositions[inter.LineB], LinkPositions[inter.LineB+1], out interp)) {
						d1 = (interp - LinkPositions[inter.LineA]).magnitude/(LinkPositions[inter.LineA+1] - LinkPositions[inter.LineA]).magnitude;
						d2 = (interp - LinkPositions[inter.LineB]).magnitude/(LinkPositions[inter.LineB+1] - LinkPositions[inter.LineB]).magnitude;
						bIntersect = d1 > fIntersectionDist && d1 < 1-fIntersectionDist && d2 > fIntersectionDist && d2 < 1-fIntersectionDist;
						if(!bIntersect) {
							Vector2 offset = new Vector2(m_ID-(int)GESTUREDETECTORID.GESTURE_NONE, 0);
							Debug.DrawLine(LinkPositions[inter.LineA]+offset, LinkPositions[inter.LineA+1]+offset, Color.blue, 5.0f);
							Debug.DrawLine(LinkPositions[inter.LineA]+offset, interp+offset, Color.cyan, 5.0f);
							Debug.DrawLine(LinkPositions[inter.LineB]+offset, LinkPositions[inter.LineB+1]+offset, Color.green, 5.0f);
							Debug.DrawLine(LinkPositions[inter.LineB]+offset, interp+offset, Color.yellow, 5.0f);
						}
					}
					if(bIntersect == true) {
						continue;
					}
					failedcus = "Failed Line Intersection "+inter.LineA+" and "+inter.LineB+"(A:"+d1.ToString("0.000")+" B:"+d2.ToString("0.000")+")";
					m_State = LINKSTATE.FAILED;
					return;
				}
			}
			
			// Reached only when every configured check has passed.
			GestureComplete(false);
			
			failedcus = "Complete!";
			m_State = LINKSTATE.DONE;
			return;
		}
		m_State = LINKSTATE.FAILED;
	}
	
	
	/// <summary>
	/// Returns 0 until the pointer is farther than the threshold from the stroke start. It then
	/// returns 1 if the direction from the start is within 45° of the expected one (dot product
	/// above 0.7071), and 2 otherwise. Example for EAST: a move to (0.2, 0.15) from the start gives
	/// unit direction (0.8, 0.6) and dot 0.8, so it passes.
	/// </summary>
	private int StartTravelling() {
		//check if we've moved in the right direction yet
		if((currPos - LinkPositions[CurrentLink]).sqrMagnitude > fDirChangeDistSqr) {
			if(Vector2.Dot(LinkStateDir[(int)m_CurrLinkDir], (currPos - LinkPositions[CurrentLink]).normalized) > cos_pi_over_four) {
				return 1;
			} else {
				failedcus = "Start Travel Fail: "+Vector2.Dot(LinkStateDir[(int)m_CurrLinkDir], (currPos - LinkPositions[CurrentLink]).normalized).ToString("0.000000")+" / "+cos_pi_over_four.ToString("0.000000");
				return 2;
			}
		}
		return 0;
	}
	
	
	/// <summary>
	/// Returns 0 while the frame movement still follows the expected direction. Once it stops, or
	/// the gesture has ended, the stroke's end is taken as the previous frame's position, before
	/// the turn, and its length and unit direction are stored. It returns 1 if the whole stroke
	/// lies within 36° of the expected direction (dot above 0.809), and 2 if it does not.
	/// </summary>
	private int StillTravelling() {
		//check if we've stopped moving in the right direction
		if(bEnded || TravellingStoppedFuncs[(int)m_CurrLinkDir](headingdir)) {
			//check if we're going in the right direction
			LinkPositions[CurrentLink + 1] = prevPos;
			linkdir = (LinkPositions[CurrentLink+1] - LinkPositions[CurrentLink]);
			LineLens[CurrentLink] = linkdir.magnitude;
			linkdir /= LineLens[CurrentLink];
			
			if(Vector2.Dot(LinkStateDir[(int)m_CurrLinkDir], linkdir) > cos_pi_over_five) {
				return 1;
			}
			failedcus = "Travel Fail: "+Vector2.Dot(LinkStateDir[(int)m_CurrLinkDir], linkdir).ToString("0.000000")+" / "+cos_pi_over_five.ToString("0.000000");
			return 2;
		}
		return 0;
	}

}


// 
// LINE LINK DETECTION TYPES
// 

[System.Serializable]
public class TRIANGLEGESTURE : LINELINKGESTURE {
	/// <summary>
	/// Triangle drawn from its top corner: down-left, right, then up-left, with all three sides of
	/// about equal length.
	/// </summary>
	public TRIANGLEGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_TRIANGLE;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.SOUTHWEST);
		m_LinkStages.Add(LINKDIRECTION.EAST);
		m_LinkStages.Add(LINKDIRECTION.NORTHWEST);
		m_LineLengthChecks = new List<List<int>>();
		m_LineLengthChecks.Add(new List<int>());
		m_LineLengthChecks[0].Add(0);
		m_LineLengthChecks[0].Add(1);
		m_LineLengthChecks[0].Add(2);
	}
	public override GESTUREDETECTION Instantiate() {
		return new TRIANGLEGESTURE();
	}
}

[System.Serializable]
public class SQUAREGESTURE : LINELINKGESTURE {
	/// <summary>
	/// Square drawn clockwise from its top-left corner, with four sides of about equal length.
	/// </summary>
	public SQUAREGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_SQUARE;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.EAST);
		m_LinkStages.Add(LINKDIRECTION.SOUTH);
		m_LinkStages.Add(LINKDIRECTION.WEST);
		m_LinkStages.Add(LINKDIRECTION.NORTH);
		m_LineLengthChecks = new List<List<int>>();
		m_LineLengthChecks.Add(new List<int>());
		m_LineLengthChecks[0].Add(0);
		m_LineLengthChecks[0].Add(1);
		m_LineLengthChecks[0].Add(2);
		m_LineLengthChecks[0].Add(3);
	}
	public override GESTUREDETECTION Instantiate() {
		return new SQUAREGESTURE();
	}
}

[System.Serializable]
public class TABLEGESTURE : LINELINKGESTURE {
	/// <summary>
	/// Stroke 0 (up-right) and stroke 2 (down-right) must have similar lengths and must cross each
	/// other away from their ends.
	/// </summary>
	public TABLEGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_TABLE;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.NORTHEAST);
		m_LinkStages.Add(LINKDIRECTION.WEST);
		m_LinkStages.Add(LINKDIRECTION.SOUTHEAST);
		m_LineLengthChecks = new List<List<int>>();
		m_LineLengthChecks.Add(new List<int>());
		m_LineLengthChecks[0].Add(0);
		m_LineLengthChecks[0].Add(2);
		m_LineIntersectionChecks = new List<LINKINTERSECTION>();
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(0, 2));
	}
	public override GESTUREDETECTION Instantiate() {
		return new TABLEGESTURE();
	}
}

[System.Serializable]
public class ZGESTURE : LINELINKGESTURE {
	/// <summary>
	/// Only the three stroke directions are tested; there are no length or intersection checks.
	/// </summary>
	public ZGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_Z;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.EAST);
		m_LinkStages.Add(LINKDIRECTION.SOUTHWEST);
		m_LinkStages.Add(LINKDIRECTION.EAST);
	}
	public override GESTUREDETECTION Instantiate() {
		return new ZGESTURE();
	}
}

[System.Serializable]
public class UPSWIPE : LINELINKGESTURE {
	public UPSWIPE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_SWIPEUP;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.NORTH);
	}
	public override GESTUREDETECTION Instantiate() {
		return new UPSWIPE();
	}
}

[System.Serializable]
public class DOWNSWIPE : LINELINKGESTURE {
	public DOWNSWIPE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_SWIPEDOWN;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.SOUTH);
	}
	public override GESTUREDETECTION Instantiate() {
		return new DOWNSWIPE();
	}
}

[System.Serializable]
public class UGESTURE : LINELINKGESTURE {
	public UGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_U;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.SOUTH);
		m_LinkStages.Add(LINKDIRECTION.EAST);
		m_LinkStages.Add(LINKDIRECTION.NORTH);
	}
	public override GESTUREDETECTION Instantiate() {
		return new UGESTURE();
	}
}

[System.Serializable]
public class STARGESTURE : LINELINKGESTURE {
	/// <summary>
	/// Five strokes, where each listed pair is two non-neighbouring strokes that must cross away
	/// from their ends.
	/// </summary>
	public STARGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_STAR;
		m_LinkStages = new List<LINKDIRECTION>();
		m_LinkStages.Add(LINKDIRECTION.EAST);
		m_LinkStages.Add(LINKDIRECTION.SOUTHWEST);
		m_LinkStages.Add(LINKDIRECTION.NORTHEAST);
		m_LinkStages.Add(LINKDIRECTION.SOUTHEAST);
		m_LinkStages.Add(LINKDIRECTION.NORTHWEST);
		m_LineIntersectionChecks = new List<LINKINTERSECTION>();
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(0, 2));
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(0, 3));
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(1, 3));
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(1, 4));
		m_LineIntersectionChecks.Add(new LINKINTERSECTION(2, 4));
	}
	public override GESTUREDETECTION Instantiate() {
		return new STARGESTURE();
	}
}
