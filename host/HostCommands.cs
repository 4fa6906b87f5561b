// What a player does, as input lines: advance frames, tap an object, or send it a message the way a
// scene-wired button or a physics event would.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public static class HostCommands
{
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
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
                Send(words[1], words[2], words.Length > 3 ? words[3] : null);
                return true;
            case "quit":
                Application.Quit();
                Engine.Frame();
                return true;
        }
        return false;
    }

    /// The active object of that name, the last one made when there are several.
    public static GameObject Find(string name)
    {
        GameObject found = Object.FindObjectsOfType<Transform>()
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
