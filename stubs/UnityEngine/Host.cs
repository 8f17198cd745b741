// Stand-in for the Unity engine's player loop: scenes built by registered builders, the
// Awake/OnEnable/Start/FixedUpdate/Update messages, coroutines, end of frame, physics steps, and
// the calls a host (the console start or a test) makes to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> world = new List<GameObject>();
        internal static List<GameObject> built;
        internal static bool building;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<(float time, Object obj)> delayed = new List<(float, Object)>();
        internal static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int activeScene = -1, pendingScene = -1, frame;
        internal static float time, realtime, fixedAccumulator;
        internal static bool inFrame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions the game's messages threw; each is also printed, as Unity logs them.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static bool QuitRequested { get; internal set; }
        /// <summary>Render textures taken with GetTemporary and not yet released.</summary>
        public static int HeldTextures => RenderTexture.temporaryCount;
        /// <summary>The material and pass of each Graphics.Blit in the last rendered frame.</summary>
        public static IReadOnlyList<(Material material, int pass)> Blits => Graphics.blits;

        public static void RegisterScene(int buildIndex, Action builder) => builders[buildIndex] = builder;

        public static void LoadScene(int buildIndex) => SceneManager.LoadScene(buildIndex);

        /// <summary>Makes an object a prefab: outside every scene, it gets no messages.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
            {
                g.inWorld = false;
                world.Remove(g);
                built?.Remove(g);
            }
            return go;
        }

        /// <summary>Runs frames of 1/60 s until the given time has passed.</summary>
        public static void Wait(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds * 60)); i < n && !QuitRequested; i++) Step(1f / 60f);
        }

        public static void Step(float dt)
        {
            inFrame = true;
            frame++;
            Input.BeginFrame();
            Time.unscaledDeltaTime = dt;
            // deltaTime is not capped by Time.maximumDeltaTime here, unlike Unity, so one long
            // step runs every fixed step it covers: Step(0.1f) at a fixedDeltaTime of 0.02 runs
            // FixedUpdate five times.
            Time.deltaTime = dt * Time.timeScale;
            realtime += dt;
            time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            RunStarts();
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !c.endOfFrame && Ready(c)) Advance(c);
            }
            Render();
            foreach (AudioSource a in Live<AudioSource>()) a.Advance(dt);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.endOfFrame) { c.endOfFrame = false; Advance(c); }
            }
            EndOfFrame();
            Input.EndFrame();
            inFrame = false;
        }

        public static void KeyDown(KeyCode key) => Input.pendingDown.Add(key);
        public static void KeyUp(KeyCode key) => Input.pendingUp.Add(key);

        public static void Touch(TouchPhase phase, bool overUI = false) =>
            Input.pendingTouches.Add(new Touch { phase = phase, fingerId = 0, overUI = overUI });

        public static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            // A click reaches only the handlers on this object, with no raycast or interactable
            // check; Unity's event system sends it to the nearest object up the hierarchy that has
            // a handler.
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) Guard(() => h.OnPointerClick(new PointerEventData(EventSystem.current)));
            AfterCall();
        }

        public static void Select(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (ISelectHandler h in go.GetComponents<ISelectHandler>()) Guard(() => h.OnSelect(new BaseEventData(EventSystem.current)));
            AfterCall();
        }

        /// <summary>A contact between two colliders, sent to both after every pending Start, as
        /// physics messages come; the normal is the one the first object sees.</summary>
        public static void Collide(GameObject a, GameObject b, Vector3 normal) => Contact(a, b, normal, "OnCollisionEnter");
        public static void Leave(GameObject a, GameObject b) => Contact(a, b, Vector3.zero, "OnCollisionExit");

        public static void Trigger(GameObject a, GameObject b)
        {
            RunStarts();
            if (!Touching(a, b)) return;
            // Neither a Rigidbody nor an isTrigger collider is needed for this message here,
            // unlike Unity's physics, and only scripts on the two objects receive it.
            Broadcast(a, "OnTriggerEnter", b.GetComponent<Collider>());
            Broadcast(b, "OnTriggerEnter", a.GetComponent<Collider>());
            AfterCall();
        }

        static void Contact(GameObject a, GameObject b, Vector3 normal, string message)
        {
            RunStarts();
            if (!Touching(a, b)) return;
            Physics.Contact(a, b, normal, message == "OnCollisionEnter");
            // As with triggers, no Rigidbody is needed here; each side's Collision carries the
            // other object and the normal turned to face it.
            Broadcast(a, message, new Collision(b, normal));
            Broadcast(b, message, new Collision(a, -normal));
            AfterCall();
        }

        static bool Touching(GameObject a, GameObject b)
        {
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            return a.activeInHierarchy && b.activeInHierarchy && ca != null && cb != null && ca.enabled && cb.enabled;
        }

        public static void Focus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
            AfterCall();
        }

        /// <summary>Everything back to a fresh start: objects, scenes, time, input, settings, and
        /// the game's static fields (as a domain reload would).</summary>
        public static void Reset()
        {
            foreach (GameObject go in world.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            world.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            delayed.Clear();
            builders.Clear();
            Errors.Clear();
            activeScene = pendingScene = -1;
            frame = 0;
            time = realtime = fixedAccumulator = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Screen.width = 1334;
            Screen.height = 750;
            Application.Reset();
            Social.Active = null;
            RenderTexture.temporaryCount = 0;
            Graphics.blits.Clear();
            SceneManager.Clear();
            ReloadStatics();
        }

        static void ReloadStatics()
        {
            Assembly engine = typeof(Host).Assembly;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != engine && a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name));
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                if (type.ContainsGenericParameters || type.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
                if (type.TypeInitializer == null) continue;
                // TypeInitializer.Invoke does nothing once the initializer has run (.NET 8+): call it through IL.
                var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
                System.Reflection.Emit.ILGenerator il = rerun.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }

        // ---- the engine's own part ----

        internal static void Register(GameObject go)
        {
            go.inWorld = true;
            world.Add(go);
            built?.Add(go);
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, m_active = source.m_active };
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1)) go.components.Add(c.CloneFor(go));
            foreach (Transform child in source.transform.children.ToArray()) Clone(child.gameObject, go.transform);
            return go;
        }

        /// <summary>Gives a new object (and its children) their Awake and OnEnable at once.</summary>
        internal static void Enter(GameObject go)
        {
            if (!building && go.inWorld && go.activeInHierarchy) Propagate(go, true);
        }

        internal static void Propagate(GameObject go, bool active, bool root = true)
        {
            if (!go.inWorld || building || (!root && !go.m_active)) return;
            foreach (Component c in go.components.ToArray())
            {
                if (active) Activate(c);
                else Deactivate(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Propagate(child.gameObject, active, false);
        }

        internal static void Activate(Component c)
        {
            if (c.live || c.destroyed || !c.gameObject.activeInHierarchy) return;
            c.live = true;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
        }

        static void Deactivate(Component c)
        {
            if (!c.live) return;
            c.live = false;
            if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
            foreach (Coroutine r in coroutines.Where(r => r.owner == c)) r.done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                world.Remove(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Deactivate(c);
            if (c.awoken) Send(c, "OnDestroy");
            foreach (Coroutine r in coroutines.Where(r => r.owner == c)) r.done = true;
            c.destroyed = true;
        }

        internal static void DoLoadScene(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in world.ToArray())
            {
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            }
            coroutines.RemoveAll(c => c.done);
            if (!builders.TryGetValue(index, out Action builder)) throw new ArgumentException("No scene registered for build index " + index);
            activeScene = index;
            Time.timeSinceLevelLoad = 0;
            built = new List<GameObject>();
            building = true;
            try { builder(); }
            finally { building = false; }
            List<GameObject> created = built;
            built = null;
            foreach (GameObject go in created)
            {
                if (!go.inWorld || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) Activate(c);
            }
            Guard(SceneManager.Loaded);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitFor != null) return c.waitFor.done;
            return c.frame < frame && time >= c.resumeAt && realtime >= c.resumeAtRealtime;
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.frame = frame;
            c.resumeAt = c.resumeAtRealtime = 0;
            c.waitFor = null;
            // Any other value, WaitForFixedUpdate or a CustomYieldInstruction such as WaitUntil
            // included, resumes on the next frame as null does, whereas Unity waits on those.
            switch (c.routine.Current)
            {
                case WaitForSeconds w: c.resumeAt = time + w.seconds; break;
                case WaitForSecondsRealtime w: c.resumeAtRealtime = realtime + w.seconds; break;
                case WaitForEndOfFrame _: c.endOfFrame = true; break;
                case Coroutine other: c.waitFor = other; break;
            }
        }

        static void RunStarts()
        {
            foreach (Component c in world.ToArray().Where(g => g.activeInHierarchy && !g.pendingDestroy).SelectMany(g => g.components.ToArray()))
            {
                if (c.awoken && !c.started && !c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
        }

        static IEnumerable<T> Live<T>() where T : Component =>
            world.ToArray().Where(g => g.activeInHierarchy && !g.pendingDestroy).SelectMany(g => g.components.ToArray()).OfType<T>().Where(c => !c.destroyed);

        /// <summary>Sends a message to every started, enabled script of every active object.</summary>
        static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour m in Live<MonoBehaviour>())
            {
                if ((m.started || message == "OnApplicationFocus") && m.enabled && m.gameObject.activeInHierarchy && !m.destroyed) Send(m, message, arg);
            }
        }

        static void Broadcast(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Send(c, message, arg);
            }
        }

        static void Render()
        {
            Graphics.blits.Clear();
            foreach (Camera cam in Live<Camera>().Where(c => c.enabled).ToArray())
            {
                Broadcast(cam.gameObject, "OnPreRender", null);
                // Each enabled script with OnRenderImage gets the same fresh source and the
                // camera's target texture as destination, instead of the chained images Unity
                // passes from one effect to the next.
                if (cam.gameObject.GetComponents<MonoBehaviour>().Any(m => FindMethod(m.GetType(), "OnRenderImage") != null))
                {
                    RenderTexture source = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24);
                    foreach (MonoBehaviour m in cam.gameObject.GetComponents<MonoBehaviour>())
                    {
                        if (m.enabled) Send(m, "OnRenderImage", source, cam.targetTexture);
                    }
                }
            }
        }

        static void EndOfFrame()
        {
            foreach (var d in delayed.Where(d => d.time <= time).ToArray())
            {
                delayed.Remove(d);
                Object.Destroy(d.obj);
            }
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                // Destroys asked for during the frame are carried out here, after rendering and
                // the end-of-frame coroutines, while Unity completes them before rendering;
                // destroys requested while destroying (say from OnDestroy) are looped until none
                // remain.
                foreach (Object o in batch) DestroyNow(o);
            }
            coroutines.RemoveAll(c => c.done);
            if (pendingScene >= 0) DoLoadScene(pendingScene);
        }

        /// <summary>Host calls between frames settle like the end of a frame: destroys and scene loads.</summary>
        static void AfterCall()
        {
            if (!inFrame) EndOfFrame();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            }
            return methods[(type, name)] = m;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return;
            int n = m.GetParameters().Length;
            Guard(() => m.Invoke(c, n == 0 ? null : args.Take(n).ToArray()));
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogError(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
            }
        }
    }
}
