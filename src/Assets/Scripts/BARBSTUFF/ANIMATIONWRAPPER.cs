/*
 * Drives Unity's legacy Animation component through named sequences of clips. It keeps the running
 * and last-queued AnimationState so later calls can cut a looping clip short and then append or
 * splice more clips into the queue. Awake turns the editor-set default sequences into an
 * integer-keyed sequence table. Start then attaches start and end animation events to every clip,
 * placing them at opposite ends for clips listed as reversed. Those events flip the x scale for
 * registered or one-off inverting clips, and restart looped sequences either at once or after a
 * delay timed in Update. In-loop-out and in-out sequences stay open until EndSequence or their own
 * end method queues their final clip.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

// DEFAULT SEQUENCES NEED TO BE FILLED IN THE EDITOR!!!!!!!!!!!!!!!!!!!!
// MAKE SURE THAT THE SPELLING IS CORRECT
[Serializable]
public class DEFAULTSEQUENCE  // SEQUENCES FILLED IN THE EDITOR
{
    /// <summary>
    /// Awake casts this to int and uses it as the key in m_AnimationSequences, so default sequences
    /// share one key space with IDs passed to AddAnimationSequence, and a later entry with the same
    /// value replaces an earlier one.
    /// </summary>
    public DEFAULTANIMATIONTYPES ID;

    public string[] AnimSequence; // set in editor
}

/// <summary>
/// Runtime form of a sequence: an ordered list of clip names that the play and queue methods walk
/// in order, with fixed positions for in-loop-out (in, loop, out) and in-out (in, out) sequences.
/// </summary>
[Serializable]
public class ANIMATIONSEQUENCE
{
    /// <summary>
    /// AddAnimationSequence never sets this, so it stays 0; sequences are found by their dictionary
    /// key instead.
    /// </summary>
    public int ID;

    public string[] AnimSequence; // set in editor
}

[Serializable]
public class ANIMATIONWRAPPER : MonoBehaviour
{
    /// <summary>
    /// Maps sequence IDs to clip-name lists; filled in Awake and by AddAnimationSequence, and read
    /// by every method that takes a sequence ID.
    /// </summary>
    public Dictionary<int, ANIMATIONSEQUENCE> m_AnimationSequences = new Dictionary<int, ANIMATIONSEQUENCE>();

    /// <summary>
    /// Clip names whose end event flips the x scale; filled by AddInvertingAnimation and checked in
    /// OnAnimationEnd.
    /// </summary>
    private List<string> m_AnimationEndInverts = new List<string>();
    /// <summary>
    /// Clip names whose start event flips the x scale, checked in OnAnimationStart.
    /// </summary>
    private List<string> m_AnimationStartInverts = new List<string>();

    public string m_sCurrentAnimation = "NOT SET"; // debug

    private string[] Animations;            // list of avaliable animations to play

    public string[] ReverseAnimations;      // List of animations that need to be flipped horizontally
    public DEFAULTSEQUENCE[] DefaultSequences;

    /// <summary>
    /// Set by the play and queue calls and again by OnAnimationStart from the event's own state, so
    /// it follows the clip actually running.
    /// </summary>
    public AnimationState m_asCurrentAnimState; // current animation playing in animation queue
    /// <summary>
    /// The tail of the queue, reassigned by every queuing method; it is marked Once before anything
    /// is appended because CompleteOthers waits for the clips ahead to finish, and a looping tail
    /// would hold back everything behind it.
    /// </summary>
    public AnimationState m_asLastQueuedAnimState; // last qureued animation state

    private bool m_bPlayingInLoopOut;       // is there currently an In Loop Out active?
    private bool m_bPlayingInOut;           // is there currently an In Out active?
    private bool m_bPlayingLoopedSeq;       // is there currently an Looped Sequence active?

    private bool m_bLoopedSeqWaiting;       // is the looped sequence waiting to start another loop?
    /// <summary>
    /// Zero makes OnAnimationEnd restart the sequence straight away instead of going through the
    /// Update timer.
    /// </summary>
    private float m_bLoopedSeqDelay;         // delay between end of sequence and restart of seuence play
    private float m_bLoopedSeqTimer;         // wait until timer is < delay to start sequence again

    private int m_iILOid;                   // current In Loop Out id
    private int m_iIOid;                    // current In Out id
    private int m_iLOOPEDid;                // current Looped Sequence id

    /// <summary>
    /// Clip name for a single pending flip, armed by OneOffInvertingAnimation and disarmed by the
    /// first matching event; m_bOneOffAtEnd chooses whether the start or the end event takes it.
    /// </summary>
    private string m_sOneOffInvert = string.Empty;
    private bool m_bOneOffInvert;
    private bool m_bOneOffAtEnd;

    public bool printanimevents;
    /// <summary>
    /// These alternate: each start event clears animended and each end event clears animstarted, so
    /// a repeated start or end event between them skips the registered invert.
    /// </summary>
    private bool animstarted;
    private bool animended;

    /// <summary>
    /// When true, flips act on the parent transform instead of this one, so the object must have a
    /// parent.
    /// </summary>
    public bool m_bInvertParentNode = false;

    /// <summary>
    /// Copy of ReverseAnimations built in Awake so Start can use List.Contains.
    /// </summary>
    private List<string> ReverseList;

    private void Awake()
    {
        // Static, so it is created once and shared by every wrapper; a clip used by several
        // objects gets each event only once.
        if (sm_AnimationEventList == null)
        {
            sm_AnimationEventList = new Dictionary<AnimationClip, List<string>>();
        }

        // make a list for easier reversing calls
        ReverseList = new List<string>();
        // Built in Awake so it already exists when Start reads it.
        foreach (string s in ReverseAnimations)
            ReverseList.Add(s);

        // make sequence for every setup in the editor

        foreach (DEFAULTSEQUENCE seq in DefaultSequences)
        {
            // The enum value becomes the int key; a repeated ID keeps the last sequence listed.
            AddAnimationSequence((int)seq.ID, seq.AnimSequence);
        }
    }

    // Use this for initialization
    void Start()
    {
        // add names to our animation sequence wrapper [using .ElementAt() seems expensive]

        int len = 0;

        // The first pass only counts the states so the name array can be sized exactly; the second
        // pass fills it.
        foreach (AnimationState animState in this.animation)
        {
            len++;
        }

        Animations = new string[len];
        int i = 0;

        foreach (AnimationState animState in this.animation)
        {
            bool reverse = ReverseList.Contains(animState.name);
            if (reverse)
            {
                animState.speed = -animState.speed;
            }
            // A reversed clip plays from its length toward 0, so the events swap ends: for a 2 s
            // clip, start is at 2.0 and end at 0.0, against 0.0 and 2.0 for a normal clip.
            AddCallback(animState.clip, reverse ? animState.clip.length : 0.0f, "OnAnimationStart", SendMessageOptions.DontRequireReceiver);
            AddCallback(animState.clip, reverse ? 0.0f : animState.clip.length, "OnAnimationEnd", SendMessageOptions.DontRequireReceiver);
            if (reverse)
            {
                // Also at time 0, so a reversed clip reaching its start raises both OnAnimationEnd
                // and OnReverseAnimation.
                AddCallback(animState.clip, 0, "OnReverseAnimation", SendMessageOptions.DontRequireReceiver);
            }
            Animations[i++] = animState.name;
        }
    }

    /// <summary>
    /// Looks up the clip by name and does nothing if the Animation has no clip of that name.
    /// </summary>
    public void AddCallback(string anim, float time, string func, SendMessageOptions option = SendMessageOptions.DontRequireReceiver)
    {
        AnimationClip ac = this.animation.GetClip(anim);
        if (ac != null)
        {
            AddCallback(ac, time, func, option);
        }
    }

    /// <summary>
    /// For each clip, the function names already attached as events; a clip gains at most one event
    /// per function name, so a second call with the same name but a different time is ignored.
    /// </summary>
    static Dictionary<AnimationClip, List<string>> sm_AnimationEventList;
    void AddCallback(AnimationClip AnimClip, float time, string func, SendMessageOptions option = SendMessageOptions.DontRequireReceiver)
    {
        if (sm_AnimationEventList.ContainsKey(AnimClip))
        {
            if (sm_AnimationEventList[AnimClip].Contains(func)) // already added event
            {
                return;
            }
        }
        else
            sm_AnimationEventList.Add(AnimClip, new List<string>());

        // The name is recorded before the event is attached, so later calls for this clip see it.
        sm_AnimationEventList[AnimClip].Add(func);

        AnimationEvent ae = new AnimationEvent();
        // DontRequireReceiver means the event raises no error when nothing on the object handles
        // the function.
        ae.messageOptions = option;
        ae.functionName = func;
        ae.time = time;
        AnimClip.AddEvent(ae);
    }

    /// <summary>
    /// Cleared by PlayNow and Queue and set by OnReverseAnimation, so the jump below happens at
    /// most once per play call.
    /// </summary>
    private bool m_bReversed = false;
    void OnReverseAnimation(AnimationEvent AE)
    {
        if (m_bReversed)
        {
            return;                        // don't reverse again if we're already reversed
        }
        m_bReversed = true;
        // Jumps to one 30 fps frame before the end, e.g. 2.0 - 0.0333 = 1.9667 for a 2 s clip,
        // then speed -1 runs it back toward 0.
        SetCurrentAnimationTime(GetCurrentAnimationLength() - (1.0f / 30.0f));       // move back a frame so callbacks work
        SetCurrentAnimationSpeed(-1.0f);
    }

    void OnAnimationStart(AnimationEvent AE)
    {
        // Registered start inverts run only when no start has been seen since the last end event,
        // or when the clip changed, so a repeated start for the same clip does not flip the scale
        // back.
        if (!animstarted || AE.animationState.clip.name != m_sCurrentAnimation)
        {
            animstarted = true;
            animended = false;
            if (m_AnimationStartInverts.Contains(AE.animationState.clip.name))
            {
                if (printanimevents)
                {
                    PERSISTANTCONTROL.AndroidDebugLog("INVERT ON START!");
                    if (m_bInvertParentNode)
                        PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.parent.localScale);
                    else
                        PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.localScale);
                }

                Transform transformtochange;

                if(m_bInvertParentNode)
                    transformtochange = this.gameObject.transform.parent;
                else
                    transformtochange = this.gameObject.transform;

                Vector3 v = transformtochange.localScale;
                // Negating x mirrors horizontally, and a second flip restores it, e.g. 1 to -1 to
                // 1.
                v.x = -v.x;
                transformtochange.localScale = v;

                if (printanimevents)
                {
                    if (m_bInvertParentNode)
                        PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.parent.localScale);
                    else
                        PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.localScale);
                }
            }
        }

        // One-off start flips ignore the animstarted guard and disarm themselves on the first
        // match.
        if (m_bOneOffInvert && !m_bOneOffAtEnd && AE.animationState.clip.name == m_sOneOffInvert)
        {
            m_bOneOffInvert = false;
            if (printanimevents)
            {
                PERSISTANTCONTROL.AndroidDebugLog("INVERT ON START 1-off!");
                if (m_bInvertParentNode)
                    PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.parent.localScale);
                else
                    PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.localScale);
            }

            Transform transformtochange;
            if (m_bInvertParentNode)
                transformtochange = this.gameObject.transform.parent;
            else
                transformtochange = this.gameObject.transform;

            Vector3 v = transformtochange.localScale;
            v.x = -v.x;
            transformtochange.localScale = v;

            if (printanimevents)
            {
                if (m_bInvertParentNode)
                    PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.parent.localScale);
                else
                    PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.localScale);
            }
        }

        // Taken from the event, which may differ from what the last play call set.
        m_sCurrentAnimation = AE.animationState.clip.name;
        m_asCurrentAnimState = AE.animationState;
    }

    void OnAnimationEnd(AnimationEvent AE)
    {
        // Registered end inverts run once per end event until a start event clears animended
        // again.
        if (!animended)
        {
            animended = true;
            animstarted = false;
            if (m_AnimationEndInverts.Contains(AE.animationState.clip.name))
            {

                if (printanimevents)
                {
                    PERSISTANTCONTROL.AndroidDebugLog("INVERT ON END!");
                    if (m_bInvertParentNode)
                        PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.parent.localScale);
                    else
                        PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.localScale);
                }

                Transform transformtochange;

                if (m_bInvertParentNode)
                    transformtochange = this.gameObject.transform.parent;
                else
                    transformtochange = this.gameObject.transform;

                Vector3 v = transformtochange.localScale;
                v.x = -v.x;
                transformtochange.localScale = v;

                if (printanimevents)
                {
                    if (m_bInvertParentNode)
                        PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.parent.localScale);
                    else
                        PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.localScale);
                }
            }
        }

        // One-off end flips ignore the animended guard and fire only for the armed name.
        if (m_bOneOffInvert && m_bOneOffAtEnd && AE.animationState.clip.name == m_sOneOffInvert)
        {
            m_bOneOffInvert = false;
            if (printanimevents)
            {
                PERSISTANTCONTROL.AndroidDebugLog("INVERT ON END 1-off!");
                if (m_bInvertParentNode)
                    PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.parent.localScale);
                else
                    PERSISTANTCONTROL.AndroidDebugLog("Before " + this.gameObject.transform.localScale);
            }

            Transform transformtochange;
            if (m_bInvertParentNode)
                transformtochange = this.gameObject.transform.parent;
            else
                transformtochange = this.gameObject.transform;

            Vector3 v = transformtochange.localScale;
            v.x = -v.x;
            transformtochange.localScale = v;

            if (printanimevents)
            {
                if (m_bInvertParentNode)
                    PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.parent.localScale);
                else
                    PERSISTANTCONTROL.AndroidDebugLog("After " + this.gameObject.transform.localScale);
            }
        }

        // Stays at this value until the next start event replaces it.
        m_sCurrentAnimation = "NONE";

        // check to see if we're finishing a looped sequence - start again!
        // some of these animation sequences don't play the final animation and just transition to idle
        if (m_bPlayingLoopedSeq)
        {
            ANIMATIONSEQUENCE seq = m_AnimationSequences[m_iLOOPEDid];
            // Only the final entry restarts the loop: for a sequence {a, b, c}, only c's end event
            // does.
            if (seq.AnimSequence[seq.AnimSequence.Length - 1] == AE.animationState.clip.name)
            {
                // we are playing a looped sequence and have just hit the last animation - start again!
                if (m_bLoopedSeqDelay != 0.0f)
                {
                    // Update now adds frame time until the delay passes and then requeues the
                    // sequence.
                    m_bLoopedSeqWaiting = true;
                }
                else
                {
                    // Clears the queue, then requeues the whole sequence with a zero delay, so the
                    // next end of the final clip restarts it again without waiting.
                    this.animation.Stop();
                    PlayLoopedSequenceAtEnd(m_iLOOPEDid, 0.0f);        // delayed calls because the Play Now cancels this particular Animation Event
                }
            }
        }
    }

    public bool AtEndOfQueue()
    {
        // True when the running state is the last one queued, so nothing waits behind it; false if
        // either is unset.
        return (m_asCurrentAnimState && m_asLastQueuedAnimState) && m_asCurrentAnimState == m_asLastQueuedAnimState;
    }

    public bool IsSyncable()
    {
        // Only a wrapper with a current state has a time to share through SyncWith.
        return m_asCurrentAnimState != null;
    }

    public void SyncWith(ANIMATIONWRAPPER other)
    {
        // Copies the other wrapper's wrapped time onto this current state; nothing changes if this
        // wrapper has no current state.
        SetCurrentAnimationTime(other.GetCurrentAnimationTime());
    }

    public bool AnimationWrapperReady = false;
    public float AnimT = 0;
    void Update()
    {
        // Becomes true on the first Update, which Unity runs after Start has attached the events.
        AnimationWrapperReady = true;
        AnimT = GetCurrentAnimationTime();
        // wait for timer for looped sequences
        if (m_bPlayingLoopedSeq && m_bLoopedSeqWaiting)
        {
            m_bLoopedSeqTimer += Time.deltaTime;
            // The timer adds frame time, so with a 1.0 delay and 0.02 s frames the sequence
            // restarts after about 50 frames; PlayLoopedSequenceAtEnd resets the timer and the
            // waiting flag.
            if (m_bLoopedSeqTimer >= m_bLoopedSeqDelay)
            {
                PlayLoopedSequenceAtEnd(m_iLOOPEDid, m_bLoopedSeqDelay);
            }
        }
    }

    /// <summary>
    /// Sums the clip lengths of a sequence, e.g. 0.5 + 1.2 = 1.7 s, without regard to playback
    /// speed; an unknown ID gives 0.
    /// </summary>
    public float GetSequenceLength(int ID)
    {
        float fLength = 0.0f;

        if (m_AnimationSequences.ContainsKey(ID))
        {
            foreach (string s in m_AnimationSequences[ID].AnimSequence)
            {
                fLength += this.animation[s].length;
            }
        }

        return fLength;
    }

    /// <summary>
    /// Stores the given array itself and replaces any sequence already under this ID.
    /// </summary>
    public void AddAnimationSequence(int ID, params string[] anims)
    {
        ANIMATIONSEQUENCE newSequence = new ANIMATIONSEQUENCE();
        newSequence.AnimSequence = anims;
        m_AnimationSequences[ID] = newSequence;
    }

    /// <summary>
    /// Arms a single flip for the next start or end event of Anim; a second call before it fires
    /// replaces the first.
    /// </summary>
    public void OneOffInvertingAnimation(string Anim, bool bInvertAtEnd)
    {
        if (printanimevents)
            PERSISTANTCONTROL.AndroidDebugLog("1-Off invert requested at " + (bInvertAtEnd ? "end" : "start"));
        m_bOneOffInvert = true;
        m_bOneOffAtEnd = bInvertAtEnd;
        m_sOneOffInvert = Anim;
    }

    /// <summary>
    /// Permanent: every later start or end event of Anim flips the scale, and adding a name twice
    /// still gives one flip per event because only Contains is checked.
    /// </summary>
    public void AddInvertingAnimation(string Anim, bool bInvertAtEnd)
    {
        if (bInvertAtEnd)
            m_AnimationEndInverts.Add(Anim);
        else
            m_AnimationStartInverts.Add(Anim);
    }

    /// <summary>
    /// Ends any open in-loop-out or in-out sequence normally, so its out clip is queued first, then
    /// appends this sequence; finalloop makes its last clip loop.
    /// </summary>
    public void QueueSequenceAtEnd(int ID, bool finalloop = true)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            EndSequence();
            QueueUpAnimationsPlayAfter(finalloop, m_AnimationSequences[ID].AnimSequence);
        }
        else
        {
            Debug.LogWarning("Sequence ID (" + ID + ") does not exist on " + name);
        }
    }

    /// <summary>
    /// An unknown ID is ignored here without any warning.
    /// </summary>
    public void QueueSequenceNext(int ID)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            EndSequence();
            QueueUpAnimationsPlayNext(m_AnimationSequences[ID].AnimSequence);
        }
    }

    /// <summary>
    /// Stops the queue and crossfades into the first clip over fCrossFade seconds; it does not call
    /// EndSequence, so in-loop-out and in-out flags stay as they were.
    /// </summary>
    public void QueueSequenceNow(int ID, float fCrossFade = 0.2f, bool bLoopLast = true)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            if (output)
                PERSISTANTCONTROL.AndroidDebugLog("Queue Sequence Now " + ID + "(" + name + ")");
            QueueUpAnimationsPlayNow(bLoopLast, fCrossFade, m_AnimationSequences[ID].AnimSequence);
        }
        else
        {
            if (output)
                PERSISTANTCONTROL.AndroidDebugLog("Sequence Not Exist " + ID + "(" + name + ")");
        }
    }

    /// <summary>
    /// Replaces whatever is playing and makes this both the current and the last queued state; by
    /// default it loops.
    /// </summary>
    public void PlayNow(string anim, WrapMode wm = WrapMode.Loop)
    {
        m_bReversed = false;
        m_asCurrentAnimState = animation.PlayQueued(anim, QueueMode.PlayNow);
        m_asCurrentAnimState.wrapMode = wm;
        m_asLastQueuedAnimState = m_asCurrentAnimState;
        if (m_asCurrentAnimState.speed < 0)
            PERSISTANTCONTROL.AndroidDebugLog("Playing a reverse animation!");
    }

    /// <summary>
    /// Marks the current and last states Once, with wrapped times, so the queue can drain into
    /// anim, then appends it as the new tail without making it current.
    /// </summary>
    public void Queue(string anim, WrapMode wm = WrapMode.Loop)
    {
        m_bReversed = false;
        if (m_asCurrentAnimState)   // set the last animation in the queue to looponce
        {
            m_asCurrentAnimState.wrapMode = WrapMode.Once;
            // A looping state at time 3.4 on a 1 s clip becomes 0.4, so under Once it finishes its
            // current pass instead of counting as already past the end.
            m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
        }

        if (m_asLastQueuedAnimState)
        {
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
            m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
        }

        m_asLastQueuedAnimState = animation.PlayQueued(anim, QueueMode.CompleteOthers);
        m_asLastQueuedAnimState.wrapMode = wm;
    }

    /// <summary>
    /// The speed before pausing is not stored, so resuming through SetCurrentAnimationSpeed needs
    /// it passed back, including a negative speed for reversed clips.
    /// </summary>
    public void Pause()
    {
        if (m_asCurrentAnimState)
            m_asCurrentAnimState.speed = 0;
    }

    /// <summary>
    /// Stops the component but leaves the stored states and sequence flags unchanged.
    /// </summary>
    public void Stop()
    {
        animation.Stop();
    }

    public void SetCurrentAnimationSpeed(float speed)
    {
        if (m_asCurrentAnimState)
            m_asCurrentAnimState.speed = speed;
    }

    public void EndSequence(bool bQuick = false)
    {
        // Captured before the end calls, which clear these flags.
        bool bWasPlayingSequence = m_bPlayingInLoopOut || m_bPlayingInOut;
        if (m_bPlayingInLoopOut)
            EndInLoopOutSequence(bQuick);

        if (m_bPlayingInOut)
            EndInOutSequence(bQuick);

        // Stops a looped sequence from restarting; clips already queued still play.
        m_bPlayingLoopedSeq = false;

        // With no sequence open, a quick end crossfades over 0.5 s to a clip named idle, which the
        // Animation must contain.
        if (!bWasPlayingSequence && bQuick)
        {
            m_asLastQueuedAnimState = this.animation.CrossFadeQueued("idle", 0.5f, QueueMode.PlayNow);
            m_asCurrentAnimState = m_asLastQueuedAnimState;
        }
    }

    /// <summary>
    /// For a three-clip in, loop, out sequence: the loop clip is set to Once so it finishes its
    /// current pass, then the out clip is queued after it, or with bQuick idle is crossfaded in at
    /// once.
    /// </summary>
    public void EndInLoopOutSequence(bool bQuick = false)
    {
        if (m_bPlayingInLoopOut)
        {
            m_bPlayingInLoopOut = false;
            ANIMATIONSEQUENCE seq = m_AnimationSequences[m_iILOid];

            if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
            {
                m_asCurrentAnimState.wrapMode = WrapMode.Once;
                // Zero-length states are skipped so the time is never wrapped by 0.
                if (m_asCurrentAnimState.length != 0)
                    m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
            }

            if (m_asLastQueuedAnimState)
            {
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                if (m_asLastQueuedAnimState.length != 0)
                    m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
            }

            if (bQuick)
                m_asLastQueuedAnimState = this.animation.CrossFadeQueued("idle", 0.5f, QueueMode.PlayNow);
            else
                m_asLastQueuedAnimState = this.animation.PlayQueued(seq.AnimSequence[2], QueueMode.CompleteOthers);
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }
    }

    /// <summary>
    /// For a two-clip in, out sequence: queues the out clip after the in clip, or with bQuick
    /// crossfades to it over 0.01 s.
    /// </summary>
    public void EndInOutSequence(bool bQuick = false)
    {
        if (m_bPlayingInOut)
        {
            m_bPlayingInOut = false;
            ANIMATIONSEQUENCE seq = m_AnimationSequences[m_iIOid];

            if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
            {
                m_asCurrentAnimState.wrapMode = WrapMode.Once;
                if (m_asCurrentAnimState.length != 0)
                    m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
            }

            if (m_asLastQueuedAnimState)
            {
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                if (m_asLastQueuedAnimState.length != 0)
                    m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
            }

            if (bQuick)
                m_asLastQueuedAnimState = this.animation.CrossFadeQueued(seq.AnimSequence[1], 0.01f, QueueMode.PlayNow);
            else
                m_asLastQueuedAnimState = this.animation.PlayQueued(seq.AnimSequence[1], QueueMode.CompleteOthers);
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }
    }

    /// <summary>
    /// Needs exactly three names: other lengths do nothing, while an unknown ID throws. Any open
    /// sequence is ended first, quickly when bNow is set. The in clip is queued once and the loop
    /// clip looping, and the ID is recorded for EndInLoopOutSequence.
    /// </summary>
    public void PlayInLoopOutSequence(int ID, bool bNow = false)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            ANIMATIONSEQUENCE seq;
            seq = m_AnimationSequences[ID];
            if (seq.AnimSequence.Length == 3)
            {

                if (m_bPlayingInLoopOut)
                    EndInLoopOutSequence(bNow);

                if (m_bPlayingInOut)
                    EndInOutSequence(bNow);

                m_bPlayingLoopedSeq = false;

                if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
                {
                    m_asCurrentAnimState.wrapMode = WrapMode.Once;
                    m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
                }

                if (m_asLastQueuedAnimState)
                {
                    m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                    m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
                }

                // bNow makes the in clip play at once instead of waiting behind the queue.
                m_asLastQueuedAnimState = this.animation.PlayQueued(seq.AnimSequence[0], bNow ? QueueMode.PlayNow : QueueMode.CompleteOthers);
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;

                m_asLastQueuedAnimState = this.animation.PlayQueued(seq.AnimSequence[1], QueueMode.CompleteOthers);
                m_asLastQueuedAnimState.wrapMode = WrapMode.Loop;
                m_bPlayingInLoopOut = true;
                m_iILOid = ID;
            }
        }
        else
        {
            throw new Exception("ANIMATION ID DOES NOT EXIST: " + ID);
        }
    }

    /// <summary>
    /// Needs exactly two names; only the in clip is queued here, and the out clip waits for
    /// EndInOutSequence.
    /// </summary>
    public void PlayInOutSequence(int ID, bool bNow = false)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            ANIMATIONSEQUENCE seq;
            seq = m_AnimationSequences[ID];
            if (seq.AnimSequence.Length == 2)
            {
                if (m_bPlayingInLoopOut)
                    EndInLoopOutSequence(bNow);

                if (m_bPlayingInOut)
                    EndInOutSequence(bNow);

                m_bPlayingLoopedSeq = false;

                if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
                {
                    m_asCurrentAnimState.wrapMode = WrapMode.Once;
                    m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
                }

                if (m_asLastQueuedAnimState)
                {
                    m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                    m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
                }

                m_asLastQueuedAnimState = this.animation.PlayQueued(seq.AnimSequence[0], bNow ? QueueMode.PlayNow : QueueMode.CompleteOthers);
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                m_bPlayingInOut = true;
                m_iIOid = ID;
            }
        }
        else
        {
            throw new Exception("ANIMATION ID DOES NOT EXIST: " + ID);
        }
    }

    /// <summary>
    /// Appends every clip once after the current queue and records the ID and delay so
    /// OnAnimationEnd and Update can restart it. This is also the restart path, and it ends open
    /// sequences normally rather than quickly.
    /// </summary>
    public void PlayLoopedSequenceAtEnd(int ID, float repeatDelay = 1.0f)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            ANIMATIONSEQUENCE seq;
            seq = m_AnimationSequences[ID];

            if (m_bPlayingInLoopOut)
                EndInLoopOutSequence(false);

            if (m_bPlayingInOut)
                EndInOutSequence(false);

            m_bPlayingLoopedSeq = false;

            if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
            {
                m_asCurrentAnimState.wrapMode = WrapMode.Once;
                m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
            }

            if (m_asLastQueuedAnimState)
            {
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
            }

            foreach (string s in seq.AnimSequence)
            {
                m_asLastQueuedAnimState = this.animation.PlayQueued(s, QueueMode.CompleteOthers);
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
            }

            m_bPlayingLoopedSeq = true;
            m_iLOOPEDid = ID;

            // Resetting these here is how both restart paths clear the waiting state.
            m_bLoopedSeqWaiting = false;
            m_bLoopedSeqDelay = repeatDelay;
            m_bLoopedSeqTimer = 0.0f;
        }
        else
        {
            throw new Exception("ANIMATION ID DOES NOT EXIST");
        }
    }

    /// <summary>
    /// Works like PlayLoopedSequenceAtEnd, except that open sequences end quickly and the first
    /// clip replaces the queue.
    /// </summary>
    public void PlayLoopedSequenceNow(int ID, float repeatDelay = 1.0f)
    {
        if (m_AnimationSequences.ContainsKey(ID))
        {
            ANIMATIONSEQUENCE seq;
            seq = m_AnimationSequences[ID];

            if (m_bPlayingInLoopOut)
                EndInLoopOutSequence(true);

            if (m_bPlayingInOut)
                EndInOutSequence(true);

            m_bPlayingLoopedSeq = false;

            if (m_asCurrentAnimState)  // set the last animation in the queue to looponce
            {
                m_asCurrentAnimState.wrapMode = WrapMode.Once;
                m_asCurrentAnimState.time = Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
            }

            if (m_asLastQueuedAnimState)
            {
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                m_asLastQueuedAnimState.time = Mathf.Repeat(m_asLastQueuedAnimState.time, m_asLastQueuedAnimState.length);
            }
            // Only the first clip uses PlayNow; each later clip lines up behind the one before.
            QueueMode qm = QueueMode.PlayNow;
            foreach (string s in seq.AnimSequence)
            {
                m_asLastQueuedAnimState = this.animation.PlayQueued(s, qm);
                m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
                qm = QueueMode.CompleteOthers;
            }

            m_bPlayingLoopedSeq = true;
            m_iLOOPEDid = ID;

            m_bLoopedSeqWaiting = false;
            m_bLoopedSeqDelay = repeatDelay;
            m_bLoopedSeqTimer = 0.0f;
        }
        else
        {
            throw new Exception("ANIMATION ID DOES NOT EXIST");
        }
    }

    /// <summary>
    /// Wraps t into the clip: 2.5 on a 1 s clip sets 0.5, and a negative -0.25 becomes 0.75.
    /// </summary>
    public void SetCurrentAnimationTime(float t)
    {
        if (m_asCurrentAnimState != null)
            m_asCurrentAnimState.time = Mathf.Repeat(t, m_asCurrentAnimState.length);
    }

    public float GetCurrentAnimationTime()
    {
        // Looping states keep counting past the length, so the wrapped position is returned; it is
        // 0 with no current state.
        if (m_asCurrentAnimState != null)
            return Mathf.Repeat(m_asCurrentAnimState.time, m_asCurrentAnimState.length);
        return 0.0f;
    }

    public float GetCurrentAnimationLength()
    {
        if (m_asCurrentAnimState != null)
            return m_asCurrentAnimState.length;
        return 0.0f;
    }

    /// <summary>
    /// Turns on logging in QueueSequenceNow and the three queue helpers below.
    /// </summary>
    public bool output = false;

    /// <summary>
    /// Splices anims right after the current clip: the current clip is replayed with PlayNow from
    /// its saved position as Once, the sequence follows, and its last clip loops.
    /// </summary>
    private void QueueUpAnimationsPlayNext(params string[] anims)
    {
        if (output)
        {
            PERSISTANTCONTROL.AndroidDebugLog("QueueUpAnimationsPlayNext");
            foreach (string s in anims)
                PERSISTANTCONTROL.AndroidDebugLog(s);
        }

        if (m_asCurrentAnimState != null)
        {
            // store time in current animation
            float t = m_asCurrentAnimState.time;
            // A time of 2.3 on a 1 s clip is kept as 0.3, so the replayed copy resumes where the
            // old one was.
            t = Mathf.Repeat(t, m_asCurrentAnimState.length);

            // shift queued sequence back so it is played next
            m_asCurrentAnimState = m_asLastQueuedAnimState = this.animation.PlayQueued(m_asCurrentAnimState.clip.name, QueueMode.PlayNow);

            // add queued sequence back in
            m_asLastQueuedAnimState.time = t;
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }
        // insert sequence so it is played right away
        foreach (string s in anims)
        {
            m_asLastQueuedAnimState = this.animation.PlayQueued(s, QueueMode.CompleteOthers);
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }

        // last queued sequence loops
        m_asLastQueuedAnimState.wrapMode = WrapMode.Loop;
    }

    private void QueueUpAnimationsPlayNow(bool bLoopLast, float fCrossFade, params string[] anims)
    {
        if (output)
        {
            PERSISTANTCONTROL.AndroidDebugLog("QueueUpAnimationsPlayNow");
            foreach (string s in anims)
                PERSISTANTCONTROL.AndroidDebugLog(s);
        }

        // The first name stops everything and crossfades in as both current and tail; each later
        // name is queued behind it, and only the last loops when bLoopLast is set.
        int i = 0;
        foreach (string s in anims)
        {
            if (i == 0)
            {
                this.animation.Stop();
                m_asCurrentAnimState = m_asLastQueuedAnimState = this.animation.CrossFadeQueued(s, fCrossFade, QueueMode.PlayNow);
            }
            else
            {
                m_asLastQueuedAnimState = this.animation.PlayQueued(s, QueueMode.CompleteOthers);
            }
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
            ++i;
        }
        if (bLoopLast)
        {
            m_asLastQueuedAnimState.wrapMode = WrapMode.Loop;
        }
    }

    private void QueueUpAnimationsPlayAfter(bool finalloop, params string[] anims)
    {
        if (output)
        {
            PERSISTANTCONTROL.AndroidDebugLog("QueueUpAnimationsPlayAfter");
            foreach (string s in anims)
                PERSISTANTCONTROL.AndroidDebugLog(s);
        }

        // The current tail is cut to one more pass with its time wrapped, so the new clips start
        // once it finishes.
        if (m_asLastQueuedAnimState != null)
        {
            float t = m_asLastQueuedAnimState.time;
            t = Mathf.Repeat(t, m_asLastQueuedAnimState.length);
            m_asLastQueuedAnimState.time = t;
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }
        foreach (string s in anims)
        {
            m_asLastQueuedAnimState = this.animation.PlayQueued(s, QueueMode.CompleteOthers);
            m_asLastQueuedAnimState.wrapMode = WrapMode.Once;
        }
        // finalloop keeps the character on the last clip until something else is queued.
        if (finalloop)
        {
            m_asLastQueuedAnimState.wrapMode = WrapMode.Loop;
        }
    }
}
