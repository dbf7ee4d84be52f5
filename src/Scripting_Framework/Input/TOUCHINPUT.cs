/*
 * Turns raw Unity touches into tap, hold and drag events delivered to static callback lists, and
 * exposes per-frame tap and hold flags for polling. Update tracks each finger from Began in
 * TouchTrackers, starting it as a tap. Staying still for HoldTime promotes it to a hold, and
 * moving MinDragSqrd away promotes it to a drag, which also ends any hold. Drag and hold watchers
 * opt in per finger through their start callback, and only those that accept get later continue
 * and end calls. Ended fires tap callbacks or ends the active drag or hold, while Canceled only
 * ends a drag or hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A touch input manager - using the callback mechanism.
/// </summary>
public class TOUCHINPUT : MonoBehaviour {

	/// <summary>
	/// A tracked finger starts as TYPE_TAP and can become TYPE_HOLD or TYPE_DRAG. A hold can still
	/// turn into a drag, but a drag never changes back.
	/// </summary>
	public enum TouchType {
		TYPE_TAP,
		TYPE_DRAG,
		TYPE_HOLD
	}

	public delegate void TOUCHTAP_CALLBACK(Vector2 pos);
	public delegate void TOUCHHOLD_CALLBACK(Vector2 pos);
	/// <summary>
	/// Start callbacks return true to take part in that finger's drag or hold. Continue callbacks
	/// return false to stop receiving that drag.
	/// </summary>
	public delegate bool TOUCHDRAGSTART_CALLBACK(int ID, Vector2 start_pos);
	public delegate bool TOUCHDRAGCONTINUE_CALLBACK(int ID, Vector2 curr_pos);
	public delegate void TOUCHDRAGEND_CALLBACK(int ID, Vector2 end_pos);

	public bool bUseMouseAsTouch = false;

	/// <summary>
	/// These flags are static and are cleared at the top of every Update, so they describe only the
	/// frame in which this component last ran.
	/// </summary>
	private static Vector2 m_vFrameTap;
	private static bool m_bHasFrameTap = false;

	private static Vector2 m_vFrameHold;
	private static bool m_bHasFrameHold = false;

	public class TouchTracker {

		public int FingerID = -1;
		public TouchType Type;
		public Vector2 CurrentPos = Vector2.zero;
		public Vector2 StartPos = Vector2.zero;
		/// <summary>
		/// Taken from realtimeSinceStartup, so hold timing ignores Time.timeScale.
		/// </summary>
		public float BeginTime;

		public TouchTracker(int id, TouchType type, Vector2 currpos, float time) {
			FingerID = id;
			Type = type;
			StartPos = CurrentPos = currpos;
			BeginTime = time;
		}
	}
	/// <summary>
	/// Keyed by fingerId. A finger is handled in later phases only while its entry exists, from
	/// Began until Ended or Canceled.
	/// </summary>
	private static Dictionary<int, TouchTracker> TouchTrackers = new Dictionary<int, TouchTracker>();
	private Vector3 m_vPrevMousePos = Vector3.zero;
	private int mouseID = -666;
	/// <summary>
	/// Unregistering matches an entry only when all three of these delegates are equal.
	/// </summary>
	private class TOUCHDRAG_CALLBACKLIST {
		public TOUCHDRAGSTART_CALLBACK start;
		public TOUCHDRAGCONTINUE_CALLBACK cont;
		public TOUCHDRAGEND_CALLBACK end;
	}
	/// <summary>
	/// Hold watchers reuse the drag start and end delegate types, so they receive the finger id and
	/// a position.
	/// </summary>
	private class TOUCHHOLD_CALLBACKLIST {
		public TOUCHDRAGSTART_CALLBACK start;
		public TOUCHDRAGEND_CALLBACK end;
	}

	private bool m_bMouseLeftPrev = false;
	private bool m_bMouseLeft = false;
	private static List<TOUCHDRAG_CALLBACKLIST> DragWatchers = new List<TOUCHDRAG_CALLBACKLIST>();
	/// <summary>
	/// For each finger currently dragging, holds the subset of DragWatchers whose start callback
	/// accepted it.
	/// </summary>
	private static Dictionary<int, List<TOUCHDRAG_CALLBACKLIST>> CurrDragWatchers = new Dictionary<int, List<TOUCHDRAG_CALLBACKLIST>>();
	private Dictionary<int, List<TOUCHHOLD_CALLBACKLIST >> CurrHoldWatchers = new Dictionary<int, List<TOUCHHOLD_CALLBACKLIST>>();
	/// <summary>
	/// Reused buffer for callbacks to drop, because removing from a List while foreach enumerates
	/// it throws.
	/// </summary>
	private List<TOUCHDRAG_CALLBACKLIST> removelist = new List<TOUCHDRAG_CALLBACKLIST>();
	private static List<TOUCHHOLD_CALLBACKLIST> HoldWatchers = new List<TOUCHHOLD_CALLBACKLIST>();
	private static List<TOUCHTAP_CALLBACK> FingerDownWatchers = new List<TOUCHTAP_CALLBACK>();
	private static List<TOUCHTAP_CALLBACK> TapWatchers = new List<TOUCHTAP_CALLBACK>();
	private static List<TOUCHHOLD_CALLBACK> HoldWatchers_OneShot = new List<TOUCHHOLD_CALLBACK>();
	/// <summary>
	/// Hold delay is in seconds. MinDragSqrd is a squared screen distance in pixels, so 300 is
	/// about 17.3 pixels.
	/// </summary>
	public float HoldTime = 1.0f;
	public float MinDragSqrd = 300.0f;

	void Start() {
		m_bHasFrameTap = false;
		m_bHasFrameHold = false;
	}
	
	void OnLevelWasLoaded(int level) { 
		m_bHasFrameTap = false;
		m_bHasFrameHold = false;
	}
	
	/// <summary>
	/// Scripts whose Update runs before this one in a frame still see the previous frame's tap and
	/// hold flags, so reading them depends on script execution order.
	/// </summary>
	void Update() {
		m_bHasFrameTap = false;
		m_bHasFrameHold = false;

		// handle actual touch
		foreach (Touch finger in Input.touches) {
		
			// if its not been declared during a tap, skip it
			if (finger.phase != TouchPhase.Began && !TouchTrackers.ContainsKey(finger.fingerId)) {
				continue;
			}
	
			switch (finger.phase) {
				case TouchPhase.Began:
					// A repeated Began for a finger that is already tracked is ignored, so
					// finger-down watchers fire once per tracked touch.
					if (!TouchTrackers.ContainsKey(finger.fingerId)) {
						TouchTrackers.Add(finger.fingerId, new TouchTracker(finger.fingerId, TouchType.TYPE_TAP, finger.position, Time.realtimeSinceStartup));
						foreach (TOUCHTAP_CALLBACK cb in FingerDownWatchers) {
							cb(finger.position);
						}
					}
					break;
				// A cancelled touch ends an active drag or hold but never counts as a tap.
				case TouchPhase.Canceled:
					TouchTracker tc = TouchTrackers[finger.fingerId];
					if (tc.Type == TouchType.TYPE_DRAG) {
						foreach (TOUCHDRAG_CALLBACKLIST cb in CurrDragWatchers[finger.fingerId]) {
							cb.end(finger.fingerId, finger.position);
						}
						CurrDragWatchers.Remove(finger.fingerId);
					}
					else if (tc.Type == TouchType.TYPE_HOLD) {
						foreach (TOUCHHOLD_CALLBACKLIST cb in CurrHoldWatchers[finger.fingerId]) {
							cb.end(finger.fingerId, finger.position);
						}
						CurrHoldWatchers.Remove(finger.fingerId);
					}
					TouchTrackers.Remove(finger.fingerId);
					break;
				case TouchPhase.Moved:
					// determine type
					TouchTracker t = TouchTrackers[finger.fingerId];
					t.CurrentPos = finger.position;
					if (t.Type != TouchType.TYPE_DRAG) {
						// For example, starting at (100,100), a move to (110,112) gives
						// 100+144=244 and stays a tap, while (110,115) gives 100+225=325 and
						// becomes a drag.
						if ((t.CurrentPos - t.StartPos).sqrMagnitude >= MinDragSqrd) {
							if (!CurrDragWatchers.ContainsKey(finger.fingerId)) {
								CurrDragWatchers.Add(finger.fingerId, new List<TOUCHDRAG_CALLBACKLIST>());
							}
							List<TOUCHDRAG_CALLBACKLIST> currtouchcb = CurrDragWatchers[finger.fingerId];
							currtouchcb.Clear();
							foreach (TOUCHDRAG_CALLBACKLIST cb in DragWatchers) {
								// Start receives the position where the finger first went down,
								// not its current position.
								if (cb.start(finger.fingerId, t.StartPos)) {
									currtouchcb.Add(cb);
								}
							}
							removelist.Clear();
							// Watchers that accepted the drag get an immediate continue call with
							// the current position, and any that return false are dropped at once.
							foreach (TOUCHDRAG_CALLBACKLIST cb in currtouchcb) {
								if (!cb.cont(finger.fingerId, finger.position)) {
									removelist.Add(cb);
								}
							}
							foreach (TOUCHDRAG_CALLBACKLIST cb in removelist) {
								currtouchcb.Remove(cb);
							}
							// A hold that starts moving ends its hold callbacks before the touch
							// becomes a drag.
							if (t.Type == TouchType.TYPE_HOLD) {
								List<TOUCHHOLD_CALLBACKLIST> which_holds = CurrHoldWatchers[finger.fingerId];
								foreach (TOUCHHOLD_CALLBACKLIST cb in which_holds) {
									cb.end(finger.fingerId, finger.position);
								}
								CurrHoldWatchers.Remove(finger.fingerId);
							}
							t.Type = TouchType.TYPE_DRAG;
						}
					}
					else {
						// Already dragging, so only continue callbacks run, and watchers that
						// return false are dropped for the rest of this drag.
						List<TOUCHDRAG_CALLBACKLIST> currtouchcb = CurrDragWatchers[finger.fingerId];
						removelist.Clear();
						foreach (TOUCHDRAG_CALLBACKLIST cb in currtouchcb) {
							if (!cb.cont(finger.fingerId, finger.position)) {
								removelist.Add(cb);
							}
						}
						foreach (TOUCHDRAG_CALLBACKLIST cb in removelist) {
							currtouchcb.Remove(cb);
						}
					}
					break;
				case TouchPhase.Stationary:
					TouchTracker t2 = TouchTrackers[finger.fingerId];
					// Only the Stationary phase can start a hold, so a finger that keeps moving
					// under the drag threshold stays a tap. For example, with a touch beginning at
					// 10.0s and HoldTime 1, the hold starts on the first stationary frame at or
					// after 11.0s.
					if ((Time.realtimeSinceStartup - t2.BeginTime) >= HoldTime &&
						t2.Type != TouchType.TYPE_HOLD &&
						t2.Type != TouchType.TYPE_DRAG) {
						t2.Type = TouchType.TYPE_HOLD;
						// One-shot callbacks fire once when the hold begins and get no end call.
						foreach (TOUCHHOLD_CALLBACK cb in HoldWatchers_OneShot) {
							cb(finger.position);
						}

						if (!CurrHoldWatchers.ContainsKey(finger.fingerId)) {
							CurrHoldWatchers.Add(finger.fingerId, new List<TOUCHHOLD_CALLBACKLIST>());
						}
						List<TOUCHHOLD_CALLBACKLIST> currtouchcb = CurrHoldWatchers[finger.fingerId];
						currtouchcb.Clear();
						foreach (TOUCHHOLD_CALLBACKLIST cb in HoldWatchers) {
							if (cb.start(finger.fingerId, t2.StartPos)) {
								currtouchcb.Add(cb);
							}
						}
						m_bHasFrameHold = true;
						m_vFrameHold = finger.position;
					}
					break;
				case TouchPhase.Ended:
					TouchTracker t3 = TouchTrackers[finger.fingerId];
					switch (t3.Type) {
						case TouchType.TYPE_TAP:
							foreach (TOUCHTAP_CALLBACK cb in TapWatchers) {
								cb(finger.position);
							}
							// The tap position is always stored, but the polling flag is raised
							// only when timeScale is exactly 1.
							if (Time.timeScale == 1.0f) {
								m_bHasFrameTap = true;
							}
							m_vFrameTap = finger.position;
							break;
						case TouchType.TYPE_DRAG:
							List<TOUCHDRAG_CALLBACKLIST> currtouchcb = CurrDragWatchers[finger.fingerId];
							foreach (TOUCHDRAG_CALLBACKLIST cb in currtouchcb) {
								cb.end(finger.fingerId, finger.position);
							}
							CurrDragWatchers.Remove(finger.fingerId);
							break;
						case TouchType.TYPE_HOLD:
							List<TOUCHHOLD_CALLBACKLIST> which_holds = CurrHoldWatchers[finger.fingerId];
							foreach (TOUCHHOLD_CALLBACKLIST cb in which_holds) {
								cb.end(finger.fingerId, finger.position);
							}
							CurrHoldWatchers.Remove(finger.fingerId);
							break;
						default:
							break;
					}
					// After removal, further phases for this fingerId are skipped until a new
					// Began.
					TouchTrackers.Remove(finger.fingerId);
					break;
				default:
					break;
			}
		}
	}

	// Outward facing interface
	public static void RegisterDragCallbacks(TOUCHDRAGSTART_CALLBACK startcb, TOUCHDRAGCONTINUE_CALLBACK contcb, TOUCHDRAGEND_CALLBACK endcb) {
		// A new watcher joins future drags and is also offered each drag already in progress.
		TOUCHDRAG_CALLBACKLIST newcb = new TOUCHDRAG_CALLBACKLIST();
		newcb.start = startcb;
		newcb.cont = contcb;
		newcb.end = endcb;
		DragWatchers.Add(newcb);
		// also check that there isnt a currently running drag set for this
		foreach (int id in CurrDragWatchers.Keys) {
			if (TouchTrackers.ContainsKey(id)) {
				// Here start gets the finger's current position rather than its start position,
				// and continue is not called until the finger's next move.
				if (newcb.start(id, TouchTrackers[id].CurrentPos)) {
					CurrDragWatchers[id].Add(newcb);
				}
			}
		}
	}

	/// <summary>
	/// Hold watchers only join holds that begin after registration.
	/// </summary>
	public static void RegisterHoldCallbacks(TOUCHDRAGSTART_CALLBACK startcb, TOUCHDRAGEND_CALLBACK endcb) {
		TOUCHHOLD_CALLBACKLIST newcb = new TOUCHHOLD_CALLBACKLIST();
		newcb.start = startcb;
		newcb.end = endcb;
		HoldWatchers.Add(newcb);
	}

	public static void RegisterFingerDownCallback(TOUCHTAP_CALLBACK cb) {
		FingerDownWatchers.Add(cb);
	}

	public static void RegisterTapCallback(TOUCHTAP_CALLBACK cb) {
		TapWatchers.Add(cb);
	}

	public static void RegisterOneShotHoldCallback(TOUCHHOLD_CALLBACK cb) {
		HoldWatchers_OneShot.Add(cb);
	}

	/// <summary>
	/// RemoveAll drops every matching entry, so a callback registered twice is removed in one call.
	/// </summary>
	public static void UnRegisterFingerDownCallback(TOUCHTAP_CALLBACK cb) {
		FingerDownWatchers.RemoveAll(x => x == cb);
	}

	public static void UnRegisterTapCallback(TOUCHTAP_CALLBACK cb) {
		TapWatchers.RemoveAll(x => x == cb);
	}

	public static void UnRegisterOneShotHoldCallback(TOUCHHOLD_CALLBACK cb) {
		HoldWatchers_OneShot.RemoveAll(x => x == cb);
	}

	/// <summary>
	/// Only the watcher lists are changed, so a drag already in progress keeps calling these
	/// callbacks until it ends or continue returns false.
	/// </summary>
	public static void UnRegisterDragCallbacks(TOUCHDRAGSTART_CALLBACK startcb, TOUCHDRAGCONTINUE_CALLBACK contcb, TOUCHDRAGEND_CALLBACK endcb) {
		DragWatchers.RemoveAll(x => x.start == startcb && x.cont == contcb && x.end == endcb);
	}

	public static void UnRegisterHoldCallbacks(TOUCHDRAGSTART_CALLBACK startcb, TOUCHDRAGEND_CALLBACK endcb) {
		HoldWatchers.RemoveAll(x => x.start == startcb && x.end == endcb);
	}

	public static bool HasFrameTap(out Vector2 pos) {
		// When there is no tap this frame, pos is set to (-1,-1).
		pos = m_bHasFrameTap ? m_vFrameTap : -Vector2.one;
		return m_bHasFrameTap;
	}

	public static bool HasFrameTap() {
		return m_bHasFrameTap;
	}

	public static bool HasFrameHold(out Vector2 pos) {
		pos = m_bHasFrameHold ? m_vFrameHold : -Vector2.one;
		return m_bHasFrameHold;
	}

	public static bool HasFrameHold() {
		return m_bHasFrameHold;
	}

	public static bool HasTouch() {
		return (TouchTrackers.Count > 0);
	}

	/// <summary>
	/// Positions come out in dictionary enumeration order, not ordered by finger id. With no
	/// touches the array is empty and the result is false.
	/// </summary>
	public static bool GetFingerPositions(out Vector2[] poslist) {
		if (HasTouch()) {
			int i = 0;
			poslist = new Vector2[TouchTrackers.Count];
			foreach (KeyValuePair<int, TouchTracker> kvp in TouchTrackers) {
				poslist[i++] = kvp.Value.CurrentPos;
			}
			return true;
		}
		poslist = new Vector2[0];
		return false;
	}
}
