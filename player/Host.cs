using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The console host: one command a line, standing in for the player's taps, clicks and screen.
/// Paths are "/"-separated from a root object's name, in double quotes where they hold a space.
/// </summary>
public static class Host
{
    /// <summary>
    /// Runs one command line; false once the game has quit.
    /// </summary>
    public static bool Execute(string line, TextWriter output)
    {
        List<string> words = Split(line);
        // A blank line, or one holding only a '#' comment, yields no words and is skipped.
        if (words.Count == 0)
        {
            return true;
        }
        string command = words[0];
        // Too few words make an index such as words[2] throw ArgumentOutOfRangeException, and a
        // malformed number throws FormatException; both are caught below and reported with the
        // whole line.
        try
        {
            switch (command)
            {
                case "wait":
                    // EngineHost.Run rounds the seconds to whole frames of 1/30 s, so "wait 1"
                    // runs 30 frames and "wait 0.01" runs none.
                    EngineHost.Run(ParseDouble(words[1]));
                    break;
                case "click":
                    // The argument is the raw rest of the line after the third word, not words[3].
                    // So "click Panel Say hello world" passes "hello world", and with nothing left
                    // the argument is empty and a parameterless method is chosen.
                    Click(Active(words[1]), words[2], Rest(line, words, 3), output);
                    break;
                case "tap":
                    Tap(Active(words[1]));
                    break;
                case "set":
                    Set(Active(words[1]), words[2], words[3]);
                    break;
                case "scroll":
                    // This invokes the value-changed listeners directly with the given x and a y
                    // of 0.
                    Active(words[1]).GetComponent<ScrollRect>().onValueChanged.Invoke(new Vector2((float)ParseDouble(words[2]), 0f));
                    break;
                case "swipe":
                    Swipe(words[1] == "right");
                    break;
                case "screen":
                    EngineHost.SetScreen(int.Parse(words[1], CultureInfo.InvariantCulture), int.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show(words.Count > 1 ? words[1] : null, output);
                    break;
                case "pause":
                    EngineHost.SendApplicationPause(true);
                    break;
                case "resume":
                    EngineHost.SendApplicationPause(false);
                    break;
                case "quit":
                    EngineHost.SendApplicationQuit();
                    // OnApplicationQuit goes to every active script, then false tells the reading
                    // loop to stop.
                    return false;
                default:
                    output.WriteLine("? unknown command: " + command);
                    break;
            }
        }
        catch (HostError e)
        {
            output.WriteLine("? " + e.Message);
        }
        catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException)
        {
            output.WriteLine("? cannot read: " + line);
        }
        return true;
    }

    private class HostError : Exception
    {
        public HostError(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Every command that acts on an object goes through this check, so inactive objects can't be
    /// clicked, tapped, set or scrolled; show looks paths up directly and also reaches inactive
    /// ones.
    /// </summary>
    private static GameObject Active(string path)
    {
        GameObject target = EngineHost.FindPath(path);
        if (target == null)
        {
            throw new HostError("no object at " + path);
        }
        if (!target.activeInHierarchy)
        {
            throw new HostError(path + " is not active");
        }
        return target;
    }

    /// <summary>
    /// What a button's click does: the public method of the component at the path that has one,
    /// the argument converted to its parameter type (a string takes the rest of the line).
    /// </summary>
    private static void Click(GameObject target, string methodName, string argument, TextWriter output)
    {
        foreach (Component component in target.GetComponents())
        {
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // A method qualifies when its name matches, it takes at most one parameter, and
                // its parameter count fits the argument: an empty argument needs zero parameters,
                // a non-empty one exactly one.
                if (method.Name != methodName || parameters.Length > 1 || (parameters.Length == 1) == (argument.Length == 0))
                {
                    continue;
                }
                // A bad conversion, such as "abc" for an int, throws FormatException before the
                // call, and Execute reports it.
                object[] arguments = parameters.Length == 0 ? new object[0] : new[] { Convert(argument, parameters[0].ParameterType) };
                try
                {
                    method.Invoke(component, arguments);
                }
                catch (TargetInvocationException e)
                {
                    // An exception thrown inside the called method is printed with its inner
                    // exception, and the command still counts as done.
                    output.WriteLine("Exception in " + component.GetType().Name + "." + methodName + ": " + e.InnerException);
                }
                // Only the first qualifying method, in component order and then method order, is
                // ever invoked.
                return;
            }
        }
        throw new HostError("nothing at " + target.name + " has " + methodName + (argument.Length == 0 ? "()" : "(arg)"));
    }

    private static void Tap(GameObject target)
    {
        foreach (Component component in target.GetComponents())
        {
            if (component is IPointerClickHandler handler)
            {
                // Each click handler on the object gets its own new event data, in component
                // order; an object without one is tapped with no effect and no error.
                handler.OnPointerClick(new PointerEventData());
            }
        }
    }

    /// <summary>
    /// Sets a control, e.g. "Slider.value 0.3"; the control is added if the object has none yet.
    /// </summary>
    private static void Set(GameObject target, string typeAndMember, string value)
    {
        string[] parts = typeAndMember.Split('.');
        // Only types from the assembly that defines Component are searched, and the first whose
        // simple name matches and which is a Component is used.
        Type type = Array.Find(typeof(Component).Assembly.GetTypes(), t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
        if (type == null)
        {
            throw new HostError("no control type " + parts[0]);
        }
        // GetComponent is called through reflection because the component type is known only at
        // run time.
        object control = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(target, null);
        // Only a public property is looked up; a public field of that name is not found and gives
        // the "has no" error.
        PropertyInfo property = type.GetProperty(parts[1]);
        if (property == null)
        {
            throw new HostError(parts[0] + " has no " + parts[1]);
        }
        property.SetValue(control, Convert(value, property.PropertyType));
    }

    /// <summary>
    /// A mouse drag across the middle of the screen, over a few frames.
    /// </summary>
    private static void Swipe(bool right)
    {
        // On a 1000-wide screen a right swipe runs from x=200 to x=800 in steps of 100, at half
        // the height.
        float from = Screen.width * (right ? 0.2f : 0.8f);
        float to = Screen.width * (right ? 0.8f : 0.2f);
        float y = Screen.height / 2f;
        const int steps = 6;
        for (int i = 0; i <= steps; i++)
        {
            // The button is held for the first six positions and released on the seventh. So the
            // first of the seven frames gets a mouse down and the last a mouse up.
            EngineHost.SetMouse(i < steps, from + (to - from) * i / steps, y);
            EngineHost.Step();
        }
    }

    private static void Show(string path, TextWriter output)
    {
        if (path == null)
        {
            foreach (GameObject root in EngineHost.Roots())
            {
                Show(root, 0, output);
            }
            return;
        }
        GameObject target = EngineHost.FindPath(path);
        if (target == null)
        {
            throw new HostError("no object at " + path);
        }
        Show(target, 0, output);
    }

    private static void Show(GameObject target, int depth, TextWriter output)
    {
        // Each level indents two spaces. Only an object's own inactive flag is printed, so
        // children under an inactive parent show without it.
        StringBuilder text = new StringBuilder(new string(' ', depth * 2)).Append(target.name);
        if (!target.activeSelf)
        {
            text.Append(" (inactive)");
        }
        List<string> states = new List<string>();
        foreach (Component component in target.GetComponents())
        {
            // A RectTransform is listed only when its anchored position is off zero; other engine
            // components print their ToString, and game scripts just their type name.
            if (component is RectTransform rect)
            {
                if (rect.anchoredPosition.x != 0 || rect.anchoredPosition.y != 0)
                {
                    states.Add("at " + rect.anchoredPosition);
                }
            }
            else if (component.GetType().Assembly == typeof(Component).Assembly)
            {
                states.Add(component.ToString());
            }
            else
            {
                states.Add(component.GetType().Name);
            }
        }
        if (states.Count > 0)
        {
            text.Append(": ").Append(string.Join("; ", states));
        }
        output.WriteLine(text);
        foreach (Transform child in target.transform)
        {
            Show(child.gameObject, depth + 1, output);
        }
    }

    private static object Convert(string value, Type type)
    {
        if (type == typeof(string))
        {
            return value;
        }
        if (type == typeof(bool))
        {
            return bool.Parse(value);
        }
        // Other types go through ChangeType with the invariant culture after trimming, so "0.3"
        // reads the same in every locale; strings are passed on untouched.
        return System.Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
    }

    private static double ParseDouble(string value)
    {
        return double.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The words of a line: a double-quoted word may hold spaces, and a word starting with '#'
    /// starts a comment.
    /// </summary>
    private static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i]))
            {
                i++;
            }
            else if (line[i] == '#')
            {
                break;
            }
            else if (line[i] == '"')
            {
                // A quote with no closing partner takes the rest of the line, and a '#' inside
                // quotes does not start a comment.
                int end = line.IndexOf('"', i + 1);
                end = end < 0 ? line.Length : end;
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
            }
            else
            {
                int end = i;
                while (end < line.Length && !char.IsWhiteSpace(line[end]))
                {
                    end++;
                }
                words.Add(line.Substring(i, end - i));
                i = end;
            }
        }
        return words;
    }

    /// <summary>
    /// The line after its first count words, for a string argument.
    /// </summary>
    private static string Rest(string line, List<string> words, int count)
    {
        int position = 0;
        for (int i = 0; i < count && i < words.Count; i++)
        {
            // Each word is searched from where the previous one ended, then a closing quote is
            // stepped over, so quoted paths are passed whole.
            position = line.IndexOf(words[i], position) + words[i].Length;
            if (position < line.Length && line[position] == '"')
            {
                position++;
            }
        }
        // The trailing comment is cut only where '#' follows a space: "click A Say hi # note"
        // gives "hi", while "hi#2" stays whole.
        int comment = line.IndexOf(" #", position);
        return (comment < 0 ? line.Substring(position) : line.Substring(position, comment - position)).Trim();
    }
}
