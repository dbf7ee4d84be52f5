/*
 * Plays numbered sequences of legacy Animation clips on several layers, and steps each layer's
 * clip time by hand on every tick instead of letting Unity run the clips. Callers register
 * sequences by ID, then queue or start them per layer. AnimationUpdate moves the time forward,
 * collects timed callbacks, starts the next clip of a sequence or the next queued sequence, and on
 * layer 0 falls back to DefaultSequence when nothing is left. When enabled, per-clip root-bone
 * curves shift the object's own transform at clip start, end and interruption, so the root's
 * movement builds up on the object. Calls can be mirrored to a CopyCat controller, and layer 0's
 * time can follow a SyncWith controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Inspector entry that pairs a sequence ID with its clips. Awake registers it under the cast ID
/// using the clips' names; a name missing from the Animation component only logs a warning when
/// that clip comes up to play.
/// </summary>
[System.Serializable]
public class INSPECTORSEQUENCE
{
    public INSPECTORSEQUENCEID ID;
    public AnimationClip[] AnimSequence;
}

/// <summary>
/// Per-clip curves of the root bone's local x and z position and of the four rotation quaternion
/// components, matched to clips by AnimationName. Start reads them only at time 0 and at the last
/// key, while ApplyInteruptOffset also samples the rotation curves partway through a clip.
/// </summary>
[System.Serializable]
public class TRANSFORMANIMATIONCURVES
{
    public string AnimationName;
    public AnimationCurve LocalPosition_x;
    public AnimationCurve LocalPosition_z;
    public AnimationCurve LocalRotation_x;
    public AnimationCurve LocalRotation_y;
    public AnimationCurve LocalRotation_z;
    public AnimationCurve LocalRotation_w;
}

[System.Serializable]
public class ANIMATIONCONTROLLER : MonoBehaviour
{
    /// <summary>
    /// Counter that gates forwarding to CopyCat: the queue, play, speed, position and sequence-flag
    /// methods forward only while it is 0 or more. PlayNow_EmptyQueue and SetFallbackAnimation
    /// lower it around their inner calls so those calls do not forward again. For example, 0 drops
    /// to -1 during PlayNow_EmptyQueue's inner QueueAfterCurrSeq, returns to 0, and the whole call
    /// is then forwarded once.
    /// </summary>
    private  int iCopyCatEnable;
    /// <summary>
    /// Queue entry: the sequence to start and the crossfade StartNextSequence uses when it starts
    /// that sequence's first clip.
    /// </summary>
    private struct QUEUEDSEQUENCE
    {
        public QUEUEDSEQUENCE(int sid,int lyr,float crossfade)
        {
            SeqID = sid;
            Layer = lyr;
            CrossFade = crossfade;
        }
        public int SeqID;
        public int Layer;
        public float CrossFade;
    }
    /// <summary>
    /// When true, Update drives the ticks using PERSISTANTCONTROL.realDelta; when false,
    /// FixedUpdate drives them using fixedDeltaTime. Exactly one of the two calls AnimationUpdate.
    /// </summary>
    public bool m_bAnimateIgnoringTimescale = false;
    /// <summary>
    /// Time step of the current tick in seconds; FixedUpdate or Update overwrites it before each
    /// AnimationUpdate call.
    /// </summary>
    private float m_fFixedUpdate = 0.033333333f;
    public delegate void CB_FUNC();
    public delegate void CB_FUNC_GOPARAM(GameObject go);
    /// <summary>
    /// Timed callback that fires when a layer's clip time moves forward across AnimTime. Each
    /// constructor sets one of the two delegates and leaves the other null.
    /// </summary>
    private struct ANIMCALLBACK
    {
        public ANIMCALLBACK(string animname, float animtime, CB_FUNC func)
        {
            AnimName = animname;
            AnimTime = animtime;
            Callback = func;
            CallbackGoParam = null;
        }
        public ANIMCALLBACK(string animname, float animtime, CB_FUNC_GOPARAM func)
        {
            AnimName = animname;
            AnimTime = animtime;
            Callback = null;
            CallbackGoParam = func;
        }
        public string AnimName;
        public float AnimTime;
        public CB_FUNC Callback;
        public CB_FUNC_GOPARAM CallbackGoParam;
    }

    /// <summary>
    /// Sequence played on layer 0 when its queue runs dry. If no sequence is registered under this
    /// ID, SetFallbackAnimation stops all animation instead.
    /// </summary>
    public int DefaultSequence = int.MinValue;
    /// <summary>
    /// Speed that layer 0 is given each time the fallback sequence starts.
    /// </summary>
    public float DefaultSpeed = 1.0f;
    /// <summary>
    /// Awake turns this off when no root transform can be found.
    /// </summary>
    public bool ApplyBip01Offsets = true;
    
    public INSPECTORSEQUENCE[] InspectorSequences;

    /// <summary>
    /// When set, layer 0's time is copied from this controller on each tick. In that mode this
    /// controller's own layers are not stepped, its queues are not processed and no callbacks are
    /// collected.
    /// </summary>
    public ANIMATIONCONTROLLER SyncWith;
    /// <summary>
    /// Receives the same sequence registrations and queue and play calls, and gets DefaultSequence
    /// and DefaultSpeed copied to it on each tick.
    /// </summary>
    public ANIMATIONCONTROLLER CopyCat;
    /// <summary>
    /// Multiplies each component of a root offset by the object's local scale before the offset is
    /// applied.
    /// </summary>
    public bool ApplyTransformScaleToOffset = false;
    
    public bool ApplyBip01Rotations = false;
    /// <summary>
    /// Inspector list of root curves. Start indexes it by AnimationName, and a repeated name makes
    /// Dictionary.Add throw.
    /// </summary>
    public TRANSFORMANIMATIONCURVES[] m_Bip01PositionCurves;
    /// <summary>
    /// Set to 0 on each pass of the layer loop; the offset and fallback methods throw unless it is
    /// 0.
    /// </summary>
    private int m_iWorkingLayer;

    /// <summary>
    /// Root bone whose clip-driven motion is moved onto this object. When unset, Awake looks for a
    /// child named Bip01.
    /// </summary>
    public UnityEngine.Transform m_AnimRootTransform;
    /// <summary>
    /// Transform that receives the root rotation compensation; it defaults to this object's
    /// transform.
    /// </summary>
    public UnityEngine.Transform m_OffsetRotDestTransform;

    /// <summary>
    /// Registered sequences by ID; registering an ID a second time throws from Dictionary.Add.
    /// </summary>
    public Dictionary<int,ANIMATIONSEQUENCE> m_AnimationSequences = new Dictionary<int,ANIMATIONSEQUENCE>();
    public Dictionary<string,TRANSFORMANIMATIONCURVES> m_Bip01PositionCurvesLookup = new Dictionary<string,TRANSFORMANIMATIONCURVES>();
    /// <summary>
    /// Root x/z offset at a clip's first and last key, by clip name; y is always 0 here.
    /// </summary>
    public Dictionary<string,Vector3> m_AnimationStartOffsets = new Dictionary<string,Vector3>();
    public Dictionary<string,Vector3> m_AnimationEndOffsets = new Dictionary<string,Vector3>();
    /// <summary>
    /// Root rotation at a clip's first and last key, by clip name, built directly from the curve
    /// components.
    /// </summary>
    public Dictionary<string,Quaternion> m_AnimationStartRotations = new Dictionary<string,Quaternion>();
    public Dictionary<string,Quaternion> m_AnimationEndRotations = new Dictionary<string,Quaternion>();
    /// <summary>
    /// Per-sequence play modes, each added as false when an ID is registered. When a clip ends,
    /// AnimationUpdate looks up the current sequence in both, so that sequence must be a registered
    /// ID.
    /// </summary>
    public Dictionary<int,bool> m_AnimationSeqIsInLoopOut = new Dictionary<int,bool>();
    public Dictionary<int,bool> m_AnimationSeqIsInOut = new Dictionary<int,bool>();
    /// <summary>
    /// True only while AnimationUpdate runs, so SetCurrentAnimation can tell whether to apply a
    /// layer-0 change at once or defer it.
    /// </summary>
    private bool m_bInAnimationUpdate = false;
    
    /// <summary>
    /// Per-layer state arrays, each sized PERSISTANTCONTROL.MAX_ANIM_LAYERS and indexed by layer
    /// number; a layer number outside that range throws.
    /// </summary>
    Queue<QUEUEDSEQUENCE>[] m_qAnimationSequenceQueue = new Queue<QUEUEDSEQUENCE>[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    /// <summary>
    /// Whether the layer is stepping a clip. A layer without one polls its queue on every tick.
    /// </summary>
    private bool[] m_bHasAnimation = new bool[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    /// <summary>
    /// Whether the current clip has entries in m_AnimationCallbacks. It is computed when the clip
    /// starts, so a callback added for a clip that is already playing takes effect only when that
    /// clip starts again.
    /// </summary>
    private bool[] m_bHasCallback = new bool[PERSISTANTCONTROL.MAX_ANIM_LAYERS];

    /// <summary>
    /// -1 when no sequence is set on the layer.
    /// </summary>
    private int[] m_iCurrentAnimationSequence = new int[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    /// <summary>
    /// Position of the playing clip within its sequence.
    /// </summary>
    private int[] m_iCurrentSequenceIndex = new int[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private string[] m_sCurrentAnimation = new string[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private AnimationState[] m_asCurrentAnimationStates = new AnimationState[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private float[] m_fCurrentAnimationSpeeds = new float[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    /// <summary>
    /// Clip time kept by the controller, in seconds. Unity's own speed is held at 0, so the
    /// AnimationState's time is set from this value on each tick.
    /// </summary>
    private float[] m_fCurrentAnimationTimes = new float[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private float[] m_fCurrentAnimationLengths = new float[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private float[] m_fCurrentAnimationCrossFade = new float[PERSISTANTCONTROL.MAX_ANIM_LAYERS];
    private Dictionary<string,List<ANIMCALLBACK>> m_AnimationCallbacks = new Dictionary<string,List<ANIMCALLBACK>>();
    /// <summary>
    /// Callbacks collected during the current tick. They run together after every layer has been
    /// stepped.
    /// </summary>
    private List<ANIMCALLBACK> m_CallbackList = new List<ANIMCALLBACK>();
    
    /// <summary>
    /// Set once SetFallbackAnimation has run on layer 0, and cleared again by the next clip start
    /// that is applied at once rather than deferred.
    /// </summary>
    private bool m_bUsingFallback = false;
    
    
    void Awake()
    {

        
        // Without a Bip01 child, root offsets cannot be applied, so they are switched off.
        if(m_AnimRootTransform == null)
        {
            m_AnimRootTransform = transform.FindChild("Bip01");
            if(m_AnimRootTransform == null)
            {
                ApplyBip01Offsets = false;
            }
        }
        
        // Rotation compensation is switched off only when there is neither an explicit destination
        // nor a root; a root found above keeps it on.
        if(m_OffsetRotDestTransform == null)
        {
            m_OffsetRotDestTransform = transform;
            if(m_AnimRootTransform == null)
            {
                ApplyBip01Rotations = false;
            }
        }
        
        // Unity's own playback is frozen on every state, because AnimationUpdate sets the clip
        // time by hand.
        foreach(UnityEngine.AnimationState anim in animation)
        {
            anim.speed = 0.0f;
        }
        // Each inspector sequence is registered by its clips' names; AddAnimationSequence also
        // forwards the registration to CopyCat.
        foreach(INSPECTORSEQUENCE seq in InspectorSequences)
        {
            string[] anims = new string[seq.AnimSequence.Length];
            for(int i = 0;i < seq.AnimSequence.Length;i++)
            {
                anims[i] = seq.AnimSequence[i].name;
            }
            AddAnimationSequence((int)seq.ID,anims);

        }
        
        
        // Every layer starts empty. On the first tick StartNextSequence finds nothing on each
        // layer unless something was queued, and layer 0 then falls back to DefaultSequence.
        for(int i = 0;i < PERSISTANTCONTROL.MAX_ANIM_LAYERS;i++)
        {
            m_qAnimationSequenceQueue[i] = new Queue<QUEUEDSEQUENCE>();
            m_bHasAnimation[i] = false;
            m_bHasCallback[i] = false;
            m_iCurrentAnimationSequence[i] = -1;
            m_iCurrentSequenceIndex[i] = -1;
            m_sCurrentAnimation[i] = string.Empty;
            m_asCurrentAnimationStates[i] = null;
            m_fCurrentAnimationSpeeds[i] = DefaultSpeed;
            m_fCurrentAnimationTimes[i] = 0.0f;
            m_fCurrentAnimationLengths[i] = 0.0f;
            m_fCurrentAnimationCrossFade[i] = 0.0f;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Builds the curve lookup and caches each clip's start and end root pose. For example, a
        // clip whose x curve runs from 0 at its first key to 1.5 at its last gets a start offset
        // of (0,0,0) and an end offset of (1.5,0,0).
        m_Bip01PositionCurvesLookup.Clear();
        foreach(TRANSFORMANIMATIONCURVES tac in m_Bip01PositionCurves)
        {
            m_Bip01PositionCurvesLookup.Add(tac.AnimationName,tac);
            Vector3 offsetVal = Vector3.zero;
            
            offsetVal.x = tac.LocalPosition_x.Evaluate(0.0f);
            offsetVal.z = tac.LocalPosition_z.Evaluate(0.0f);
            
            m_AnimationStartOffsets.Add(tac.AnimationName,offsetVal);
            
            offsetVal.x = EvaluateAtEnd(tac.LocalPosition_x);
            offsetVal.z = EvaluateAtEnd(tac.LocalPosition_z);
            
            m_AnimationEndOffsets.Add(tac.AnimationName,offsetVal);
            
            // The quaternion components are written straight from the curves, without normalising.
            Quaternion offsetRot = Quaternion.identity;
            
            offsetRot.x = tac.LocalRotation_x.Evaluate(0.0f);
            offsetRot.y = tac.LocalRotation_y.Evaluate(0.0f);
            offsetRot.z = tac.LocalRotation_z.Evaluate(0.0f);
            offsetRot.w = tac.LocalRotation_w.Evaluate(0.0f);
            
            m_AnimationStartRotations.Add(tac.AnimationName,offsetRot);
            
            offsetRot.x = EvaluateAtEnd(tac.LocalRotation_x);
            offsetRot.y = EvaluateAtEnd(tac.LocalRotation_y);
            offsetRot.z = EvaluateAtEnd(tac.LocalRotation_z);
            offsetRot.w = EvaluateAtEnd(tac.LocalRotation_w);
            
            m_AnimationEndRotations.Add(tac.AnimationName,offsetRot);
            
        }
        
    }

    /// <summary>
    /// Returns the value at the curve's last key, which is its latest because curve keys are kept
    /// sorted by time. An empty curve is evaluated at 0 instead.
    /// </summary>
    private static float EvaluateAtEnd(AnimationCurve curve)
    {
        return curve.length > 0 ? curve.Evaluate(curve[curve.length - 1].time) : curve.Evaluate(0.0f);
    }

    /// <summary>
    /// Runs the callbacks gathered this tick, then discards them; the GameObject-parameter kind
    /// receives this controller's game object. It runs after the layer loop, so callbacks see
    /// layers that have already moved on to their next clips.
    /// </summary>
    void RunCallbacks()
    {

        foreach(ANIMCALLBACK cb in m_CallbackList)
        {
            if(cb.Callback != null)
            {
                cb.Callback();
            }
            else
            {
                cb.CallbackGoParam(this.gameObject);
            }
        }

        m_CallbackList.Clear();
    }
    
    /// <summary>
    /// One tick. It first applies any deferred layer-0 clip change, then steps each layer's time
    /// and collects the callbacks passed. When a clip ends, it moves the root motion onto the
    /// transform and starts the next clip, the next queued sequence or the fallback. The gathered
    /// callbacks run at the end.
    /// </summary>
    void AnimationUpdate()
    {
        
        m_bInAnimationUpdate = true;
            
        // CopyCat's defaults are copied on each tick so that its own fallback plays the same
        // sequence.
        if(CopyCat != null)
        {
            CopyCat.DefaultSequence = DefaultSequence;
            CopyCat.DefaultSpeed = DefaultSpeed;
        }

        // A layer-0 clip change requested outside a tick is applied here. m_bInAnimationUpdate is
        // already true, so the change runs at once and its offsets are applied inside the tick.
        if(ApplyBip01Offsets && m_bSetAnimQueued == true)
        {
            m_bSetAnimQueued = false;
            SetCurrentAnimation(m_QueuedSetAnim.LayerNum,m_QueuedSetAnim.anim,m_QueuedSetAnim.crossFade,m_QueuedSetAnim.playmode);
        }

        m_CallbackList.Clear();
        
        if(SyncWith != null)
        {
            // In sync mode only layer 0's time is taken over, and the loop below does not run.
            m_fCurrentAnimationTimes[0] = SyncWith.GetAnimationPosition(0);
            m_asCurrentAnimationStates[0].time = m_fCurrentAnimationTimes[0];
        }
        else
        {
            for(int i = 0;i < PERSISTANTCONTROL.MAX_ANIM_LAYERS;i++)
            {
                m_iWorkingLayer = 0;
                
                if(m_bHasAnimation[i])
                {
                    // Example: at speed 1 with a step of 0.02, the time goes from 0.98 to 1.00. A
                    // callback at 1.00 is collected because the window is (old, new].
                    float oldtime = m_fCurrentAnimationTimes[i];
                    m_fCurrentAnimationTimes[i] += m_fFixedUpdate * m_fCurrentAnimationSpeeds[i];
                    float curtime = m_fCurrentAnimationTimes[i];
                    if(m_bHasCallback[i])
                    {
                        // With a negative speed the new time is below the old one, so the window
                        // is empty and no callbacks are collected.
                        if(oldtime != curtime)
                        {
                            foreach(ANIMCALLBACK cb in m_AnimationCallbacks[m_sCurrentAnimation[i]])
                            {
                                if(cb.AnimTime > oldtime && cb.AnimTime <= curtime)
                                {
                                    m_CallbackList.Add(cb);
                                }
                            }
                        }
                    }
                    // A clip ends at or past its length when playing forward, or at or below 0
                    // when playing backward.
                    if((m_fCurrentAnimationSpeeds[i] >= 0.0f && curtime >= m_fCurrentAnimationLengths[i]) || (m_fCurrentAnimationSpeeds[i] < 0.0f && curtime <= 0.0f))
                    {
                        m_bHasAnimation[i] = false;
                        m_bHasCallback[i] = false;
                        // The root motion of the finished layer-0 clip is moved onto the transform
                        // before the next clip replaces the root pose.
                        if(i == 0)
                        {
                            ApplyEndOffset();
                        }
                        // In-out sequence with nothing queued: the first clip is held at its end
                        // instead of moving on to the second. The layer stays active, so this
                        // check repeats on every tick until something is queued.
                        if(m_iCurrentSequenceIndex[i] == 0 && m_AnimationSeqIsInOut[m_iCurrentAnimationSequence[i]] == true && m_qAnimationSequenceQueue[i].Count == 0)
                        {
                            m_fCurrentAnimationTimes[i] = m_fCurrentAnimationLengths[i];
                            m_asCurrentAnimationStates[i].time = m_fCurrentAnimationTimes[i];
                            m_bHasAnimation[i] = true;
                            continue;
                        }
                        // Loop-out sequence with nothing queued: the middle clip keeps its index
                        // and restarts, and it loops until a queued sequence lets it move on to
                        // the third clip.
                        bool skipIncrement = m_iCurrentSequenceIndex[i] == 1 && m_AnimationSeqIsInLoopOut[m_iCurrentAnimationSequence[i]] == true && m_qAnimationSequenceQueue[i].Count == 0;
                        if(skipIncrement == false)
                        {
                            m_iCurrentSequenceIndex[i]++;
                        }
                        // Forward play carries the overshoot into the next clip: a length of 1.0
                        // and a time of 1.03 give 0.03, so the next clip starts at 0.03 rather
                        // than 0. For backward play the value is the finished clip's length, and
                        // the next clip's time becomes its own length minus that value.
                        float carryOverTime = m_fCurrentAnimationSpeeds[i] < 0.0f ? m_fCurrentAnimationLengths[i] : (m_fCurrentAnimationTimes[i] - m_fCurrentAnimationLengths[i]);
                        // If more clips remain in this sequence, the next one starts without
                        // crossfade; otherwise the next queued sequence takes over.
                        if(m_iCurrentSequenceIndex[i] < m_AnimationSequences[m_iCurrentAnimationSequence[i]].AnimSequence.Length)
                        {
                            SetCurrentAnimation(i,m_AnimationSequences[m_iCurrentAnimationSequence[i]].AnimSequence[m_iCurrentSequenceIndex[i]],0.0f,UnityEngine.PlayMode.StopSameLayer);
                            m_fCurrentAnimationTimes[i] = m_fCurrentAnimationSpeeds[i] < 0.0f ? (m_fCurrentAnimationLengths[i]-carryOverTime) : carryOverTime;
                        }
                        else
                        {
                            StartNextSequence(i);
                        }
                        // If nothing could be started on layer 0, the default sequence is played.
                        if(i == 0 && m_bHasAnimation[0] == false)
                        {
                            SetFallbackAnimation();
                        }
                    }
                    else if(m_asCurrentAnimationStates[i])   // fix for animation state going null on wake up
                        m_asCurrentAnimationStates[i].time = curtime;
                }
                else
                {
                    // An idle layer polls its queue on every tick.
                    StartNextSequence(i);
                    if(i == 0 && m_bHasAnimation[0] == false)
                    {
                        SetFallbackAnimation();
                    }
                }
            }
        }
        
        RunCallbacks();

        m_bInAnimationUpdate = false;
    }
    
    /// <summary>
    /// In physics-timed mode, animation is stepped with the fixed time step and evaluated together
    /// with physics.
    /// </summary>
    void FixedUpdate()
    {

        if(m_bAnimateIgnoringTimescale == false)
        {
            m_fFixedUpdate = UnityEngine.Time.fixedDeltaTime;

            animation.animatePhysics = true;

            AnimationUpdate();
        }
    }
    
    /// <summary>
    /// In the mode that ignores timescale, stepping happens here instead. The inspector flags then
    /// queue or play QueueToAdd on layer 0; each flag is cleared first so its request is applied
    /// only once.
    /// </summary>
    void Update()
    {
        if(m_bAnimateIgnoringTimescale == true)
        {
            m_fFixedUpdate = PERSISTANTCONTROL.realDelta;
            
            animation.animatePhysics = false;

            AnimationUpdate();
        }
        
        if(QueueListAtEnd)
        {
            QueueListAtEnd = false;
            QueueAtEnd(0,QueueToAdd);
        }
        
        if(QueueListInterrupt)
        {
            QueueListInterrupt = false;
            PlayNow_EmptyQueue(0,QueueToAdd);
        }
        
    }
    
    /// <summary>
    /// True while layer 0 is on the fallback and nothing is queued for it.
    /// </summary>
    public bool HasEmptyQueue()
    {
        return m_bUsingFallback && m_qAnimationSequenceQueue[0].Count == 0;
    }

    public bool HasAnimationID(int SeqID)
    {
        return m_AnimationSequences.ContainsKey(SeqID);
    }

    /// <summary>
    /// Compares the layer's current clip name; a layer that has gone idle holds an empty string.
    /// </summary>
    public bool IsPlaying(int LayerNum,string anim)
    {
        return m_sCurrentAnimation[LayerNum] == anim;
    }
    
    /// <summary>
    /// -1 means no sequence. A layer that went idle after its queue ran out keeps its last sequence
    /// ID here.
    /// </summary>
    public bool IsPlaying(int LayerNum,int ID)
    {
        return m_iCurrentAnimationSequence[LayerNum] == ID;
    }
    
    /// <summary>
    /// Searches only the entries waiting in the queue, not the sequence that is already playing.
    /// </summary>
    public bool IsQueued(int LayerNum,int ID)
    {
        foreach(QUEUEDSEQUENCE qs in m_qAnimationSequenceQueue[LayerNum])
        {
            if(qs.SeqID == ID)
                return true;
        }
        return false;
    }
    
    public int GetCurrentSequence(int LayerNum)
    {
        return m_iCurrentAnimationSequence[LayerNum];
    }
    
    public int GetCurrentSequenceIdx(int LayerNum)
    {
        return m_iCurrentSequenceIndex[LayerNum];
    }
    
    /// <summary>
    /// Registers clip names under the ID with both play-mode flags off. It mirrors the registration
    /// to CopyCat whatever the forwarding counter holds.
    /// </summary>
    public void AddAnimationSequence(int ID,params string[] anims)
    {
        ANIMATIONSEQUENCE animseq = new ANIMATIONSEQUENCE();
        animseq.AnimSequence = anims;
        m_AnimationSequences.Add(ID,animseq);
        m_AnimationSeqIsInLoopOut.Add(ID,false);
        m_AnimationSeqIsInOut.Add(ID,false);
        
        if(CopyCat != null)
        {
            CopyCat.AddAnimationSequence(ID,anims);
        }
        
    }
    
    /// <summary>
    /// Registers a callback at a clip time in seconds for a clip name. It applies on every layer
    /// that plays that clip.
    /// </summary>
    public void AddCallback(string anim, float time, CB_FUNC func)
    {
        if(m_AnimationCallbacks.ContainsKey(anim))
        {
            m_AnimationCallbacks[anim].Add(new ANIMCALLBACK(anim,time,func));
        }
        else
        {
            m_AnimationCallbacks[anim] = new List<ANIMCALLBACK>();
            m_AnimationCallbacks[anim].Add(new ANIMCALLBACK(anim,time,func));
        }
    }
    public void AddCallback(string anim, float time, CB_FUNC_GOPARAM func)
    {
        if(m_AnimationCallbacks.ContainsKey(anim))
        {
            m_AnimationCallbacks[anim].Add(new ANIMCALLBACK(anim,time,func));
        }
        else
        {
            m_AnimationCallbacks[anim] = new List<ANIMCALLBACK>();
            m_AnimationCallbacks[anim].Add(new ANIMCALLBACK(anim,time,func));
        }
    }

    /// <summary>
    /// Marks a three-clip sequence so that its middle clip loops while the layer's queue is empty.
    /// It throws if the ID is unknown or the clip count differs, before anything is forwarded.
    /// </summary>
    public void SetSequenceAsInLoopOut(int ID)
    {
        if(m_AnimationSequences.ContainsKey(ID))
        {
            if(m_AnimationSequences[ID].AnimSequence.Length == 3)
            {
                m_AnimationSeqIsInLoopOut[ID] = true;
            }
            else
            {
                throw new System.Exception("Sequence does not contain three animations");
            }
        }
        else
        {
            throw new System.Exception("No Sequence with ID exists");
        }
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.SetSequenceAsInLoopOut(ID); }
        }
    }

    /// <summary>
    /// Marks a two-clip sequence so that it holds at the end of its first clip while the layer's
    /// queue is empty.
    /// </summary>
    public void SetSequenceAsInOut(int ID)
    {
        if(m_AnimationSequences.ContainsKey(ID))
        {
            if(m_AnimationSequences[ID].AnimSequence.Length == 2)
            {
                m_AnimationSeqIsInOut[ID] = true;
            }
            else
            {
                throw new System.Exception("Sequence does not contain two animations");
            }
        }
        else
        {
            throw new System.Exception("No Sequence with ID exists");
        }
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.SetSequenceAsInOut(ID); }
        }
    }

    public void QueueAtEnd(int LayerNum, int SeqID)
    {
        QueueAtEnd(LayerNum,0.0f,SeqID);
    }
    
    /// <summary>
    /// Appends to the layer's queue. Nothing starts until the current sequence ends, or until the
    /// next tick if the layer is idle.
    /// </summary>
    public void QueueAtEnd(int LayerNum,float CrossFade, int SeqID)
    {
        m_qAnimationSequenceQueue[LayerNum].Enqueue(new QUEUEDSEQUENCE(SeqID,LayerNum,CrossFade));
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.QueueAtEnd(LayerNum,CrossFade,SeqID); }
        }
    }

    public void QueueAtEnd(int LayerNum,params int[] SeqIDs)
    {
        QueueAtEnd(LayerNum,0.0f,SeqIDs);
    }
    
    public void QueueAtEnd(int LayerNum,float CrossFade, params int[] SeqIDs)
    {
        foreach(int seq in SeqIDs)
        {
            QueueAtEnd(LayerNum,CrossFade,seq);
        }
    }

    public void QueueAfterCurrSeq(int LayerNum,int SeqID)
    {
        QueueAfterCurrSeq(LayerNum,0.0f,SeqID);
    }
    
    /// <summary>
    /// Replaces everything waiting on the layer with one entry; the sequence that is playing still
    /// finishes first.
    /// </summary>
    public void QueueAfterCurrSeq(int LayerNum,float CrossFade,int SeqID)
    {
        m_qAnimationSequenceQueue[LayerNum].Clear();
        m_qAnimationSequenceQueue[LayerNum].Enqueue(new QUEUEDSEQUENCE(SeqID,LayerNum,CrossFade));
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.QueueAfterCurrSeq(LayerNum,CrossFade,SeqID); }
        }
    }

    public void QueueAfterCurrSeq(int LayerNum,params int[] SeqIDs)
    {
        QueueAfterCurrSeq(LayerNum,0.0f,SeqIDs);
    }
    
    /// <summary>
    /// The first ID replaces the queue and the rest are appended, so QueueAfterCurrSeq(0, 5, 6, 7)
    /// leaves the queue as 5, 6, 7. An empty array leaves the queue unchanged.
    /// </summary>
    public void QueueAfterCurrSeq(int LayerNum,float CrossFade,params int[] SeqIDs)
    {
        int i = 0;
        foreach(int seq in SeqIDs)
        {
            if(i == 0)
            {
                QueueAfterCurrSeq(LayerNum,CrossFade,seq);
            }
            else
            {
                QueueAtEnd(LayerNum,CrossFade,seq);
            }
            ++i;
        }
    }

    public void PlayNow_EmptyQueue(int LayerNum,int SeqID)
    {
        PlayNow_EmptyQueue(LayerNum,0.0f,SeqID);
    }
    
    /// <summary>
    /// Replaces the queue and starts the sequence at once. The counter is lowered around the inner
    /// calls so that only this whole call is forwarded. Called from SetFallbackAnimation, the
    /// counter is already -1, stays below 0 and nothing is forwarded.
    /// </summary>
    public void PlayNow_EmptyQueue(int LayerNum,float CrossFade,int SeqID)
    {
        iCopyCatEnable--;
        QueueAfterCurrSeq(LayerNum,CrossFade,SeqID);
        // With offsets on, a layer-0 clip change started here outside AnimationUpdate is deferred
        // to the next tick.
        StartNextSequence(LayerNum);
        iCopyCatEnable++;
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.PlayNow_EmptyQueue(LayerNum,CrossFade,SeqID); }
        }
    }
    
    public void PlayNow_EmptyQueue(int LayerNum,params int[] SeqIDs)
    {
        PlayNow_EmptyQueue(LayerNum,0.0f,SeqIDs);
    }
    
    /// <summary>
    /// The first ID starts at once and the rest are queued behind it.
    /// </summary>
    public void PlayNow_EmptyQueue(int LayerNum,float CrossFade,params int[] SeqIDs)
    {
        int i = 0;
        foreach(int seq in SeqIDs)
        {
            if(i == 0)
            {
                PlayNow_EmptyQueue(LayerNum,CrossFade,seq);
            }
            else
            {
                QueueAtEnd(LayerNum,CrossFade,seq);
            }
            ++i;
        }
    }
    
    /// <summary>
    /// Clears every layer's queue and state, then starts the first clip of SeqID on layer 0 with
    /// StopAll. An unknown ID throws KeyNotFoundException after the layers have already been
    /// cleared. The other layers stay idle until something is queued on them.
    /// </summary>
    public void PlayNow_StopAllLayers(float CrossFade,int SeqID)
    {
        for(int i = 0;i < PERSISTANTCONTROL.MAX_ANIM_LAYERS;i++)
        {
            m_qAnimationSequenceQueue[i].Clear();
            m_bHasAnimation[i] = false;
            m_bHasCallback[i] = false;
            m_iCurrentAnimationSequence[i] = -1;
            m_iCurrentSequenceIndex[i] = -1;
            m_sCurrentAnimation[i] = string.Empty;
            m_asCurrentAnimationStates[i] = null;
        }
        
        ANIMATIONSEQUENCE seq = m_AnimationSequences[SeqID];

        m_iCurrentAnimationSequence[0] = SeqID;
        m_iCurrentSequenceIndex[0] = 0;
        SetCurrentAnimation(0,seq.AnimSequence[0],CrossFade,UnityEngine.PlayMode.StopAll);
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.PlayNow_StopAllLayers(CrossFade,SeqID); }
        }
    }
    
    /// <summary>
    /// A negative speed plays backward. It takes effect on the next tick, and at the next clip
    /// start it also decides whether the clip starts at 0 or at its length and which root offsets
    /// are used.
    /// </summary>
    public void SetAnimationSpeed(int LayerNum,float speed)
    {
        m_fCurrentAnimationSpeeds[LayerNum] = speed;
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.SetAnimationSpeed(LayerNum,speed); }
        }
    }
    
    /// <summary>
    /// Only the controller's time changes; the AnimationState follows on the next tick. Jumping
    /// forward this way skips any callbacks in between, because the next callback window starts
    /// from the new time.
    /// </summary>
    public void SetAnimationPosition(int LayerNum,float time)
    {
        m_fCurrentAnimationTimes[LayerNum] = time;
        if(iCopyCatEnable >= 0)
        {
            if(CopyCat != null) { CopyCat.SetAnimationPosition(LayerNum,time); }
        }
    }
    
    public float GetAnimationPosition(int LayerNum)
    {
        return m_fCurrentAnimationTimes[LayerNum];
    }

    /// <summary>
    /// Sums the clip lengths at speed 1. An unknown ID throws KeyNotFoundException, and a clip name
    /// missing from the Animation component throws when its length is read.
    /// </summary>
    public float GetSequenceLength(int SeqID)
    {
        float length = 0.0f;
        foreach(string anim in m_AnimationSequences[SeqID].AnimSequence)
        {
            length += animation[anim].length;
        }
        return length;
    }
    
    /// <summary>
    /// Starts a clip on a layer with Unity's speed at 0 and a clamped wrap mode, so the
    /// controller's time alone decides the pose.
    /// </summary>
    private void SetCurrentAnimation(int LayerNum, string anim, float crossFade, UnityEngine.PlayMode playmode = PlayMode.StopSameLayer)
    {
        if(animation[anim] == null)
        {
            Debug.LogWarning("Cannot Set Current Animation: " + anim + " does not exist!");
            return;
        }

        // Outside a tick, a layer-0 change with offsets on is stored and replayed at the start of
        // the next AnimationUpdate. Only one change is kept, so a second call before that tick
        // replaces the first.
        if(ApplyBip01Offsets && LayerNum == 0 && m_bInAnimationUpdate == false)
        {
            m_QueuedSetAnim.LayerNum = LayerNum;
            m_QueuedSetAnim.anim = anim;
            m_QueuedSetAnim.crossFade = crossFade;
            m_QueuedSetAnim.playmode = playmode;
            
            m_bSetAnimQueued = true;
            return;
        }
        
        if(LayerNum == 0)
        {
            CurrentLayer0Anim = anim;
            CurrentLayer0AnimLength = animation[anim].length;
            if(ApplyBip01Offsets || ApplyBip01Rotations)
            {
                // When a layer-0 clip is interrupted partway, the root motion covered so far is
                // moved onto the transform. This must run before the clip name below is replaced,
                // because ApplyInteruptOffset reads the old clip's name, time and length.
                if(m_fCurrentAnimationTimes[0] > 0.0f && m_fCurrentAnimationTimes[0] < m_fCurrentAnimationLengths[0])
                {
                    ApplyInteruptOffset();
                }
            }

        }
        m_sCurrentAnimation[LayerNum] = anim;
        animation[anim].layer = LayerNum;
        
        // Crossfade is dropped on layer 0 when root offsets are on, so the new clip's pose appears
        // at once, together with the transform shift from ApplyStartOffset.
        if(LayerNum == 0 && ApplyBip01Offsets)
        {
            crossFade = 0.0f;
        }
        // CrossFadeQueued with QueueMode.PlayNow returns the state for the new clip, which is kept
        // per layer.
        m_asCurrentAnimationStates[LayerNum] = animation.CrossFadeQueued(anim,crossFade,QueueMode.PlayNow,playmode);
        m_asCurrentAnimationStates[LayerNum].speed = 0.0f;
        m_asCurrentAnimationStates[LayerNum].wrapMode = WrapMode.ClampForever;
        m_fCurrentAnimationLengths[LayerNum] = animation[anim].length;
        // Forward play starts at 0 and backward play at the clip's length.
        m_fCurrentAnimationTimes[LayerNum] = m_asCurrentAnimationStates[LayerNum].time = m_fCurrentAnimationSpeeds[LayerNum] >= 0.0f ? 0.0f : m_fCurrentAnimationLengths[LayerNum];
        // The start offset runs after the name, length and time are set for the new clip, since
        // ApplyStartOffset reads the layer's current clip name.
        if(LayerNum == 0)
        {
            ApplyStartOffset();
        }
        
        m_bHasAnimation[LayerNum] = true;
        m_bUsingFallback = false;
        m_bHasCallback[LayerNum] = m_AnimationCallbacks.ContainsKey(anim);
    }
    
    /// <summary>
    /// Dequeues the next sequence and starts its first clip with the queued crossfade. Unknown or
    /// empty sequences are skipped with a warning until a playable one turns up. If none does,
    /// layer 0 falls back to the default and other layers are reset; with an empty queue the layer
    /// simply goes idle.
    /// </summary>
    private void StartNextSequence(int LayerNum)
    {
        if(m_qAnimationSequenceQueue[LayerNum].Count > 0)
        {
            QUEUEDSEQUENCE qsID = m_qAnimationSequenceQueue[LayerNum].Dequeue();
            m_iCurrentAnimationSequence[LayerNum] = qsID.SeqID;
            m_fCurrentAnimationCrossFade[LayerNum] = qsID.CrossFade;
            // The index is set to 0 before the validity check and stays 0 on the skipping path.
            m_iCurrentSequenceIndex[LayerNum] = 0;
            if(m_AnimationSequences.ContainsKey(qsID.SeqID) && m_AnimationSequences[qsID.SeqID].AnimSequence.Length > 0)
            {
                SetCurrentAnimation(LayerNum,m_AnimationSequences[qsID.SeqID].AnimSequence[0],qsID.CrossFade);
            }
            else
            {
                bool qsIDExists;
                bool qsIDIsNotEmpty;
                // Each pass warns about the current entry. The loop breaks when the queue is
                // empty, which leaves an unplayable entry in qsID, so the check below fails.
                do
                {
                    qsIDExists = m_AnimationSequences.ContainsKey(qsID.SeqID);
                    qsIDIsNotEmpty = qsIDExists && (m_AnimationSequences[qsID.SeqID].AnimSequence.Length > 0);
                    
                    Debug.LogWarning(name + " is skipping " + (qsIDExists ? string.Empty : "unknown ") + "animation sequence " + qsID.SeqID + (qsIDIsNotEmpty ? string.Empty : " that has no animations"));
                    if(m_qAnimationSequenceQueue[LayerNum].Count <= 0)
                    {
                        break;
                    }
                    qsID = m_qAnimationSequenceQueue[LayerNum].Dequeue();
                }
                while(!m_AnimationSequences.ContainsKey(qsID.SeqID) || (m_AnimationSequences[qsID.SeqID].AnimSequence.Length <= 0));   //that way we skip them all until we find one that shouldn't be skipped
                
                if(m_AnimationSequences.ContainsKey(qsID.SeqID) && m_AnimationSequences[qsID.SeqID].AnimSequence.Length > 0)
                {
                    m_iCurrentAnimationSequence[LayerNum] = qsID.SeqID;
                    m_fCurrentAnimationCrossFade[LayerNum] = qsID.CrossFade;
                    SetCurrentAnimation(LayerNum,m_AnimationSequences[qsID.SeqID].AnimSequence[0],qsID.CrossFade);
                }
                else
                {
                    // The fallback applies only to layer 0; other layers are cleared.
                    if(LayerNum == 0)
                    {
                        SetFallbackAnimation();
                    }
                    else
                    {
                        //reset the variables, kill the layer
                        m_qAnimationSequenceQueue[LayerNum].Clear();
                        m_bHasAnimation[LayerNum] = false;
                        m_bHasCallback[LayerNum] = false;
                        m_iCurrentAnimationSequence[LayerNum] = -1;
                        m_iCurrentSequenceIndex[LayerNum] = -1;
                        m_sCurrentAnimation[LayerNum] = string.Empty;
                        m_asCurrentAnimationStates[LayerNum] = null;
                    }
                }
            }
        }
        else
        {
            //we should have a fallback, but if we don't just let it stop
            m_bHasAnimation[LayerNum] = false;
            // The sequence ID and index are kept, so IsPlaying by ID still reports the last
            // sequence.
            m_bHasCallback[LayerNum] = false;
            //reset the variables, only need to reset those that could put us back into an animation
            m_sCurrentAnimation[LayerNum] = string.Empty;
        }
    }
    
    /// <summary>
    /// Layer-0 fallback. If DefaultSequence is registered, it plays at once at DefaultSpeed without
    /// forwarding to CopyCat, which runs its own fallback from the copied DefaultSequence.
    /// Otherwise all animation stops and the root's x/z position and rotation are reset where those
    /// features are on. Either way m_bUsingFallback ends true, so HasEmptyQueue can report the idle
    /// state.
    /// </summary>
    private void SetFallbackAnimation()
    {
        if(m_iWorkingLayer != 0)
            throw new System.Exception("Cannot Set Fallback for any layer but layer 0!");
        
        if(m_AnimationSequences.ContainsKey(DefaultSequence))
        {
            iCopyCatEnable--;
            PlayNow_EmptyQueue(0,0.0f,DefaultSequence);
            // The speed is set after the call, so the first clip's start time and start offset
            // used whatever speed layer 0 had before.
            m_fCurrentAnimationSpeeds[0] = DefaultSpeed;
            iCopyCatEnable++;
        }
        else
        {
            //no fallback! nothing will work any more
            animation.Stop();
            if(ApplyBip01Offsets)
            {
                // The root's y position is kept.
                m_AnimRootTransform.localPosition = new Vector3(0.0f,m_AnimRootTransform.localPosition.y,0.0f);
            }
            if(ApplyBip01Rotations)
            {
                m_AnimRootTransform.localRotation = Quaternion.identity;
            }
            m_iCurrentAnimationSequence[0]  = -1;
        }
        m_bUsingFallback = true;
    }
    
    /// <summary>
    /// Scratch value shared by the three offset methods.
    /// </summary>
    Vector3 OffsetVal;
    /// <summary>
    /// At a layer-0 clip start, removes the clip's starting root pose from the transform, so the
    /// object does not jump when the root bone takes that pose. Forward play uses the start values
    /// and backward play the end values; a speed of exactly 0 applies nothing.
    /// </summary>
    private void ApplyStartOffset()
    {
        if(m_iWorkingLayer != 0)
            throw new System.Exception("Cannot Apply Offset for any layer but layer 0!");
        
        if(m_fCurrentAnimationSpeeds[0] > 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_AnimationStartOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationStartOffsets[m_sCurrentAnimation[0]];
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    // The local offset is rotated by the object's world rotation. Example: a start
                    // offset of (0.5,0,0) with identity rotation, a scale of 2 and
                    // ApplyTransformScaleToOffset on lowers localPosition.x by 1.0.
                    transform.localPosition -= (transform.rotation*OffsetVal);
                }
            }
        
            if(ApplyBip01Rotations)
            {
                if(m_AnimationStartRotations.ContainsKey(m_sCurrentAnimation[0]))
                {
                    // The inverse of the start rotation is pre-multiplied onto the destination's
                    // local rotation.
                    m_OffsetRotDestTransform.localRotation = Quaternion.Inverse(m_AnimationStartRotations[m_sCurrentAnimation[0]])*m_OffsetRotDestTransform.localRotation;
                }
            }
        }
        else if(m_fCurrentAnimationSpeeds[0] < 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_AnimationEndOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationEndOffsets[m_sCurrentAnimation[0]];
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    transform.localPosition -= (transform.rotation*OffsetVal);
                }
            }
            
            if(ApplyBip01Rotations)
            {
                if(m_AnimationEndRotations.ContainsKey(m_sCurrentAnimation[0]))
                {
                    m_OffsetRotDestTransform.localRotation = Quaternion.Inverse(m_AnimationEndRotations[m_sCurrentAnimation[0]])*m_OffsetRotDestTransform.localRotation;
                }
            }
        }
    }
    
    /// <summary>
    /// At a layer-0 clip end, adds the clip's final root pose to the transform, as the counterpart
    /// of ApplyStartOffset. Example: for a forward clip whose x offset is 0 at the start and 1.5 at
    /// the end, the transform moves by 0 at the start and by +1.5 at the end, so one full play
    /// moves the object 1.5.
    /// </summary>
    private void ApplyEndOffset()
    {
        if(m_iWorkingLayer != 0)
            throw new System.Exception("Cannot Apply Offset for any layer but layer 0!");

        if(m_fCurrentAnimationSpeeds[0] > 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_AnimationEndOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationEndOffsets[m_sCurrentAnimation[0]];
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    transform.localPosition += (transform.rotation*OffsetVal);
                }
            }
            
            if(ApplyBip01Rotations)
            {
                if(m_AnimationEndRotations.ContainsKey(m_sCurrentAnimation[0]))
                {
                    m_OffsetRotDestTransform.localRotation = m_AnimationEndRotations[m_sCurrentAnimation[0]]*m_OffsetRotDestTransform.localRotation;
                }
            }
        }
        else if(m_fCurrentAnimationSpeeds[0] < 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_AnimationStartOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationStartOffsets[m_sCurrentAnimation[0]];
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    transform.localPosition += (transform.rotation*OffsetVal);
                }
            }
            
            if(ApplyBip01Rotations)
            {
                if(m_AnimationStartRotations.ContainsKey(m_sCurrentAnimation[0]))
                {
                    m_OffsetRotDestTransform.localRotation = m_AnimationStartRotations[m_sCurrentAnimation[0]]*m_OffsetRotDestTransform.localRotation;
                }
            }
        }
    }
    
    /// <summary>
    /// When a layer-0 clip is interrupted partway, adds the root offset reached so far, estimated
    /// by linear interpolation between the start and end offsets rather than read from the curves.
    /// Example: start (0,0,0), end (2,0,0) and time 0.25 of length 1.0 add 0.5 along x. Backward
    /// play at the same time gives 2 + (0 − 2) × 0.75 = 0.5 as well.
    /// </summary>
    private void ApplyInteruptOffset() 
    {
        if(m_iWorkingLayer != 0)
            throw new System.Exception("Cannot Apply Offset for any layer but layer 0!");

        if(m_fCurrentAnimationSpeeds[0] > 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_bHasAnimation[0] && m_AnimationStartOffsets.ContainsKey(m_sCurrentAnimation[0]) && m_AnimationEndOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationStartOffsets[m_sCurrentAnimation[0]]+((m_AnimationEndOffsets[m_sCurrentAnimation[0]]-m_AnimationStartOffsets[m_sCurrentAnimation[0]])*(m_fCurrentAnimationTimes[0]/m_fCurrentAnimationLengths[0]));
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    transform.localPosition += (transform.rotation*OffsetVal);
                }
            }
        }
        else if(m_fCurrentAnimationSpeeds[0] < 0.0f)
        {
            if(ApplyBip01Offsets)
            {
                if(m_bHasAnimation[0] && m_AnimationStartOffsets.ContainsKey(m_sCurrentAnimation[0]) && m_AnimationEndOffsets.ContainsKey(m_sCurrentAnimation[0]))
                {
                    OffsetVal = m_AnimationEndOffsets[m_sCurrentAnimation[0]]+((m_AnimationStartOffsets[m_sCurrentAnimation[0]]-m_AnimationEndOffsets[m_sCurrentAnimation[0]])*(1.0f-(m_fCurrentAnimationTimes[0]/m_fCurrentAnimationLengths[0])));
                    if(ApplyTransformScaleToOffset)
                    {
                        OffsetVal.x *= transform.localScale.x;
                        OffsetVal.y *= transform.localScale.y;
                        OffsetVal.z *= transform.localScale.z;
                    }
                    transform.localPosition += (transform.rotation*OffsetVal);
                }
            }
        }
        
        
        // The rotation is sampled from the clip's curves at the AnimationState's time, whatever
        // the direction of play.
        if(ApplyBip01Rotations)
        {
            if(m_Bip01PositionCurvesLookup.ContainsKey(m_sCurrentAnimation[0]))
            {
                TRANSFORMANIMATIONCURVES tac = m_Bip01PositionCurvesLookup[m_sCurrentAnimation[0]];
                Quaternion tempRot = Quaternion.identity;
                float timeval = m_asCurrentAnimationStates[0].time;
                
                tempRot.x = tac.LocalRotation_x.Evaluate(timeval);
                tempRot.y = tac.LocalRotation_y.Evaluate(timeval);
                tempRot.z = tac.LocalRotation_z.Evaluate(timeval);
                tempRot.w = tac.LocalRotation_w.Evaluate(timeval);
                
                m_OffsetRotDestTransform.localRotation = tempRot*m_OffsetRotDestTransform.localRotation;
            }
        }

    }
    
    /// <summary>
    /// Inspector-driven queue requests for layer 0, each consumed once by Update.
    /// </summary>
    public int[] QueueToAdd;
    public bool QueueListAtEnd;
    public bool QueueListInterrupt;
    
    
    /// <summary>
    /// Single pending slot for a deferred layer-0 clip change.
    /// </summary>
    private struct QueuedSetAnimation
    {
        public int LayerNum;
        public string anim;
        public float crossFade;
        public UnityEngine.PlayMode playmode;
    }; QueuedSetAnimation m_QueuedSetAnim;
    /// <summary>
    /// Set while m_QueuedSetAnim holds a change; AnimationUpdate applies that change only while
    /// ApplyBip01Offsets is true.
    /// </summary>
    private bool m_bSetAnimQueued = false;
    
    /// <summary>
    /// Layer-0 clip name and length, recorded by SetCurrentAnimation.
    /// </summary>
    public string CurrentLayer0Anim;
    public float CurrentLayer0AnimTime;
    public float CurrentLayer0AnimLength;
    public int[] CurrentLayer0AnimQueue;
}
