/*
 * A floating joystick. Pressing moves the surface to the touch point and records that point as the
 * center, dragging sets InputVector to the unit direction from the center, and releasing sets it
 * to zero. Init turns off multi-touch and hides the surface image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bratenor.Gulp.Input
{
    [RequireComponent(typeof(Image))]
    public class VirtualJoystick : JoystickBase
    {
        #region Public Members
        public Canvas Canvas;
        public RectTransform SurfaceRect;
        #endregion

        #region Private Members
        private Vector2 m_JoystickCenter = Vector2.zero;
        #endregion

        #region Public Methods

        protected override void Init()
        {
            // Turning off multi-touch keeps a second finger from moving the joystick.
            UnityEngine.Input.multiTouchEnabled = false;

            Image joystickImage = SurfaceRect.GetComponent<Image>();

            joystickImage.sprite = null;
            joystickImage.color = new Color(0, 0, 0, 0);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            Vector2 position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, eventData.position, Canvas.worldCamera, out position);
            position -= m_JoystickCenter;
            // Only direction counts: a drag offset of (3, 4) from the center gives (0.6, 0.8) at
            // any distance, and a zero offset gives zero.
            InputVector = position.normalized;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            SurfaceRect.position = eventData.position;
            // The center is stored in canvas local space, the same space OnDrag converts into.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, eventData.position, Canvas.worldCamera, out m_JoystickCenter);

        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            InputVector = Vector2.zero;
        }

        #endregion
    }
}
