/*
 * Base contract for front-end states driven by FRONTENDCONTROLLER. Start runs once at setup, Begin
 * on entry and End on exit, and Update each frame to return the requested next state. Input
 * handlers and the query methods default to doing nothing or to fixed answers.
 */
using UnityEngine;

public abstract class MENUSTATE
{
  public virtual void Start() {}
  public virtual void Begin() {}
  
  // returns the next requested state
  public abstract FRONTENDCONTROLLER.MenuState Update();
  
  public virtual void End() {}
  
  public virtual void OnTap(Vector2 pos) {}
  
  public virtual void OnHoldStart(int ID, Vector2 pos) {}
  public virtual void OnHoldEnd(int ID, Vector2 pos) {}
  
  public virtual void OnDragStart(int ID, Vector2 pos) {}
  public virtual void OnDragContinue(int ID, Vector2 pos) {}
  public virtual void OnDragEnd(int ID, Vector2 pos) {}
  
  public abstract string GetName();
  
  public virtual PERFORMERTYPE GetPerformerType() { return PERFORMERTYPE.NONE; }
  public virtual bool HasReticule() { return true; }
  public virtual bool HasPrevious() { return false; }
  /// <summary>
  /// Used only when HasPrevious is true; states that go back somewhere else override this.
  /// </summary>
  public virtual FRONTENDCONTROLLER.MenuState GetPrevious() { return FRONTENDCONTROLLER.MenuState.MAINMENU; }
}
