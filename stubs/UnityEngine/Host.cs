// Stand-in for the Unity engine: the host side that loads scenes, runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // Scene builders by level name, in build order (Application.LoadLevel(index) uses the order).
        public static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        // What a player sees or hears: sounds, music, level loads, quitting.
        public static Action<string> output = Console.WriteLine;
        public static bool quit;
        public static string loadedLevel;
        public static int frameCount;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingLevel;
        static List<MonoBehaviour> awaiting;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static IEnumerable<GameObject> SceneObjects { get { return objects.ToArray(); } }

        public static void LoadScene(string levelName)
        {
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            objects.Clear();
            coroutines.Clear();
            Action builder = scenes.Find(s => s.Key == levelName).Value;
            if (builder == null)
            {
                // Unity logs an error for a level missing from the build and keeps the current
                // scene; this stub ends the run instead.
                output("level " + levelName + " is not in this project: the run ends");
                quit = true;
                return;
            }
            loadedLevel = levelName;
            awaiting = new List<MonoBehaviour>();
            builder();
            List<MonoBehaviour> toWake = awaiting;
            awaiting = null;
            foreach (MonoBehaviour script in toWake) Call(script, "Awake");
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour script = component as MonoBehaviour;
            if (script == null) return;
            if (awaiting != null) awaiting.Add(script);
            else Call(script, "Awake");
        }

        // One frame: network events, Start, Update, coroutines, OnGUI, then a pending level load.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frameCount++;
            Network.DispatchReceived();
            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.started && script && script.gameObject.active)
                {
                    script.started = true;
                    Call(script, "Start");
                }
            }
            foreach (MonoBehaviour script in scripts) if (script && script.gameObject.active) Call(script, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.owner && c.steppedFrame != frameCount && c.Ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done || !c.owner);
            // OnGUI runs once a frame here; Unity calls it once for each GUI event, so at least
            // for a layout and a repaint each frame.
            foreach (MonoBehaviour script in Scripts()) if (script && script.gameObject.active) Call(script, "OnGUI");
            Input.mouseButtonDown = false;
            Input.keysDown.Clear();
            if (pendingLevel != null)
            {
                string levelName = pendingLevel;
                pendingLevel = null;
                LoadScene(levelName);
            }
        }

        public static void Tap(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.mouseButtonDown = true;
        }

        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            c.methodName = methodName;
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            return scripts;
        }

        // A message to every script of the scene, as the engine sends network events.
        internal static void SendToScene(string message, params object[] args)
        {
            foreach (MonoBehaviour script in Scripts()) Call(script, message, args);
        }

        // Calls a script's method by name, as the engine calls its messages; nothing if it has none.
        internal static object Call(object target, string methodName, params object[] args)
        {
            string key = target.GetType().FullName + "." + methodName + "/" + args.Length;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == methodName && m.GetParameters().Length == args.Length) method = m;
                methods[key] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }
}
