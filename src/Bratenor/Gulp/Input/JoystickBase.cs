/*
 * A base for on-screen joysticks. UI pointer events from the EventSystem reach the abstract
 * handlers, which set InputVector, and HorizontalAxis and VerticalAxis expose its x and y. Awake
 * calls Init so subclasses can set up before any input arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bratenor.Gulp.Input
{
    public abstract class JoystickBase : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        #region Protected Members
        protected Vector2 InputVector = Vector2.zero;

        #endregion

        #region Public Properties

        public float HorizontalAxis
        {
            get { return InputVector.x; }
        }
        public float VerticalAxis
        {
            get { return InputVector.y; }
        }
        #endregion

        #region Unity Methods
        void Awake()
        {
            Init();
        }
        #endregion

        #region Public Methods

        protected abstract void Init();

        public abstract void OnPointerDown(PointerEventData eventData);

        public abstract void OnPointerUp(PointerEventData eventData);

        public abstract void OnDrag(PointerEventData eventData);

        #endregion
    }
}
