// What a player does, as input lines: advance frames, tap or drag an object, send it a message the way
// a scene-wired button or a physics event would, leave the app and return, and look at the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class HostCommands
{
    /// The frames a drag takes from its first point to its last, one pointer move a frame.
    const int DragSteps = 10;

    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "frames":
                int count;
                if (words.Length < 2 || !int.TryParse(words[1], out count)) return false;
                Engine.Frames(count);
                return true;
            case "tap":
                if (words.Length < 2) return false;
                Tap(string.Join(" ", words.Skip(1)));
                return true;
            case "send":
                if (words.Length < 3) return false;
                Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                return true;
            case "drag":
                float[] points;
                if (words.Length < 6 || !TryNumbers(words.Skip(words.Length - 4), out points)) return false;
                Drag(string.Join(" ", words.Skip(1).Take(words.Length - 5)), new Vector2(points[0], points[1]), new Vector2(points[2], points[3]));
                return true;
            case "focus":
                bool hasFocus;
                if (words.Length < 2 || !bool.TryParse(words[1], out hasFocus)) return false;
                Focus(hasFocus);
                return true;
            case "look":
                Console.Write(Look());
                return true;
            case "quit":
                Application.Quit();
                Engine.Frame();
                return true;
        }
        return false;
    }

    /// The active object of that name, the last one made when there are several; NAME#N is the N-th
    /// (from 1) active object of that name in hierarchy order.
    public static GameObject Find(string name)
    {
        Match numbered = Regex.Match(name, @"^(.*)#(\d+)$");
        GameObject found = numbered.Success
            ? Hierarchy().Where(o => o.name == numbered.Groups[1].Value).ElementAtOrDefault(int.Parse(numbered.Groups[2].Value) - 1)
            : Object.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .LastOrDefault(o => o.name == name && o.activeInHierarchy);
        if (found == null)
        {
            Debug.LogWarning("no active object named " + name);
        }
        return found;
    }

    /// A click on the object: its pointer-click handlers, Button.onClick among them.
    public static bool Tap(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return false;
        }
        var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        return ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
    }

    /// A drag of the object from one screen point to another, as EventSystems delivers it: pointer
    /// down, begin drag, a drag a frame along the way, end drag, pointer up.
    public static bool Drag(string name, Vector2 from, Vector2 to)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return false;
        }
        var pointer = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
        pointer.pointerPress = ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler) ?? target;
        pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
        if (pointer.pointerDrag != null)
        {
            pointer.dragging = true;
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
            for (int step = 1; step <= DragSteps; step++)
            {
                Engine.Frame();
                Vector2 next = Vector2.Lerp(from, to, (float)step / DragSteps);
                pointer.delta = next - pointer.position;
                pointer.position = next;
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
            }
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
            pointer.dragging = false;
        }
        ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
        return pointer.pointerDrag != null;
    }

    /// The app loses the focus and is paused, or is resumed and gets the focus back.
    public static void Focus(bool hasFocus)
    {
        if (!hasFocus)
        {
            Engine.SetFocus(false);
        }
        Engine.SetPause(!hasFocus);
        if (hasFocus)
        {
            Engine.SetFocus(true);
        }
    }

    /// The shown screen of each navigation with its labels, the tutorial step that shows and the
    /// popups shown over the screens (each with its labels), then the active objects a tap reaches and
    /// the cells of the lists (which a scene-wired button sends to), each with the NAME#N
    /// that reaches it where the name is shared and the labels under it.
    public static string Look()
    {
        var text = new StringBuilder();
        Func<GameObject, bool> untapped = label => ExecuteEvents.GetEventHandler<IPointerClickHandler>(label) == null;
        foreach (TSNavigationController navigation in Object.FindObjectsOfType<TSNavigationController>())
        {
            TSViewController screen = navigation.TopViewController;
            if (screen != null && screen.gameObject.activeInHierarchy)
            {
                text.AppendLine("screen " + screen.name + Labels(screen.gameObject, untapped));
            }
        }
        foreach (TutorialStep step in Object.FindObjectsOfType<TutorialStep>())
        {
            if (step.gameObject.activeInHierarchy && Singleton<TutorialManager>.Instance.IsShowing(step.Get<string>("identifier")))
            {
                text.AppendLine("step " + step.Get<string>("identifier") + Labels(step.gameObject, untapped));
            }
        }
        List<GameObject> shown = Hierarchy().ToList();
        var popups = new List<Transform>();
        foreach (GameObject popup in shown.Where(o => o.GetComponents<MonoBehaviour>().Any(IsPopupShown)))
        {
            if (!popups.Any(outer => popup.transform.IsChildOf(outer)))
            {
                popups.Add(popup.transform);
                text.AppendLine("popup " + popup.name + Labels(popup, untapped));
            }
        }
        foreach (GameObject target in shown)
        {
            List<GameObject> named = shown.Where(o => o.name == target.name).ToList();
            bool tappable = ExecuteEvents.CanHandleEvent<IPointerClickHandler>(target);
            bool cell = target.GetComponent<EnhancedUI.EnhancedScroller.EnhancedScrollerCellView>() != null;
            if (tappable || cell)
            {
                text.AppendLine((tappable ? "  tap " : "  ") + target.name + (named.Count > 1 ? "#" + (named.IndexOf(target) + 1) : "")
                    + Labels(target, label => true));
            }
        }
        return text.ToString();
    }

    /// A popup shown over a screen: one of PopupController's (active only while shown), or a view that
    /// tells it shows (IsShowing: the offer, pack, currency and try-out popups).
    static bool IsPopupShown(MonoBehaviour view)
    {
        PropertyInfo showing = view.GetType().GetProperty("IsShowing", typeof(bool));
        return view is PopupViewController || showing != null && (bool)showing.GetValue(view);
    }

    static string Labels(GameObject root, Func<GameObject, bool> shows)
    {
        return string.Concat(root.GetComponentsInChildren<Text>()
            .Where(label => !string.IsNullOrEmpty(label.text) && shows(label.gameObject))
            .Select(label => " \"" + label.text.Replace("\n", " ") + "\""));
    }

    /// The active objects in hierarchy order: the roots of each loaded scene, then those kept across
    /// scene loads, each followed by its children.
    static IEnumerable<GameObject> Hierarchy()
    {
        return Enumerable.Range(0, SceneManager.sceneCount)
            .SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
            .Concat(Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            .Distinct()
            .SelectMany(Tree)
            .Where(o => o.activeInHierarchy);
    }

    static IEnumerable<GameObject> Tree(GameObject root)
    {
        return new[] { root }.Concat(Enumerable.Range(0, root.transform.childCount)
            .SelectMany(i => Tree(root.transform.GetChild(i).gameObject)));
    }

    static bool TryNumbers(IEnumerable<string> words, out float[] numbers)
    {
        numbers = words.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        return !numbers.Any(float.IsNaN);
    }

    /// SendMessage on the object; the argument is made into what the receiving method takes.
    public static bool Send(string name, string method, string argument)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return false;
        }
        if (argument == null)
        {
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
            return true;
        }
        Type parameter = target.GetComponents<MonoBehaviour>()
            .Select(c => c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            .Where(m => m != null && m.GetParameters().Length == 1)
            .Select(m => m.GetParameters()[0].ParameterType)
            .FirstOrDefault() ?? typeof(string);
        target.SendMessage(method, Convert(argument, parameter), SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static object Convert(string argument, Type type)
    {
        if (type == typeof(string)) return argument;
        if (type.IsEnum) return Enum.Parse(type, argument, true);
        if (type.IsPrimitive) return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        GameObject other = Find(argument);
        if (other == null || type == typeof(GameObject)) return other;
        return other.GetComponent(type);
    }
}
