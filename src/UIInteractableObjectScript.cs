/*
 * Keeps an Inspector-editable list of entries. Each entry pairs a GameObject with an interface
 * input and says whether that input selects or clicks it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UIInteractableObjectScript : MonoBehaviour {

    [SerializeField]
    private List<InteractableUIObject> _linkedIUIOList;

    private GameManagerScript _gameManager;

    public List<InteractableUIObject> LinkedIUIOList
    {
        get { return this._linkedIUIOList; }
        set { this._linkedIUIOList = value; }
    }


}


[Serializable]
public class InteractableUIObject
{
    /// <summary>
    /// Tells whether the linked input selects the GameObject or clicks it.
    /// </summary>
    public enum UIInputInteractionType
    {
        SELECT, CLICK
    }

    public UIInputInteractionType LinkedMII;
    public InterfaceManagerScript.UIInputs LinkedInput;

    public GameObject LinkedGO;

}
