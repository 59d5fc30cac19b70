/*
 * Carries out one typed command line at a time against the running scene and writes any reply to
 * the given writer. Run catches parse errors from Execute, so a bad line only prints a message.
 * Execute splits the line, dispatches on its first word and, for most commands, runs one Engine
 * frame afterwards. Objects are found by exact name through Engine.SceneObjects. The listing
 * commands show and look turn components into text through Describe, Members and Format, and
 * Format recurses into collections.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Bratenor.Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Example
{
    /// <summary>
    /// The typed commands: each one is carried out, then a frame runs (wait and key run their
    /// own time instead).
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Read once, when the class is first used. Integer division rounds an odd size down, so a
        /// screen 1081 pixels wide gives x 540. The down, up and drag commands all press at this
        /// point.
        /// </summary>
        static readonly Vector2 s_ScreenCenter = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);

        /// <summary>
        /// False once the command is quit.
        /// </summary>
        public static bool Run(string line, TextWriter output)
        {
            // Only parse failures are caught: FormatException from float or int parsing,
            // ArgumentException from Enum.Parse on an unknown key name, and OverflowException from
            // int.Parse on an oversized page. Any other exception still reaches the caller.
            try
            {
                return Execute(line, output);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                output.WriteLine("cannot read \"" + line + "\": " + e.Message);
                // A bad line keeps the session going, so it returns true just as a command that
                // worked does.
                return true;
            }
        }

        static bool Execute(string line, TextWriter output)
        {
            // The line splits into at most two pieces: the command word and everything after it.
            // For example, "key Space 0.5" gives "key" and "Space 0.5". A blank line gives no
            // pieces and is ignored without running a frame.
            var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            // name keeps the whole remainder, so click, down, up and look can target names that
            // contain spaces. argument and rest split it once more. Continuing the example,
            // argument is "Space" and rest is "0.5".
            var name = words.Length > 1 ? words[1] : "";
            var parts = name.Split(new[] { ' ' }, 2);
            var argument = parts[0];
            var rest = parts.Length > 1 ? parts[1] : "";
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Engine.Run(Number(argument));
                    return true;
                case "key":
                    // Enum.Parse is case-sensitive here, so "space" fails with an
                    // ArgumentException, which Run reports.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), argument);
                    // The key is pressed before the run and released after it, so it reads as held
                    // for the whole duration.
                    Engine.SetKey(key, true);
                    Engine.Run(Number(rest));
                    Engine.SetKey(key, false);
                    return true;
                case "click":
                    Act(name, output, Click);
                    break;
                case "down":
                    // Every pointer-down handler on the object receives its own event at the
                    // screen centre. The event carries only a position.
                    Act(name, output, o => Array.ForEach(o.GetComponents<IPointerDownHandler>(), h => h.OnPointerDown(Pointer(s_ScreenCenter))));
                    break;
                case "up":
                    Act(name, output, o => Array.ForEach(o.GetComponents<IPointerUpHandler>(), h => h.OnPointerUp(Pointer(s_ScreenCenter))));
                    break;
                case "drag":
                    // The two numbers are the x and y offset in screen pixels from the centre. For
                    // example, "drag 100 0" moves the finger 100 pixels to the right.
                    Drag(new Vector2(Number(argument), Number(rest)), output);
                    break;
                case "type":
                    // Only the first word names the field. The remaining text, spaces included,
                    // becomes its content, so "type PlayerName Big Eater" sets "Big Eater".
                    Act(argument, output, o => Type(o.GetComponent<InputField>(), rest));
                    break;
                case "page":
                    // int.Parse uses the current culture here, unlike Number.
                    Act(argument, output, o => o.GetComponent<ScrollSnap>().ChangePage(int.Parse(rest)));
                    break;
                case "show":
                    Show(output);
                    break;
                case "look":
                    Look(name, output);
                    break;
                case "prefs":
                    foreach (var pref in PlayerPrefs.All())
                        output.WriteLine(pref);
                    break;
                default:
                    // Unknown commands also skip the frame.
                    output.WriteLine("unknown command: " + words[0] + " (click, down, up, drag, type, page, key, wait, show, look, prefs, quit)");
                    return true;
            }
            Engine.Frame();
            return true;
        }

        static float Number(string text)
        {
            // With the invariant culture the decimal point is always '.', whatever the machine's
            // locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static void Act(string name, TextWriter output, Action<GameObject> action)
        {
            // Inactive objects are passed over even when their name matches. Among several active
            // matches, the first in Engine.SceneObjects order wins, which matters for names
            // repeated across screens, such as LoadingText.
            var target = Engine.SceneObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
            if (target == null)
                output.WriteLine("no active object named " + name);
            else
                Engine.Guard(() => action(target));
        }

        static void Click(GameObject target)
        {
            // A Button takes precedence over a Toggle on the same object. A non-interactable one
            // is ignored, with no output.
            var button = target.GetComponent<Button>();
            var toggle = target.GetComponent<Toggle>();
            if (button != null)
            {
                if (button.interactable)
                    button.onClick.Invoke();
            }
            else if (toggle != null)
            {
                // Flipping isOn goes through the Toggle setter, so its onValueChanged listeners
                // run.
                if (toggle.interactable)
                    toggle.isOn = !toggle.isOn;
            }
            else
            {
                // Objects with neither a Button nor a Toggle get an OnMouseUp message instead.
                Engine.SendMessage(target, "OnMouseUp");
            }
        }

        static void Type(InputField field, string text)
        {
            // The text is set first and onEndEdit then fires with it, so listeners such as the
            // main menu's name handler also find the new value in the field.
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        static PointerEventData Pointer(Vector2 position)
        {
            return new PointerEventData { position = position };
        }

        /// <summary>
        /// A finger put down at the screen's centre on the joystick and moved by the offset.
        /// </summary>
        static void Drag(Vector2 offset, TextWriter output)
        {
            // The first active object carrying any IDragHandler component is taken as the
            // joystick, in Engine.SceneObjects order.
            var joystick = Engine.SceneObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<IDragHandler>()).FirstOrDefault(h => h != null);
            if (joystick == null)
            {
                output.WriteLine("no joystick on screen");
                return;
            }
            // The handler is cast to IPointerDownHandler, so the dragged component must implement
            // both interfaces. It is pressed at the centre, then dragged once to the centre plus
            // the offset.
            Engine.Guard(() =>
            {
                ((IPointerDownHandler)joystick).OnPointerDown(Pointer(s_ScreenCenter));
                joystick.OnDrag(Pointer(s_ScreenCenter + offset));
            });
        }

        /// <summary>
        /// Each screen on display, with its active controls, texts and pictures.
        /// </summary>
        static void Show(TextWriter output)
        {
            // FindObjectsOfType returns only active screens, so hidden panels are not listed.
            var screens = UnityEngine.Object.FindObjectsOfType<UIScreen>();
            if (screens.Length == 0)
                output.WriteLine("no screen on display");
            foreach (var screen in screens)
            {
                output.WriteLine("[" + screen.name + "]");
                // GetComponentsInChildren skips inactive children by default, and the screen's own
                // object is excluded. Parts for which Describe returns null are not printed.
                foreach (var part in screen.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(o => o != screen.gameObject))
                {
                    var text = Describe(part);
                    if (text != null)
                        output.WriteLine("  " + part.name + ": " + text);
                }
            }
        }

        static string Describe(GameObject part)
        {
            var image = part.GetComponent<Image>();
            // The else branch is the whole sum of three pieces, because ?: binds more loosely than
            // +. A sprite named Go at fill 0.5 and full alpha gives ", sprite Go, fill 0.50". Fill
            // and alpha appear only when they are below 1.
            var picture = image == null ? "" : (image.sprite != null ? ", sprite " + image.sprite.name : "")
                + (image.fillAmount < 1 ? ", fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "")
                + (image.color.a < 1 ? ", alpha " + image.color.a.ToString("0.00", CultureInfo.InvariantCulture) : "");
            var button = part.GetComponent<Button>();
            var toggle = part.GetComponent<Toggle>();
            var input = part.GetComponent<InputField>();
            var label = part.GetComponent<Text>();
            var scroller = part.GetComponent<ScrollSnap>();
            // The checks run in a fixed order: button, toggle, input, page scroller, then plain
            // text, then picture. Only the button line carries the picture suffix.
            if (button != null)
                return "button" + (button.interactable ? "" : " (disabled)") + picture;
            if (toggle != null)
                return "toggle " + (toggle.isOn ? "on" : "off") + ", sprite " + Name(toggle.targetGraphic.GetComponent<Image>().sprite);
            if (input != null)
                return "input \"" + input.text + "\"";
            if (scroller != null)
                return "page " + scroller.CurrentPage;
            // Texts and pictures directly under a toggle are left out, since the toggle line
            // covers them. parent is never null here, because the screen itself is filtered out
            // and every other part lies beneath it.
            if (part.transform.parent.GetComponent<Toggle>() != null)
                return null;
            if (label != null)
                return "\"" + label.text + "\"";
            return picture.Length > 0 ? "picture" + picture : null;
        }

        static string Name(UnityEngine.Object target)
        {
            // Unity's == also reports destroyed objects as null, so those print as none too.
            return target == null ? "none" : target.name;
        }

        /// <summary>
        /// The object's state, place and scale, and the public fields and properties of its
        /// components.
        /// </summary>
        static void Look(string name, TextWriter output)
        {
            // Unlike Act, this includes inactive objects. OrderBy is stable, so active matches
            // come first and scene order is otherwise kept.
            var objects = Engine.SceneObjects().Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).ToList();
            if (objects.Count == 0)
            {
                output.WriteLine("no object named " + name);
                return;
            }
            var target = objects[0];
            output.WriteLine(target.name + ": active " + target.activeInHierarchy + ", position " + target.transform.position + ", scale " + target.transform.localScale);
            // Transform is skipped because position and scale are already on the first line.
            foreach (var component in target.GetComponents<Component>().Where(c => !(c is Transform)))
                output.WriteLine("  " + component.GetType().Name + ": " + Members(component));
        }

        /// <summary>
        /// Properties declared on these base types are left out. Behaviour is not in the list, so
        /// enabled still shows.
        /// </summary>
        static readonly Type[] s_Skipped = { typeof(UnityEngine.Object), typeof(Component), typeof(MonoBehaviour) };

        static string Members(Component component)
        {
            var type = component.GetType();
            if (HasOwnText(component))
                return component.ToString();

            // Public instance fields come first, then properties without index parameters. Any
            // property named material is dropped, whatever type declares it.
            var values = type.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + " " + Format(f.GetValue(component)))
                .Concat(type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.GetIndexParameters().Length == 0 && p.Name != "material" && !s_Skipped.Contains(p.DeclaringType))
                    .Select(p => p.Name + " " + Format(Read(p, component))));
            return string.Join(", ", values);
        }

        /// <summary>
        /// Whether the object's type writes its own state in ToString, as Material and Animator do.
        /// </summary>
        static bool HasOwnText(UnityEngine.Object target)
        {
            // GetMethod returns the most derived public ToString, so DeclaringType is the class
            // that last overrode it. A component that never overrides ToString reports
            // UnityEngine.Object and gives false.
            return target.GetType().GetMethod("ToString").DeclaringType != typeof(UnityEngine.Object);
        }

        static object Read(PropertyInfo property, object target)
        {
            try
            {
                // A getter that throws comes back wrapped in a TargetInvocationException. The
                // inner exception's type name stands in as the value, so one failing property does
                // not end the listing.
                return property.GetValue(target);
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException.GetType().Name;
            }
        }

        static string Format(object value)
        {
            var target = value as UnityEngine.Object;
            // The second test catches destroyed Unity objects: the reference is set, but Unity's
            // == says null.
            if (value == null || (target is object && target == null))
                return "null";
            // Unity objects are handled before collections, so a Transform, which enumerates its
            // children, prints by name instead.
            if (target != null)
                return HasOwnText(target) ? target.ToString() : target.name;
            // Strings are checked before the IEnumerable test, which would otherwise list them
            // character by character.
            if (value is string)
                return "\"" + value + "\"";
            if (value is float)
                return ((float)value).ToString("0.##", CultureInfo.InvariantCulture);
            var items = value as IEnumerable;
            if (items != null)
                return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
            return value.ToString();
        }
    }
}
