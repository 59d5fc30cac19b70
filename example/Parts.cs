/*
 * Builds in code the objects a scene would hold, each with its components, and sets their
 * references by hand. Make creates a GameObject and parents it under a transform, keeping its
 * local values; every other builder goes through it. Ui puts RectTransform ahead of the caller's
 * components, and the control builders call Ui before configuring the control. Sprite and Material
 * return blank assets that carry only a name. Set writes private instance fields through
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Bratenor.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Makes the objects a scene file would hold; art is a blank placeholder named after its use.
    /// </summary>
    static class Parts
    {
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var gameObject = new GameObject(name, components);
            // Passing false keeps the new object's local position, rotation and scale as they were
            // instead of changing them to hold its world pose. A null parent leaves the object at
            // the scene root.
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        public static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
        {
            var gameObject = Make(name, parent, components);
            // This is set after parenting, so the position is relative to the parent. Under a null
            // parent it is a world position.
            gameObject.transform.localPosition = localPosition;
            return gameObject;
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Make(name, parent, typeof(T)).GetComponent<T>();
        }

        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            // RectTransform is listed first, ahead of the caller's types, so the object has a rect
            // transform before its UI components are added.
            return Make(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        }

        public static Canvas Canvas(string name)
        {
            var canvas = Ui(name, null, typeof(Canvas));
            // Integer division centres the canvas: a 1920×1080 screen gives (960, 540), and an odd
            // width such as 1921 also gives 960.
            canvas.transform.position = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
            return canvas.GetComponent<Canvas>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Picture(string name, Transform parent, Sprite sprite = null)
        {
            var image = Ui(name, parent, typeof(Image)).GetComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick = null)
        {
            var button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            // The Image added with the button becomes the graphic the button tints as its state
            // changes.
            button.targetGraphic = button.GetComponent<Image>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// A toggle that starts on, showing the sprite given.
        /// </summary>
        public static Toggle Toggle(string name, Transform parent, Sprite on, UnityAction onChanged)
        {
            var toggle = Ui(name, parent, typeof(Toggle)).GetComponent<Toggle>();
            // The child "Background" picture shows the given sprite and is the graphic the toggle
            // tints.
            toggle.targetGraphic = Picture("Background", toggle.transform, on);
            // isOn is set before the listener is added, so this starting value does not call
            // onChanged.
            toggle.isOn = true;
            // The new bool is dropped, because onChanged takes no argument.
            toggle.onValueChanged.AddListener(value => onChanged());
            return toggle;
        }

        /// <summary>
        /// A screen starts hidden; UIManager shows it.
        /// </summary>
        public static T Screen<T>(UIName screenName, UIScreen.UIType type, Transform canvas) where T : UIScreen
        {
            // The object takes the enum member's text as its name, so UIName.Shop_Panel gives
            // "Shop_Panel".
            var screen = Ui(screenName.ToString(), canvas, typeof(T)).GetComponent<T>();
            screen.screenName = screenName;
            screen.type = type;
            screen.gameObject.SetActive(false);
            return screen;
        }

        public static Sprite Sprite(string name)
        {
            // The sprite has no texture or rect, only its name.
            return new Sprite { name = name };
        }

        public static Material Material(string name)
        {
            // Shader.Find needs "Standard" to be available, and Launcher.Start registers it before
            // any scene is built.
            return new Material(Shader.Find("Standard")) { name = name };
        }

        /// <summary>
        /// Sets a private [SerializeField] field, as the inspector does.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            // Only instance fields declared on the runtime type are searched. A private field of a
            // base class is not found, and a missing field makes GetField return null, so SetValue
            // then throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
