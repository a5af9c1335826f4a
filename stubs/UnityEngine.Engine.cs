// Stand-in for the Unity player loop. Stand-in only: the host builds a scene between BeginScene and
// EndScene, then calls RunFrame for each frame; RunFrame sends Start, Update and LateUpdate, resumes
// coroutines and invokes, runs the stand-in libraries' per-frame work and advances Time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();
        private static int loadingDepth;

        /// <summary>What the engine and the stand-ins printed to the player's console, each line.</summary>
        public static readonly List<string> Printed = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Work the stand-in libraries do once a frame (tweens), after the scripts' Update.</summary>
        internal static event Action FrameWork;
        internal static event Action ResetWork;

        public static void Print(string line)
        {
            Printed.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Forgets every object, timer and setting, as a fresh start of the player does.</summary>
        public static void Reset()
        {
            foreach (var o in objects)
            {
                o.destroyed = true;
                foreach (var c in o.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            scheduled.Clear();
            Printed.Clear();
            Errors.Clear();
            loadingDepth = 0;
            Time.Reset();
            Input.EndFrame();
            Resources.registry.Clear();
            PlayerPrefs.Reload();
            Application.Reset();
            UnityEngine.EventSystems.EventSystem.Reset();
            ResetWork?.Invoke();
        }

        public static void BeginScene() { loadingDepth++; }

        /// <summary>Sends Awake and OnEnable to the scene built since BeginScene, as a scene load does.</summary>
        public static void EndScene()
        {
            loadingDepth = 0;
            foreach (var go in objects.Where(o => o.transform.parentTransform == null).ToList()) Refresh(go);
        }

        /// <summary>Marks a GameObject tree as an asset (a prefab): not in the scene, only copied by Instantiate.</summary>
        public static GameObject MarkAsset(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        internal static IDisposable Loading() { loadingDepth++; return new Scope(); }

        private sealed class Scope : IDisposable { public void Dispose() { loadingDepth--; } }

        internal static IEnumerable<Component> SceneComponents()
        {
            return objects.ToList().Where(o => !o.destroyed && !o.IsAssetTree).SelectMany(o => o.components.ToList());
        }

        /// <summary>The scene's top-level objects, in the order they were made.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            return objects.Where(o => !o.destroyed && o.transform.parentTransform == null && !o.isAsset).ToList();
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed && o.activeInHierarchy); }

        internal static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal static void Schedule(float delay, Action action) { scheduled.Add((Time.time + delay, action)); }

        /// <summary>Sends the lifecycle messages a change of activity calls for, to a GameObject tree or one component.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (loadingDepth > 0 || go == null) return;
            bool active = go.activeInHierarchy;
            if (!active) foreach (var c in coroutines) if (c.owner != null && c.owner.gameObject == (object)go) c.done = true;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (only != null && mb != (object)only) continue;
                if (mb.destroyed) continue;
                if (go.activeInHierarchy && !mb.awoken)
                {
                    mb.awoken = true;
                    Messages.Send(mb, "Awake");
                }
                bool enable = go.activeInHierarchy && mb.enabled && !mb.destroyed;
                if (enable && !mb.enableSent)
                {
                    mb.enableSent = true;
                    Messages.Send(mb, "OnEnable");
                }
                else if (!enable && mb.enableSent)
                {
                    mb.enableSent = false;
                    Messages.Send(mb, "OnDisable");
                }
            }
            if (only != null) return;
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        /// <summary>
        /// Tears the object down at once, sending OnDisable and OnDestroy and unlinking it from its
        /// parent right away, whereas Unity's Object.Destroy defers the actual destruction until
        /// after the current Update loop.
        /// </summary>
        internal static void DestroyObject(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyObject(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c, true);
                go.destroyed = true;
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c) DestroyComponent(c, false);
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool withObject)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enableSent) { mb.enableSent = false; Messages.Send(mb, "OnDisable"); }
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
            }
            c.destroyed = true;
            if (!withObject && !(c is Transform)) c.gameObject.components.Remove(c);
        }

        /// <summary>Sends a message to every active script, as the player does for OnApplicationPause and OnApplicationFocus.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in SceneComponents().OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList())
                Messages.Send(mb, message, args);
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            // No FixedUpdate or physics step runs in this loop, unlike Unity's player loop, which
            // calls FixedUpdate on its own fixed timestep.
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "Update");
            Call(() => FrameWork?.Invoke());
            ResumeCoroutines();
            foreach (var s in scheduled.Where(s => s.at <= Time.time).ToList())
            {
                scheduled.Remove(s);
                Call(s.action);
            }
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate");
            coroutines.RemoveAll(c => c.done);
            objects.RemoveAll(o => o.destroyed);
            Input.EndFrame();
        }

        private static List<MonoBehaviour> Behaviours() { return SceneComponents().OfType<MonoBehaviour>().ToList(); }

        private static void RunStarts()
        {
            while (true)
            {
                var pending = Behaviours().Where(m => m.awoken && !m.started && m.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner == null || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                switch (c.waitingFor)
                {
                    case WaitForSeconds _: ready = Time.time >= c.resumeAt && c.resumeFrame < Time.frameCount; break;
                    case Coroutine other: ready = other.done; break;
                    case CustomYieldInstruction custom: ready = !custom.keepWaiting; break;
                    // Null and any other yield value resume on the next frame after Update,
                    // whereas Unity would resume WaitForEndOfFrame after rendering and
                    // WaitForFixedUpdate after the physics step.
                    default: ready = c.resumeFrame < Time.frameCount; break;
                }
                if (ready) Step(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.done = true; Call(() => throw e); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is System.Collections.IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitingFor = y;
                c.resumeFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }
}
