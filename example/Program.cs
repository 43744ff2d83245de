/*
 * Reads commands from standard input and drives the game with them. "frames N" advances time.
 * "press N" and "select N" act on the Nth live CustomButton. "Type.Method args" calls a method by
 * reflection. Each command that completes ends with Scenes.Step, so its effects, including a scene
 * load, are in place before Print lists the active scene, the selected object and every live
 * object, with buttons numbered from 1. A failing command prints its message and skips that frame.
 * The loop ends on Application.quitting or at the end of input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The start: dotnet run --project example -- <save folder>; commands: Type.Method args, press N, select N, frames N
Scenes.Boot(args.Length > 0 ? args[0] : "saves");
bool quit = false;
// Subscribed after Boot, because Boot's Engine.Reset clears quitting. A Quit call then ends the
// loop without a last Print.
Application.quitting += () => quit = true;
Print();
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        Run(words);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
    if (!quit)
        Print();
}

static void Run(string[] words)
{
    var buttons = Engine.Live<CustomButton>().ToList();
    // The count is the second word when it parses as an integer, else 1: "press 3" gives 3, "press
    // x" gives 1.
    int count = words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1;
    switch (words[0])
    {
        case "frames":
            // Starts at 1 because Run's closing Scenes.Step adds one more frame. So "frames 5"
            // runs four frames here and five in all, and "frames 0" still runs one.
            for (int i = 1; i < count; i++)
                Engine.Frame();
            break;
        case "press":
            // Down before click, as a pointer would do: OnPointerDown selects an interactable
            // button, then OnPointerClick presses it. Index count - 1 matches Print's numbering,
            // which starts at 1.
            buttons[count - 1].OnPointerDown(new PointerEventData());
            buttons[count - 1].OnPointerClick(new PointerEventData());
            break;
        case "select":
            buttons[count - 1].Select();
            break;
        default:
            var name = words[0].Split('.');
            var type = typeof(MainMenu).Assembly.GetType(name[0]) ?? typeof(Animator).Assembly.GetType("UnityEngine." + name[0]);
            var method = type.GetMethod(name[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var target = Engine.Live<Component>().FirstOrDefault(type.IsInstanceOfType) ?? type.GetFields().First(f => f.IsStatic && f.FieldType == type).GetValue(null);
            var values = method.GetParameters().Select((p, i) => i + 1 < words.Length ? Arg(p.ParameterType, words[i + 1]) : p.DefaultValue).ToArray();
            // DoNotWrapExceptions lets the method's own message reach the "error:" line instead of
            // a TargetInvocationException.
            var result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
            if (method.ReturnType != typeof(void))
                Console.WriteLine("-> " + result);
            break;
    }
    Scenes.Step();
}

// A component or hat by its name; a Collision by its relative speed.
static object Arg(Type type, string word)
{
    if (type == typeof(Collision))
        return new Collision { relativeVelocity = new Vector3(0, 0, float.Parse(word, CultureInfo.InvariantCulture)) };
    if (type.IsEnum)
        return Enum.Parse(type, word);
    if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        return Engine.Live<Component>().Cast<UnityEngine.Object>().Concat(GameManager.instance.settings.hats)
            .FirstOrDefault(o => type.IsInstanceOfType(o) && (o is Component c ? c.gameObject.name : o.name) == word);
    return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
}

static void Print()
{
    int n = 0;
    var selected = EventSystem.current.currentSelectedGameObject;
    Console.WriteLine($"scene: {SceneManager.GetActiveScene().name}; selected: {(selected ? selected.name : "none")}");
    Console.WriteLine("shown: " + string.Join(", ", Engine.Live<Transform>().Select(t =>
        (t.GetComponent<CustomButton>() ? $"[{++n}] " : "") + t.gameObject.name + (t.GetComponent<TMP_Text>() is TMP_Text text && text ? $" \"{text.text}\"" : ""))));
}
