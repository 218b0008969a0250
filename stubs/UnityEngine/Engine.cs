// Stand-in for the Unity engine (not Unity): the frame loop. Unity has no public name for it:
// Engine.RunFrame runs one frame, Engine.Reset empties the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal object waitFor;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public static class Engine
    {
        private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>How many coroutines have not ended yet.</summary>
        public static int RunningCoroutines { get { return coroutines.Count; } }

        /// <summary>Forgets every object, coroutine, log listener and the time.</summary>
        public static void Reset()
        {
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            Application.Reset();
            Time.deltaTime = 0f;
            Time.realtimeSinceStartup = 0f;
        }

        /// <summary>Starts new scripts, updates active ones, then resumes coroutines whose wait is over.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            List<MonoBehaviour> current = behaviours.FindAll(b => b.awoken && b.gameObject.activeInHierarchy);
            foreach (MonoBehaviour behaviour in current) {
                if (!behaviour.started) {
                    behaviour.started = true;
                    object result = Invoke(behaviour, "Start");
                    if (result is IEnumerator) {
                        StartCoroutine((IEnumerator)result);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in current) {
                if (behaviour.gameObject.activeInHierarchy) {
                    Invoke(behaviour, "Update");
                }
            }
            // Coroutines are not tied to their script: unlike Unity, they keep running when the
            // object that started them is deactivated.
            foreach (Coroutine coroutine in coroutines.ToArray()) {
                if (!coroutine.done && IsOver(coroutine.waitFor)) {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken) {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake");
            }
        }

        /// <summary>Calls a script's method by name; what it throws is logged and the frame goes on.</summary>
        internal static object Invoke(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = null;
            for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType) {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null) {
                return null;
            }
            try {
                return method.Invoke(behaviour, null);
            } catch (TargetInvocationException ex) {
                LogException(ex.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.routine = routine;
            Step(coroutine);
            if (!coroutine.done) {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            try {
                if (coroutine.routine.MoveNext()) {
                    coroutine.waitFor = coroutine.routine.Current;
                } else {
                    coroutine.done = true;
                }
            } catch (Exception ex) {
                coroutine.done = true;
                LogException(ex);
            }
        }

        private static bool IsOver(object waitFor)
        {
            if (waitFor is WWW) {
                return ((WWW)waitFor).isDone;
            }
            if (waitFor is Coroutine) {
                return ((Coroutine)waitFor).done;
            }
            // Any other yielded value, WaitForEndOfFrame included, resumes on the next frame.
            // Unity instead resumes WaitForEndOfFrame at the end of the same frame and honours
            // waits such as WaitForSeconds.
            return true;
        }

        private static void LogException(Exception ex)
        {
            Debug.Write(ex.GetType().Name + ": " + ex.Message, ex.StackTrace, LogType.Exception);
        }
    }
}
