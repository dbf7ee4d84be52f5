/*
 * Shows short on-screen notices one at a time from a static queue that every instance shares.
 * AddMessage can be called from anywhere: it skips text already waiting or showing, logs it, and
 * enqueues it with its start time unset. Update and OnGUI look only at the head message. Whichever
 * runs first stamps its start time, Update advances its elapsed time, and OnGUI draws it as a
 * fading box, then dequeues it once its time is spent.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GAMEMESSAGE : MonoBehaviour
{
    private GUIStyle m_GuiStyle = new GUIStyle (); // create a guiStyle in here to save recreating the same style each frame
    private Color col = new Color();
    private Rect rect = new Rect ();





    /// <summary>
    /// One queued notice. AlphaCount holds the seconds elapsed since Created, and OnGUI derives the
    /// alpha from it.
    /// </summary>
    private class MESSAGE
    {
        public float Created; // record the time the message was added for countUp/Down time
        public float AlphaCount = 0;
        public string Text = "Game Message.";
        public TextAnchor Anchor = TextAnchor.UpperCenter;
        public int Width = 500;
        public int Height = 30;
        public float Time = 2.0f;               // how long is this message on the screen for?
    }

    private static Queue<MESSAGE> m_MessageQueue = new Queue<MESSAGE>();
    public static void AddMessage(string text, int width = 500, int height = 30, TextAnchor ScreenAnchor = TextAnchor.UpperCenter,float time = 2.0f)
    {

        // Duplicates are checked only against texts still queued, including the one on screen.
        // Once a text is dequeued, it can be added again.
        foreach (MESSAGE m in m_MessageQueue)
        {
            if(m.Text == text)
                return;
        }
        PERSISTANTCONTROL.AndroidDebugLog("GAMEMESSAGE: " + text);

        MESSAGE newMessage = new MESSAGE();
        // -1 marks the start time as unset. It is stamped when the message reaches the head, so
        // time spent waiting doesn't shorten its display.
        newMessage.Created = -1;
        newMessage.AlphaCount = 0;
        newMessage.Text = text;
        newMessage.Anchor = ScreenAnchor;
        newMessage.Width = width;
        newMessage.Height = height;
        // Display time is forced into 2–10 seconds, e.g. 0.5 becomes 2 and 30 becomes 10.
        newMessage.Time = Mathf.Clamp(time, 2.0f, 10.0f);

        m_MessageQueue.Enqueue(newMessage);
    }


    void Start()
    {
    
    }



    void Update()
    {
        // Only the head ages. realtimeSinceStartup ignores timeScale, so messages still expire
        // while the game is paused.
        if (m_MessageQueue.Count > 0)
        {
            MESSAGE m = m_MessageQueue.Peek();           
            if(m.Created < 0)    // set initial msg time
                m.Created = Time.realtimeSinceStartup;
            m.AlphaCount = Time.realtimeSinceStartup - m.Created;
        }

    
    }




    void OnGUI()
    {



        if (m_MessageQueue.Count > 0)
        {


            m_GuiStyle.normal.background = GUI.skin.button.normal.background;
            m_GuiStyle.fontSize = 0;
            m_GuiStyle.font = GUI.skin.button.font;
            m_GuiStyle.normal.textColor = Color.white;
            m_GuiStyle.border = GUI.skin.button.border;
            m_GuiStyle.alignment = TextAnchor.MiddleCenter;


            MESSAGE m = m_MessageQueue.Peek();
            // Covers OnGUI running before Update has seen a newly queued head.
            if (m.Created < 0)       // set initial msg time
            {
                m.Created = Time.realtimeSinceStartup;
                m.AlphaCount = 0f;
            }
                
            
            // Once elapsed time reaches Time, the next GUI pass dequeues the message, and the
            // following one appears a pass later.
            if (m.AlphaCount < m.Time)
            {
                // GUI.Box draws with GUI.skin.box, so the shared style is installed there first.
                GUI.skin.box = m_GuiStyle;
                col.r = col.g = col.b = 1f;
                // Alpha stays 1 until the last second, then falls as the square of the time left:
                // with Time 2 and 1.5 seconds elapsed, 0.5 remains and alpha is 0.25.
                float alpha = Mathf.Clamp01(m.Time - m.AlphaCount);
                col.a = Mathf.Clamp01(alpha * alpha);
                GUI.color = col;

                float x, y;
                float width, height;
                float offsetX, offsetY;

                // The same anchor is applied to the screen size here and to the box size below;
                // the box is placed at the first result minus the second.
                MYMATH.GetAnchorOffset(Screen.width, Screen.height, m.Anchor, out x, out y);

                width = (float)m.Width;
                rect.width = width;


                height = (float)m.Height;
                rect.height = height;

                MYMATH.GetAnchorOffset(width, height, m.Anchor, out offsetX, out offsetY);
                rect.x = x - offsetX;
                rect.y = y - offsetY;

                GUI.Box(rect, m.Text);
            }
            else
            {
                m_MessageQueue.Dequeue();
            }
        }
    }
}
