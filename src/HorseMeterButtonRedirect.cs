/*
 * Forwards plus-button clicks to the parent's PlusButtonOnClick by SendMessage.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class HorseMeterButtonRedirect : MonoBehaviour 
{
    public virtual void PlusButtonOnClick()
    {
        transform.parent.SendMessage("PlusButtonOnClick");
    }
}
