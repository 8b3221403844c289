// Stand-in for the Unity engine (not Unity's code): the player loop. The host builds its scene,
// marks its prefabs, and calls Frame for each frame; scripts get Awake, Start, FixedUpdate,
// Update, OnTriggerEnter and their coroutines in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeTime;
            public int lastFrame;
        }

        private static List<GameObject> objects = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static float fixedTime;
        private static int frameCount;

        /// <summary>
        /// Every object in the scene, active or not, in the order they were made; prefabs are left
        /// out.
        /// </summary>
        public static List<GameObject> Objects => objects.FindAll(go => !go.IsPrefab);

        internal static List<GameObject> All => objects;

        /// <summary>
        /// Takes the object out of the scene: its scripts don't run, and rays and triggers don't
        /// meet it. Its copies are in the scene.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        /// <summary>
        /// Forgets every object and coroutine and sets the clock and the input back to zero.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            Physics.Reset();
            Time.time = 0f;
            Time.deltaTime = 0f;
            fixedTime = 0f;
            Input.mousePosition = Vector3.zero;
            Input.SetMouseButton(0, false);
            Input.SetMouseButton(1, false);
            Input.EndFrame();
        }

        public static void Frame(float seconds)
        {
            frameCount++;
            Time.time += seconds;
            CallStarts();
            float frameTime = Time.time;
            while (fixedTime + Time.fixedDeltaTime <= frameTime)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Running())
                {
                    Call(mb, "FixedUpdate");
                }
                Physics.SendTriggers();
                Resume(true);
            }
            Time.time = frameTime;
            Time.deltaTime = seconds;
            CallStarts();
            foreach (MonoBehaviour mb in Running())
            {
                Call(mb, "Update");
            }
            Resume(false);
            Input.EndFrame();
        }

        internal static void Remember(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Forget(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                Forget(child.gameObject);
            }
            objects.Remove(go);
        }

        /// <summary>
        /// Awake for every script of the object and its children that has become live.
        /// </summary>
        internal static void Wake(GameObject go)
        {
            if (!go.IsLive)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Wake(child.gameObject);
            }
        }

        internal static void Send(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed)
                {
                    Call(mb, message, argument);
                }
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Step(r);
        }

        private static void CallStarts()
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> running = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.IsLive)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour mb && mb.enabled && mb.awoken)
                        {
                            running.Add(mb);
                        }
                    }
                }
            }
            return running;
        }

        private static void Call(MonoBehaviour mb, string name, params object[] arguments)
        {
            if (mb.destroyed)
            {
                return;
            }
            if (!methods.TryGetValue((mb.GetType(), name), out MethodInfo method))
            {
                method = mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(mb.GetType(), name)] = method;
            }
            method?.Invoke(mb, method.GetParameters().Length == 0 ? null : arguments);
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: after a fixed step those waiting for it,
        /// after Update the others. A coroutine stops when its object is destroyed.
        /// </summary>
        private static void Resume(bool afterFixedStep)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.destroyed)
                {
                    routines.Remove(r);
                    continue;
                }
                object wait = r.steps.Current;
                bool ready = afterFixedStep
                    ? wait is WaitForFixedUpdate
                    : !(wait is WaitForFixedUpdate) && r.lastFrame < frameCount && Time.time >= r.resumeTime;
                if (ready)
                {
                    Step(r);
                }
            }
        }

        private static void Step(Routine r)
        {
            r.lastFrame = frameCount;
            if (!r.steps.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            WaitForSeconds seconds = r.steps.Current as WaitForSeconds;
            r.resumeTime = seconds != null ? Time.time + seconds.seconds : 0f;
        }
    }
}
