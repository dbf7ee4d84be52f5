/*
 * Holds serializable trick data and a listener that records completed gesture IDs in arrival
 * order. Detectors call OnGestureComplete, which appends to CompletedGestures. Callers then query
 * it with Find, MultiFind, OrderedFind or Count, and remove entries with Purge, PurgeType, or the
 * destructive PurgeFind and CountPurge.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TRICK_DETAIL
{
    public int StuntType;
    public TRICKGESTURE RequiredMovement;
    public int ScoreOnSuccess;
}

[Serializable]
public class TRICK_LIST
{
    public TRICK_DETAIL[] Details = new TRICK_DETAIL[0];
}

[Serializable]
public class SIMPLEIDLISTENER : GESTURELISTENER
{
    public int LastCompleted;
    public Queue<int> CompletedGestures = new Queue<int>();

    public void Purge()
    {
        CompletedGestures.Clear();
    }

    public bool PurgeFind(int ID)
    {
        bool found = Find(ID);
        Purge();
        return found;
    }

    /// <summary>
    /// True only if every ID occurs somewhere in the queue, in any order; an empty argument list
    /// returns true.
    /// </summary>
    public bool MultiFind(params int[] IDs)
    {
         for(int i = 0; i < IDs.Length; i++)
         {
             if(!Find(IDs[i]))
                 return false;
         }
        return true;
    }
    /// <summary>
    /// TriggersDown is ignored. Repeats are kept, so the queue can hold the same ID many times.
    /// </summary>
    override public void OnGestureComplete(int ID, bool TriggersDown = false)
    {
        CompletedGestures.Enqueue(ID);
        LastCompleted = ID;
    }

    public bool Find(int ID)
    {
        foreach (int gesture in CompletedGestures)
        {
            if (gesture == ID)
                return true;
        }
        return false;
    }

    public int Count(int ID)
    {
        int count = 0;
        int[] array = CompletedGestures.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            if(array[i] == ID) 
                count++; 
        }
        return count;
    }

    public int CountPurge(int ID)
    {
        int count = 0;
        int safety = 0;
        // Empties the queue while counting matches; the safety counter stops it after 1001
        // dequeues.
        while(CompletedGestures.Count > 0)
        {
            if(CompletedGestures.Dequeue() == ID)
                count++;
            safety++;
            if(safety > 1000)
                break;
        }
        return count;
    }

    /// <summary>
    /// Tests whether the IDs appear as an in-order subsequence, with other entries allowed between
    /// them: with [3,5,3,7], (3,7) is true and (7,3) false; no IDs gives true.
    /// </summary>
    public bool OrderedFind(params int[] IDs)
    {
        int[] array = CompletedGestures.ToArray();
        int IDsfound = 0;
        for (int i = 0; IDsfound < IDs.Length && i < array.Length;i++ )
        {
            if (array[i] == IDs[IDsfound])
                IDsfound++;
        }
        return IDsfound >= IDs.Length;
    }


    public void PurgeType(params int[] IDs)
    {
        foreach (int gesture in IDs)
        {
            PurgeTypeID(gesture);
        }
    }

    /// <summary>
    /// Rebuilds the queue without ID, keeping the other entries in their original order.
    /// </summary>
    private void PurgeTypeID (int ID)
    {
        int[] remainder = CompletedGestures.ToArray();
        CompletedGestures.Clear();
        foreach (int gesture in remainder)
        {
            if (gesture != ID)
            {
                CompletedGestures.Enqueue(gesture);
            }
        }
    }
}
