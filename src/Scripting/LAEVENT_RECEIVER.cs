using UnityEngine;

/**
 * Abstract class for event listeners
 **/
public abstract class LAEVENT_RECEIVER {

    /**
     * Register to the persistant control object for receiving events
     **/
    public void RegisterEvent() {
        // Pair each call with UnRegisterEvent, which passes this same instance, so a receiver that
        // is never unregistered keeps getting events.
        PERSISTANTCONTROL.AddEventReceiver(this);
    }

    /**
     * Ask to stop receiving events
     **/
    public void UnRegisterEvent() {
        PERSISTANTCONTROL.RemoveEventReceiver(this);
    }

    /**
     * handle a event from the global event channel
     * 
     * @param evnt - An event type
     **/
    public abstract void OnEvent(LAEVENTTYPE evnt, params object[] parameters);
}
