using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Calls what the scene wires to a press and a release of its object, as an EventTrigger does.
    /// </summary>
    public class PressHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent Down = new UnityEvent();
        public UnityEvent Up = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            Down.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Up.Invoke();
        }
    }
}
