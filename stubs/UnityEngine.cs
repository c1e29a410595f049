// Stand-in for the Unity engine: components on GameObjects, its player loop run a frame at a time (Engine),
// input, the IMGUI controls the config panel draws (printed as lines, the stand-in's screen) and the system language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // There are no scenes here to unload.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class MonoBehaviour : Object { }

    public class GameObject : Object
    {
        public GameObject(string name) { }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            Engine.Live.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public static class Engine
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        static KeyCode? _pressed;

        // The controls drawn in the last frame, and what a control, by its index, returns in the next one.
        public static readonly List<string> Screen = new List<string>();
        public static readonly Dictionary<int, object> Next = new Dictionary<int, object>();

        public static void Press(KeyCode key) => _pressed = key;

        public static void Frame()
        {
            Screen.Clear();
            foreach (var component in Live.ToArray()) Call(component, "Update");
            foreach (var component in Live.ToArray()) Call(component, "OnGUI");
            _pressed = null;
            Next.Clear();
        }

        internal static bool IsPressed(KeyCode key) => _pressed == key;

        internal static void Call(object component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);

        internal static T Draw<T>(string line, T value)
        {
            if (Next.TryGetValue(Screen.Count, out object answer)) value = (T)answer;
            Screen.Add(line);
            Console.WriteLine(line);
            return value;
        }
    }

    public enum KeyCode { F8 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.IsPressed(key);
    }

    public static class GUILayout
    {
        public static void Label(string text) => Engine.Draw(text, 0);
        public static bool Toggle(bool value, string text) => Engine.Draw((value ? "[x] " : "[ ] ") + text, value);
        public static float HorizontalSlider(float value, float min, float max) => Engine.Draw($"{min} |--{value}--| {max}", value);
    }

    public enum SystemLanguage { English, French, German, Italian, Spanish, Turkish, Unknown }

    public static class Application
    {
        // The machine's UI culture, named in English as SystemLanguage is ("German (Germany)").
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;
    }
}
