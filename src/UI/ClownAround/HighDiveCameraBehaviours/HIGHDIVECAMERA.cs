/*
 * Abstract base for dive camera behaviours, with select, deselect and update hooks.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class HIGHDIVECAMERA : MonoBehaviour {

    public abstract void OnUpdate();
    public abstract void OnDeSelected();
    public abstract void OnSelected();
};
