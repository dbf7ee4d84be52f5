/*
 * Lets the user drag a list root along one axis between two marker transforms, with flick momentum
 * and clamping at both ends. DragStart hit-tests the touch against the scroll area colliders,
 * builds a world plane through the lowest marker and records where along the axis the finger
 * grabbed. DragContinue and DragEnd project later touches onto that plane to get a wanted root
 * position. FixedUpdate turns the spacing between drag calls into a velocity, keeps applying a
 * decaying copy of it after release, clamps so the first and last items stay within the markers,
 * and eases the root toward the result.
 */
using UnityEngine;



public class SCROLLMENU : MonoBehaviour
{
    public Transform ScrollLowestPos;
    public Transform ScrollHighestPos;
    public float fLerpConst = 1;
    public bool bVertical = true;

    public Vector3 LocalScrollAxis;
    public GameObject ScrollRoot;
    public GameObject TopScrollItem;
    public GameObject BottomScrollItem;
    public Collider[] ScrollAreaColliders;

    public bool bIsDragging;
    public bool bAlwayClampFirst;
    public float DraggingOffset;
    public RaycastHit hitInfo = new RaycastHit();
    public Plane WorldScrollPlane;
    public float ScreenHeightLerpRatio = 1;
    public float ScreenHeight;

    public Vector3 DragPosWanted;
    public Vector3 RootToLastPosOffset;
    public Vector3 RootToFirstPosOffset;
    public Vector3 WorldOffset;
    public Vector3 LocalOffset;

    public Vector3 LocalHighPos;
    public Vector3 LocalLowPos;
    public Vector3 LocalTopPos;
    public Vector3 LocalBottomPos;
    public Vector3 LocalScrollerPos;

    public bool CampingTopItem;
    public bool CampingBottomItem;

    public float DragSqrMag;
    public float DragLerp;

    public Vector3 LastDragPos = Vector3.zero;
    public Vector3 DragVelocity = Vector3.zero;
    public Vector3 ApplyDragVelocity = Vector3.zero;
    public float VelocityDamping = 0.9f;
    public bool GotDragCall;
    public bool PrevWasDragging;
    public float TimeBetweenDrags;

    void Start()
    {
        SetLocalPositions();
        // The axis points from the low marker toward the high one; drag projection and both clamps
        // measure positions along it.
        LocalScrollAxis = (LocalHighPos - LocalLowPos).normalized;
        DragPosWanted = LocalScrollerPos;
        bIsDragging = false;
    }

    void SetLocalPositions()
    {
        LocalHighPos = transform.InverseTransformPoint(ScrollHighestPos.transform.position);
        LocalLowPos = transform.InverseTransformPoint(ScrollLowestPos.transform.position);
        LocalScrollerPos = transform.InverseTransformPoint(ScrollRoot.transform.position);
        LocalTopPos = transform.InverseTransformPoint(TopScrollItem.transform.position);
        LocalBottomPos = transform.InverseTransformPoint(BottomScrollItem.transform.position);
        RootToLastPosOffset = LocalBottomPos - LocalScrollerPos;
        RootToFirstPosOffset = LocalTopPos - LocalScrollerPos;
    }

    public bool DragStart(int ID, Vector2 pos)
    {
        // Only one drag runs at a time; any other touch is refused while a drag is active.
        if (bIsDragging) return false;

        ScreenHeight = Screen.height;

        bool Found = false;
        Ray r = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(pos);
        foreach (Collider c in ScrollAreaColliders)
        {
            // Stops at the first collider hit within 100 units; if no collider is hit, the touch
            // does not start a scroll.
            if (c.Raycast(r, out hitInfo, 100))
            {
                Found = true;
                break;
            }
        }

        if (!Found) return false;

        Vector3 PlaneNormal;
        if (bVertical)
        {
            // The normal is perpendicular to both the scroll axis and a fixed axis (left for
            // vertical, up for horizontal), so the plane contains the scroll direction.
            PlaneNormal = Vector3.Cross(Vector3.left, LocalScrollAxis);
        }
        else
        {
            PlaneNormal = Vector3.Cross(Vector3.up, LocalScrollAxis);
        }

        WorldScrollPlane = new Plane(PlaneNormal, ScrollLowestPos.position);

        float enter;
        WorldScrollPlane.Raycast(r, out enter);
        WorldOffset = r.GetPoint(enter);

        SetLocalPositions();
        // Offset from the grab point to the root, reduced below to its component along the axis,
        // so the root keeps the same distance ahead of or behind the finger during the drag.
        LocalOffset = LocalScrollerPos - transform.InverseTransformPoint(WorldOffset);

        DraggingOffset = Vector3.Dot(LocalOffset, LocalScrollAxis);

        // Compares squared spans: if the items span no more than the markers, bAlwayClampFirst
        // makes the low-end clamp also align the top item with the high marker.
        float Bottomdist = (LocalBottomPos - LocalTopPos).sqrMagnitude;
        
        float Topdist = (LocalHighPos - LocalLowPos).sqrMagnitude;

        if(Bottomdist <= Topdist)
            bAlwayClampFirst = true;
        else
            bAlwayClampFirst = false;

        bIsDragging = true;
        // Seeding LastDragPos here makes the first velocity sample start from the grab position
        // rather than from an earlier one.
        LastDragPos = LocalScrollerPos;
        DragPosWanted = LocalScrollerPos;
        return true;
    }

    public bool DragContinue(int ID, Vector2 pos)
    {
        Ray r = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(pos);
        float enter;
        WorldScrollPlane.Raycast(r, out enter);
        WorldOffset = r.GetPoint(enter);
        SetLocalPositions();
        // Projects the touch onto the axis line through the root and then adds the DragStart
        // offset; e.g. grabbing 0.3 below the root and moving the finger 1 unit along the axis
        // asks for the root 1 unit further along.
        LocalOffset = transform.InverseTransformPoint(WorldOffset) - LocalScrollerPos;
        float normdist = Vector3.Dot(LocalOffset, LocalScrollAxis);
        LocalOffset = LocalScrollerPos + LocalScrollAxis * normdist;
        DragPosWanted = LocalOffset + LocalScrollAxis * DraggingOffset;
        GotDragCall = true;
        return true;
    }

    public void DragEnd(int ID, Vector2 pos)
    {
        // The release point counts as a final drag sample before the flag clears, so FixedUpdate
        // still measures the release velocity.
        DragContinue(ID, pos);
        bIsDragging = false;
    }

    void FixedUpdate()
    {
        SetLocalPositions();

        // On the first fixed step after release, the last velocity becomes momentum, unless its
        // squared length is below 0.0001 (0.01 units per step).
        if (PrevWasDragging && !bIsDragging)
        {
            if (DragVelocity.sqrMagnitude >= 0.0001f)
                ApplyDragVelocity = DragVelocity;
        }
        PrevWasDragging = bIsDragging;

        if (GotDragCall)
        {
            // Gives displacement per fixed step, averaged over the time since the previous drag
            // call; e.g. 0.3 units over three 0.02 s steps gives 0.3 / 0.06 × 0.02 = 0.1 per step.
            DragVelocity = ((DragPosWanted - LastDragPos) / TimeBetweenDrags) * Time.fixedDeltaTime;
            LastDragPos = DragPosWanted;
            TimeBetweenDrags = Time.fixedDeltaTime;
            GotDragCall = false;
        }
        else
        {
            TimeBetweenDrags += Time.fixedDeltaTime;
        }

        DragPosWanted += ApplyDragVelocity;
        // With VelocityDamping 0.9, momentum loses 10% per step (e.g. 0.1, 0.09, 0.081) and is
        // zeroed once its squared length reaches float.Epsilon or less.
        ApplyDragVelocity *= VelocityDamping;

        if (ApplyDragVelocity.sqrMagnitude <= float.Epsilon)
            ApplyDragVelocity = Vector3.zero;
    
        Vector3 ClampedPos = DragPosWanted;

        #region ClampScroll

        // Positive means the last item would sit on the high side of the low marker, i.e. the list
        // has scrolled too far toward the high end.
        if (Vector3.Dot(DragPosWanted + RootToLastPosOffset - LocalLowPos, LocalScrollAxis) > 0)  
        {
            if (bAlwayClampFirst)
                ClampedPos = (LocalHighPos - RootToFirstPosOffset);
            else
                ClampedPos = (LocalLowPos - RootToLastPosOffset);

        }

        // True when the first item would sit at or below the high marker. Because this check runs
        // second, aligning the top item to the high marker wins when both limits are crossed.
        if (Vector3.Dot(DragPosWanted + RootToFirstPosOffset - LocalHighPos, LocalScrollAxis) <= 0)
        {
            ClampedPos = (LocalHighPos - RootToFirstPosOffset);
        }

        #endregion ClampScroll

        Vector3 pos;
        if (bIsDragging)
        {
            // While dragging, fLerpConst 1 follows the finger past the limits, 0 holds the clamped
            // position, and values in between allow partial overscroll.
            pos = Vector3.Lerp(ClampedPos, DragPosWanted, fLerpConst);
        }
        else
        {
            pos = ClampedPos;
            DragPosWanted = ClampedPos;
        }

        // Covers 20% of the distance to the target each fixed step, so the root eases in rather
        // than jumping.
        ScrollRoot.transform.position = transform.TransformPoint(Vector3.Lerp(LocalScrollerPos, pos, 0.2f));
    }
}
