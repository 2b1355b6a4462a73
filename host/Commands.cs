using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The typed input, one command a line:
///   wait SECONDS            let game time pass
///   tap METHOD [NAME]       tap the button that sends METHOD on the top popup, else the overlay,
///                           else the game scene; NAME picks one by its name, its text or its place
///   key escape              the back key
///   swipe LETTERS           press the first letter on the wheel, drag over the others, release
///   click OBJECT [BUTTON]   mouse click (0 left, 1 right, 2 middle) at an object's place
///   hold KEY, release KEY   hold a key down or let it go
///   gui LABEL               press an OnGUI button
///   set COMPONENT.FIELD VALUE   what the inspector sets
///   screen                  what is shown
/// </summary>
static class Commands
{
    public static void Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait": Engine.Run(float.Parse(arg)); break;
            case "tap": Tap(arg); break;
            case "key": Key(arg); break;
            case "swipe": Swipe(arg.ToUpper()); break;
            case "click": Click(arg); break;
            case "hold": Engine.SetKey(ParseKey(arg), true); Engine.Step(); break;
            case "release": Engine.SetKey(ParseKey(arg), false); Engine.Step(); break;
            case "gui": Engine.PressGuiButton(arg); Engine.Step(); Engine.Step(); break;
            case "set": Set(arg); break;
            case "screen": View.Print(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    static KeyCode ParseKey(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    static void Key(string name)
    {
        KeyCode key = ParseKey(name);
        Engine.SetKey(key, true);
        Engine.Step();
        Engine.SetKey(key, false);
        Engine.Step();
    }

    static void Tap(string arg)
    {
        string[] parts = arg.Split(new[] { ' ' }, 2);
        string method = parts[0], name = parts.Length > 1 ? parts[1] : null;
        if (Scene.IsLocked)
        {
            Console.WriteLine("input is locked");
            return;
        }
        foreach (GameObject layer in View.Layers())
        {
            List<tk2dUIItem> items = View.Buttons(layer).Where(i => View.ButtonName(i) == method).ToList();
            if (name != null)
            {
                List<tk2dUIItem> named = items.Where(i => i.name == name || View.Texts(i.gameObject).Contains(name)).ToList();
                int index;
                if (named.Count == 0 && int.TryParse(name, out index) && index < items.Count) named.Add(items[index]);
                items = named;
            }
            if (items.Count == 0) continue;
            items[0].SimulateClick();
            Engine.Step();
            return;
        }
        Console.WriteLine("no button to tap: " + arg);
    }

    /// <summary>Through the engine's mouse events, as a finger goes over the wheel.</summary>
    static void Swipe(string letters)
    {
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        List<LetterPlate> plates = game == null ? new List<LetterPlate>() : game.GetComponentsInChildren<LetterPlate>().ToList();
        List<Vector3> points = new List<Vector3>();
        foreach (char letter in letters)
        {
            LetterPlate plate = plates.FirstOrDefault(p => p.Word == letter.ToString());
            if (plate == null)
            {
                Console.WriteLine("no letter on the wheel: " + letter);
                return;
            }
            plates.Remove(plate);
            points.Add(Camera.main.WorldToScreenPoint(plate.transform.position));
        }
        Engine.SetPointer(points[0]);
        Engine.Step();
        Engine.SetMouseButton(0, true);
        Engine.Step();
        foreach (Vector3 point in points.Skip(1))
        {
            Engine.SetPointer(point);
            Engine.Step();
        }
        Engine.SetMouseButton(0, false);
        Engine.Step();
    }

    static void Click(string arg)
    {
        string[] parts = arg.Split(' ');
        int button = parts.Length > 1 ? int.Parse(parts[parts.Length - 1]) : 0;
        string name = parts.Length > 1 ? string.Join(" ", parts.Take(parts.Length - 1)) : arg;
        GameObject target = Engine.AllObjects().Where(go => go.activeInHierarchy && (go.name == name || View.WordOf(go) == name))
            .OrderBy(go => go.GetComponent<BoxCollider>() == null).FirstOrDefault();
        if (target == null)
        {
            Console.WriteLine("nothing to click: " + name);
            return;
        }
        BoxCollider box = target.GetComponent<BoxCollider>();
        Engine.SetPointer(Camera.main.WorldToScreenPoint(box != null ? box.bounds.center : target.transform.position));
        Engine.Step();
        Engine.SetMouseButton(button, true);
        Engine.Step();
        Engine.SetMouseButton(button, false);
        Engine.Step();
    }

    /// <summary>Sets a field of the first live component of that type.</summary>
    static void Set(string arg)
    {
        string[] parts = arg.Split(new[] { ' ' }, 2);
        string[] path = parts[0].Split('.');
        Type type = typeof(Scene).Assembly.GetType(path[0]);
        UnityEngine.Object target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        FieldInfo field = target == null ? null : type.GetField(path[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null)
        {
            Console.WriteLine("nothing to set: " + parts[0]);
            return;
        }
        field.SetValue(target, Convert.ChangeType(parts.Length > 1 ? parts[1] : "", field.FieldType));
        Engine.Step();
    }
}
