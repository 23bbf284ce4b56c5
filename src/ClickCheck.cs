/*
 * Logs an error-level message containing the object's name each time the event system reports a
 * pointer click on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickCheck : MonoBehaviour, IPointerClickHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("Click" + name);
    }
}
