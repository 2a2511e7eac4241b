// Stand-in for the Unity engine: the screen, time, input and application statics, and Player, the
// engine's part of the player that runs the scene's frames for whoever hosts it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Space
    }

    public static class Input
    {
        internal static KeyCode? down;

        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public static class Application
    {
        public static void Quit() => Player.QuitCalled = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Player
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<(Object target, float time)> destroys = new List<(Object target, float time)>();
        static KeyCode? pressed;
        static float time;

        public static bool QuitCalled { get; internal set; }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>
        /// The key is down in the next frame only.
        /// </summary>
        public static void Press(KeyCode key) => pressed = key;

        /// <summary>
        /// Starts the behaviours not yet started, updates them all, then advances game time and
        /// removes the components whose Destroy is due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Input.down = pressed;
            pressed = null;
            Time.deltaTime = deltaTime;
            Time.smoothDeltaTime = deltaTime;

            List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                behaviour.Call("Update");
            }

            Input.down = null;
            time += deltaTime;
            foreach ((Object target, float _) in destroys.Where(d => d.time <= time))
            {
                Component component = (Component)target;
                component.gameObject.components.Remove(component);
            }
            destroys.RemoveAll(d => d.time <= time);
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, time + delay));

        public static IEnumerable<GameObject> Find(string name) => scene.Where(g => g.name == name);

        public static void Clear()
        {
            scene.Clear();
            destroys.Clear();
            pressed = null;
            time = 0;
            QuitCalled = false;
            Camera.main = null;
            RenderSettings.skybox = null;
        }
    }
}
