// Stand-in for the engine's player loop (a stand-in-only class; Unity has no such API): the registry
// of GameObjects, the lifecycle messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy),
// coroutines, Invoke timers and pending destroys, and the calls through which the host loads the
// scene, runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public MethodInfo Method;
            public double Due;
        }

        private sealed class TimedDestroy
        {
            public Object Target;
            public double Due;
        }

        // Every GameObject of the scene, in creation order.
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly List<TimedDestroy> TimedDestroys = new List<TimedDestroy>();
        // Objects whose OnDisable/OnDestroy messages are running.
        private static readonly HashSet<Object> Destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();

        // ===== Host calls =====

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        // Runs the [RuntimeInitializeOnLoadMethod(BeforeSceneLoad)] methods, then build() (which
        // creates the scene's objects), then the AfterSceneLoad (or default) ones.
        public static void LoadScene(Action build)
        {
            var before = new List<MethodInfo>();
            var after = new List<MethodInfo>();
            foreach (Assembly assembly in ScriptAssemblies(build.Method.Module.Assembly))
            {
                foreach (Type type in LoadableTypes(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && method.GetParameters().Length == 0)
                        {
                            (attribute.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? before : after).Add(method);
                        }
                    }
                }
            }

            RunStaticMethods(before);
            build();
            RunStaticMethods(after);
        }

        // One frame of `seconds` real time: Start, Update, coroutines, Invoke timers, destroys.
        public static void RunFrame(float seconds)
        {
            Time.Advance(seconds);

            // Start: components active and enabled that have not started (created or activated
            // before this frame).
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (!behaviour.started && behaviour.onEnableCalled && !behaviour.isDestroyed)
                {
                    behaviour.started = true;
                    SendMessage(behaviour, "Start");
                }
            }

            // Update is the only per-frame message this loop sends; Unity's player loop also sends
            // FixedUpdate and LateUpdate, which no component gets here.
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (behaviour.started && behaviour.onEnableCalled && !behaviour.isDestroyed)
                {
                    SendMessage(behaviour, "Update");
                }
            }

            // Coroutines resume at the earliest in the frame after their last step.
            int frame = Time.frameCount;
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (!IsAlive(coroutine.owner))
                {
                    coroutine.done = true;
                }
                else if (coroutine.stepFrame < frame && coroutine.IsReady)
                {
                    coroutine.Step();
                }
            }
            Coroutines.RemoveAll(c => c.done);

            foreach (PendingInvoke invoke in Invokes.OrderBy(i => i.Due).ToArray())
            {
                if (Time.timeD < invoke.Due)
                {
                    continue;
                }
                Invokes.Remove(invoke);
                if (IsAlive(invoke.Owner))
                {
                    Call(invoke.Owner, invoke.Method);
                }
            }

            foreach (TimedDestroy timed in TimedDestroys.ToArray())
            {
                if (Time.timeD >= timed.Due)
                {
                    TimedDestroys.Remove(timed);
                    PendingDestroys.Add(timed.Target);
                }
            }
            ProcessPendingDestroys();

            Input.EndFrame();
        }

        // Mouse button 0 goes down at `position` (GetMouseButtonDown is true during the next frame).
        public static void Press(Vector2 position)
        {
            Input.mousePosition = position;
            if (!Input.buttonHeld)
            {
                Input.buttonHeld = true;
                Input.buttonDown = true;
            }
        }

        public static void Move(Vector2 position)
        {
            Input.mousePosition = position;
        }

        public static void Release()
        {
            if (Input.buttonHeld)
            {
                Input.buttonHeld = false;
                Input.buttonUp = true;
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        // Ends the play session: every object is destroyed at once without messages; coroutines,
        // timers and input are cleared; time back to 0, timeScale 1, screen 1080 x 1920.
        public static void Reset()
        {
            foreach (GameObject gameObject in Objects)
            {
                gameObject.isDestroyed = true;
                foreach (Component component in gameObject.components)
                {
                    component.isDestroyed = true;
                }
            }
            Objects.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroys.Clear();
            TimedDestroys.Clear();
            Destroying.Clear();
            Input.Reset();
            Time.Reset();
            SetScreenSize(1080, 1920);
        }

        // ===== Registry =====

        internal static void Register(GameObject gameObject)
        {
            Objects.Add(gameObject);
        }

        internal static void Register(List<GameObject> gameObjects)
        {
            Objects.AddRange(gameObjects);
        }

        // Components of the objects active in the hierarchy, in creation order (safe while objects
        // are created).
        internal static IEnumerable<Component> ActiveComponents()
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                GameObject gameObject = Objects[i];
                if (gameObject.isDestroyed || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                List<Component> components = gameObject.components;
                for (int j = 0; j < components.Count; j++)
                {
                    if (!components[j].isDestroyed)
                    {
                        yield return components[j];
                    }
                }
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return ActiveComponents().OfType<MonoBehaviour>().ToList();
        }

        private static bool IsAlive(MonoBehaviour behaviour)
        {
            return !behaviour.isDestroyed && behaviour.gameObjectRef != null && !behaviour.gameObjectRef.isDestroyed
                   && behaviour.gameObjectRef.activeInHierarchy;
        }

        // ===== Activation =====

        // `root` just became active in the hierarchy: its flags are set; Awake (once) and OnEnable
        // go object by object, depth first, components in the order added.
        internal static void Activate(GameObject root)
        {
            var gameObjects = new List<GameObject>();
            CollectSubtree(root.transform, gameObjects);
            foreach (GameObject gameObject in gameObjects)
            {
                List<Component> components = gameObject.components;
                for (int i = 0; i < components.Count; i++)
                {
                    ActivateComponent(components[i]);
                }
            }
        }

        // Awake (once) and OnEnable of a component on an object active in the hierarchy.
        internal static void ActivateComponent(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || !IsAlive(behaviour))
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                SendMessage(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && IsAlive(behaviour))
            {
                behaviour.onEnableCalled = true;
                SendMessage(behaviour, "OnEnable");
            }
        }

        // `root` just became inactive in the hierarchy: OnDisable where OnEnable ran; coroutines
        // and Invoke timers of the subtree stop.
        internal static void Deactivate(GameObject root)
        {
            var gameObjects = new List<GameObject>();
            CollectSubtree(root.transform, gameObjects);
            foreach (GameObject gameObject in gameObjects)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        StopAll(behaviour);
                        Disable(behaviour);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour changed)
        {
            if (!(changed is MonoBehaviour behaviour) || !behaviour.awoken || !IsAlive(behaviour))
            {
                return;
            }
            if (behaviour.enabled && !behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = true;
                SendMessage(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled)
            {
                Disable(behaviour);
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                SendMessage(behaviour, "OnDisable");
            }
        }

        // `root` and its descendants whose own flag is set (an inactive child's subtree is skipped).
        private static void CollectSubtree(Transform root, List<GameObject> result)
        {
            result.Add(root.gameObject);
            foreach (Transform child in root.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    CollectSubtree(child, result);
                }
            }
        }

        private static void CollectAll(Transform root, List<GameObject> result)
        {
            result.Add(root.gameObject);
            foreach (Transform child in root.children.ToArray())
            {
                CollectAll(child, result);
            }
        }

        // ===== Destroy =====

        internal static void RequestDestroy(Object target, float delay)
        {
            if (delay > 0f)
            {
                TimedDestroys.Add(new TimedDestroy { Target = target, Due = Time.timeD + delay });
            }
            else if (!PendingDestroys.Contains(target))
            {
                PendingDestroys.Add(target);
            }
        }

        private static void ProcessPendingDestroys()
        {
            // OnDestroy may destroy more objects: those go too.
            for (int round = 0; round < 100 && PendingDestroys.Count > 0; round++)
            {
                Object[] batch = PendingDestroys.ToArray();
                PendingDestroys.Clear();
                foreach (Object target in batch)
                {
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.isDestroyed || Destroying.Contains(target))
            {
                return;
            }
            switch (target)
            {
                case GameObject gameObject:
                    DestroyGameObject(gameObject);
                    break;
                case Transform transform:
                    Debug.LogError("Can't destroy the Transform of '" + transform.name + "': destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        // OnDisable (where OnEnable ran) then OnDestroy (where Awake ran) for the whole subtree,
        // then the objects are gone and the root leaves its parent.
        private static void DestroyGameObject(GameObject root)
        {
            var gameObjects = new List<GameObject>();
            CollectAll(root.transform, gameObjects);
            foreach (GameObject gameObject in gameObjects)
            {
                Destroying.Add(gameObject);
            }

            foreach (GameObject gameObject in gameObjects)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        StopAll(behaviour);
                        Disable(behaviour);
                    }
                }
            }
            foreach (GameObject gameObject in gameObjects)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.awoken)
                    {
                        SendMessage(behaviour, "OnDestroy");
                    }
                }
            }

            foreach (GameObject gameObject in gameObjects)
            {
                foreach (Component component in gameObject.components)
                {
                    component.isDestroyed = true;
                    if (component is MonoBehaviour behaviour)
                    {
                        StopAll(behaviour);
                    }
                }
                gameObject.isDestroyed = true;
                Destroying.Remove(gameObject);
                Objects.Remove(gameObject);
            }
            root.transform.AttachTo(null);
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Destroying.Add(behaviour);
                StopAll(behaviour);
                Disable(behaviour);
                if (behaviour.awoken)
                {
                    SendMessage(behaviour, "OnDestroy");
                }
                StopAll(behaviour);
                Destroying.Remove(behaviour);
            }
            component.gameObjectRef?.components.Remove(component);
            component.isDestroyed = true;
        }

        // ===== Messages =====

        // A parameterless instance method of that name on the type or a base type, any visibility.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (MethodCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            MethodCache[(type, name)] = found;
            return found;
        }

        private static void SendMessage(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            if (method != null)
            {
                Call(behaviour, method);
            }
        }

        // Calls the method; an exception is logged and the loop goes on. A message that returns an
        // IEnumerator (e.g. `IEnumerator Start()`) runs as a coroutine.
        private static void Call(MonoBehaviour behaviour, MethodInfo method)
        {
            object result;
            try
            {
                result = method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.ReportException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine)
            {
                StartCoroutine(behaviour, routine, null);
            }
        }

        private static void RunStaticMethods(List<MethodInfo> methods)
        {
            foreach (MethodInfo method in methods)
            {
                try
                {
                    method.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.ReportException(e.InnerException ?? e);
                }
            }
        }

        // The loaded assemblies that use this stand-in, the build's assembly and the ones it
        // references (they may not be loaded yet).
        private static List<Assembly> ScriptAssemblies(Assembly buildAssembly)
        {
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            if (!assemblies.Contains(buildAssembly))
            {
                assemblies.Add(buildAssembly);
            }
            foreach (AssemblyName reference in buildAssembly.GetReferencedAssemblies())
            {
                if (assemblies.All(a => a.GetName().Name != reference.Name))
                {
                    try
                    {
                        assemblies.Add(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // Not loadable: it holds no scripts then.
                    }
                }
            }

            Assembly standIn = typeof(EngineHost).Assembly;
            string standInName = standIn.GetName().Name;
            return assemblies.Where(a => a == standIn || a.GetReferencedAssemblies().Any(r => r.Name == standInName)).ToList();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        // ===== Coroutines and Invoke =====

        // As Unity, a coroutine cannot start on an inactive GameObject.
        internal static bool CanStartCoroutine(MonoBehaviour behaviour)
        {
            if (!IsAlive(behaviour))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + behaviour.name + "' is inactive!");
                return false;
            }
            return true;
        }

        // Starts a coroutine: its first step runs at once.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!CanStartCoroutine(owner))
            {
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner) && coroutine.methodName == methodName)
                {
                    coroutine.done = true;
                }
            }
        }

        private static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                }
            }
            Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner));
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            MethodInfo method = FindMethod(owner.GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.timeD + time });
        }
    }
}
