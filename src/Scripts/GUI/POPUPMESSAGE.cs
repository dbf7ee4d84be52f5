/*
 * Queues unlock popups and shows them one at a time. Each AddMessage overload builds its popup
 * object at once under the GUI camera and enqueues it. Update animates the head message in and
 * ages it each frame. Once its time runs out or its object is gone, Update animates it out and
 * dequeues it, and OnTap lets a tap end the current message early.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class POPUPMESSAGE : MonoBehaviour 
{	
    public static void AddMessage( string title, string message, GAMETYPE gt, DIFFICULTY diff, float time=2.0f)
    {
        MESSAGE newMsg = new MESSAGE();
        newMsg.Title = title;
        newMsg.Message = message;
        // Display time is held to 2 to 10 seconds: 4 stays 4, 1 becomes 2 and 15 becomes 10.
        newMsg.Time = Mathf.Clamp(time, 2.0f, 10.0f);
        newMsg.Age = 0.0f;
        MakePrefab( ref newMsg);
        newMsg.MessageObject.GetComponent<UNLOCKPOPUP>().SetupMessage( gt, diff, title, message);
        newMsg.AnimatedIn = false;
        m_MessageQueue.Enqueue( newMsg);
	}

    public static void AddMessage( string title, string message, GAMETYPE gt, DIFFICULTY diff, int lvl, float time=2.0f)
    {
        MESSAGE newMsg = new MESSAGE();
        newMsg.Title = title;
        newMsg.Message = message;
        newMsg.Time = Mathf.Clamp(time, 2.0f, 10.0f);
        newMsg.Age = 0.0f;
        MakePrefab( ref newMsg);
        newMsg.MessageObject.GetComponent<UNLOCKPOPUP>().SetupMessage( gt, diff, lvl, title, message);
        newMsg.AnimatedIn = false;
        m_MessageQueue.Enqueue( newMsg);
    }

    public static void AddMessage( string title, string message, ACHIEVEMENTTYPE achvmnt, float time=2.0f)
    {
        MESSAGE newMsg = new MESSAGE();
        newMsg.Title = title;
        newMsg.Message = message;
        newMsg.Time = Mathf.Clamp(time, 2.0f, 10.0f);
        newMsg.Age = 0.0f;
        MakePrefab( ref newMsg);
        newMsg.MessageObject.GetComponent<UNLOCKPOPUP>().SetupMessage( achvmnt, title, message);
        newMsg.AnimatedIn = false;
        m_MessageQueue.Enqueue( newMsg);
    }

    private static void MakePrefab( ref MESSAGE msg)
    {
        msg.MessageObject = (GameObject)Instantiate( PERSISTANTCONTROL.sm_PopupMessagePrefab);
        msg.MessageObject.transform.parent = FRONTENDCONTROLLER.GUICamera.transform;
        msg.MessageObject.transform.localRotation = Quaternion.identity;
        msg.MessageObject.transform.localPosition = Vector3.zero;
        // The instantiated root stays parented to the camera, while MessageObject now points at
        // its first child, which carries UNLOCKPOPUP.
        msg.MessageObject = msg.MessageObject.transform.GetChild(0).gameObject;
    }

    public static bool OnTap()
    {
        // This acts only outside gameplay and only while the head message still has time left.
        // Setting Age to Time sends the next Update down the animate-out path, and returning true
        // tells the caller the tap was used.
        if( !PERSISTANTCONTROL.m_InGameNow && m_MessageQueue.Count>0)
        {
            MESSAGE popMsg = m_MessageQueue.Peek();
            if( popMsg.Age<popMsg.Time)
            {
                popMsg.Age = popMsg.Time;
                return true;
            }
        }
        return false;
    }

    void Start () 
    {
	}
	
	void Update () 
	{
	if( m_MessageQueue.Count>0)
	    {
	        // MESSAGE is a class, so changes made to the peeked entry persist in the queue.
	        MESSAGE popMsg = m_MessageQueue.Peek();
	        if( popMsg.MessageObject && popMsg.Age < popMsg.Time)
	        {
	            if( !popMsg.AnimatedIn)
	            {
	                popMsg.MessageObject.GetComponent<UNLOCKPOPUP>().AnimateIn();
	                popMsg.AnimatedIn = true;
	            }
	        }
	        else
	        {
				if( popMsg.MessageObject)
					popMsg.MessageObject.GetComponent<UNLOCKPOPUP>().AnimateOut();
	            m_MessageQueue.Dequeue();
	        }
	        // Age grows only after the animate-in has started, so queued messages wait at Age 0
	        // until they reach the head.
	        if( popMsg.AnimatedIn)
	            popMsg.Age += Time.deltaTime;
	    }	
	
	}

    private class MESSAGE
    {
        public float Age;
        public GameObject MessageObject;
        public bool AnimatedIn;

        public string Title="Game Message.";
        public string Message="Game Message.";
        public float Time=2.0f;
    }
    private static Queue<MESSAGE> m_MessageQueue = new Queue<MESSAGE>();
}
