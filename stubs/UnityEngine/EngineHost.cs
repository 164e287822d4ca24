// Stand-in for the Unity engine's player loop (not Unity's own code): the frame loop that the start
// drives, with scene loading, MonoBehaviour messages, coroutines, instantiation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double wakeTime;
            public long wakeFrame;
        }

        class PendingDestroy
        {
            public Object target;
            public double dueTime;
        }

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly List<Action> endOfFrame = new List<Action>();
        static bool building;
        static int pendingScene = -1;
        static long frame;

        /// <summary>
        /// Every frame advances game time by a fixed 1/30 s, whereas Unity's frame time follows the
        /// real clock, so waits and delays here take an exact number of frames.
        /// </summary>
        public static float FrameStep { get; } = 1f / 30f;
        public static double GameTime { get; private set; }
        public static double LevelLoadTime { get; private set; }

        /// <summary>
        /// The builder makes the scene's objects; it runs each time that scene loads.
        /// </summary>
        public static void RegisterScene(int index, Action builder)
        {
            sceneBuilders[index] = builder;
        }

        /// <summary>
        /// Loads a scene at once, as the player does with the first scene.
        /// </summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject root in new List<GameObject>(roots))
            {
                MarkDestroyed(root);
            }
            roots.Clear();
            LevelLoadTime = GameTime;
            building = true;
            try
            {
                sceneBuilders[index]();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                Awake(behaviour);
            }
        }

        /// <summary>
        /// What SceneManager.LoadScene asks: the load happens at the end of the current frame.
        /// </summary>
        internal static void RequestScene(int index)
        {
            pendingScene = index;
        }

        /// <summary>
        /// One frame: Start for scripts not yet started, Update, coroutines, then the destructions
        /// and the scene load that fall due.
        /// </summary>
        public static void Step()
        {
            frame++;
            GameTime += FrameStep;
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Awake(behaviour);
                    behaviour.started = true;
                    // Only Start and Update are sent each frame; Unity also sends messages such as
                    // OnEnable, FixedUpdate and LateUpdate, which scripts never receive here.
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
            StepRoutines();
            foreach (Action action in new List<Action>(endOfFrame))
            {
                endOfFrame.Remove(action);
                action();
            }
            Input.mouseDown = false;
            Input.mouseUp = false;
            DestroyDue();
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                LoadScene(scene);
            }
        }

        public static void Run(double seconds)
        {
            long frames = (long)Math.Round(seconds / FrameStep);
            for (long i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                Send(behaviour, "OnApplicationPause", paused);
            }
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                Send(behaviour, "OnApplicationQuit");
            }
        }

        /// <summary>
        /// The mouse for the coming frame; the button's down and up follow from the last state.
        /// </summary>
        public static void SetMouse(bool held, float x, float y)
        {
            Input.mouseDown = held && !Input.mouseHeld;
            Input.mouseUp = !held && Input.mouseHeld;
            Input.mouseHeld = held;
            Input.mousePosition = new Vector3(x, y, 0f);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>
        /// The root objects of the loaded scene, in order.
        /// </summary>
        public static List<GameObject> Roots()
        {
            return new List<GameObject>(roots);
        }

        /// <summary>
        /// The object at a "/" path from a root's name, inactive ones included; null if none
        /// (nothing is created).
        /// </summary>
        public static GameObject FindPath(string path)
        {
            string[] parts = path.Split('/');
            GameObject current = roots.Find(r => r.name == parts[0]);
            for (int i = 1; i < parts.Length && current != null; i++)
            {
                Transform child = current.transform.children.Find(t => t.owner.name == parts[i]);
                current = child == null ? null : child.owner;
            }
            return current;
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
            SetInScene(go, true);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            go.inScene = inScene;
            foreach (Transform child in go.transform.children)
            {
                SetInScene(child.owner, inScene);
            }
        }

        internal static void MakeAsset(GameObject go)
        {
            RemoveRoot(go);
            SetInScene(go, false);
        }

        internal static void ComponentAdded(Component component)
        {
            if (!building && component is MonoBehaviour behaviour && component.gameObject.inScene && component.gameObject.activeInHierarchy)
            {
                Awake(behaviour);
            }
        }

        /// <summary>
        /// Instantiate: the object, its children and its components with their field values, named
        /// "X(Clone)", at the root of the scene.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CloneTree(source);
            copy.name = source.name + "(Clone)";
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            AddActiveBehaviours(copy, behaviours);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Awake(behaviour);
            }
            if (original is GameObject)
            {
                return copy;
            }
            return copy.components[source.components.IndexOf((Component)original)];
        }

        static GameObject CloneTree(GameObject source)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            RectTransform from = (RectTransform)source.transform;
            RectTransform to = (RectTransform)copy.transform;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component component = CloneComponent(source.components[i]);
                component.owner = copy;
                copy.components.Add(component);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.owner).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static Component CloneComponent(Component source)
        {
            Component copy = source.Copy();
            if (copy is MonoBehaviour behaviour)
            {
                behaviour.awoken = false;
                behaviour.started = false;
            }
            if (copy is Animator animator)
            {
                animator.triggers = new List<string>(animator.triggers);
            }
            return copy;
        }

        /// <summary>
        /// For what answers after the call that asked for it, as a service does.
        /// </summary>
        internal static void AtEndOfFrame(Action action)
        {
            endOfFrame.Add(action);
        }

        internal static void ScheduleDestroy(Object target, float seconds)
        {
            if (!ReferenceEquals(target, null))
            {
                pendingDestroys.Add(new PendingDestroy { target = target, dueTime = GameTime + seconds });
            }
        }

        static void DestroyDue()
        {
            foreach (PendingDestroy pending in new List<PendingDestroy>(pendingDestroys))
            {
                if (pending.dueTime <= GameTime + 1e-6)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.target);
                }
            }
        }

        /// <summary>
        /// No OnDestroy message reaches the scripts of a destroyed object, unlike Unity, which
        /// calls it on each of them.
        /// </summary>
        static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                Transform parent = go.transform.parentTransform;
                if (!ReferenceEquals(parent, null))
                {
                    parent.children.Remove(go.transform);
                }
                RemoveRoot(go);
                MarkDestroyed(go);
            }
            else if (target is Component component)
            {
                component.owner.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                target.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.owner);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
            {
                routines.Add(routine);
            }
            return new Coroutine();
        }

        static void StepRoutines()
        {
            foreach (Routine routine in new List<Routine>(routines))
            {
                // A coroutine stops here only when its owner is destroyed; in Unity it also stops
                // when the owner's object is deactivated.
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (frame >= routine.wakeFrame && GameTime + 1e-6 >= routine.wakeTime && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// Runs the routine to its next yield; false when it has ended.
        /// </summary>
        static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in coroutine of " + routine.owner.GetType().Name + ": " + e);
                return false;
            }
            WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
            routine.wakeFrame = frame + 1;
            // Only WaitForSeconds delays past the next frame. Any other yielded value, such as a
            // nested enumerator or WaitForEndOfFrame, resumes one frame later here, whereas Unity
            // waits for the nested routine to finish or for the frame's end.
            routine.wakeTime = wait == null ? 0 : GameTime + wait.seconds;
            return true;
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in roots)
            {
                AddActiveBehaviours(root, list);
            }
            return list;
        }

        static void AddActiveBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.active)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    list.Add(behaviour);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                AddActiveBehaviours(child.owner, list);
            }
        }

        static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Calls the message by name, private ones included, as Unity does. An exception is printed
        /// and the frame goes on.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type type = behaviour.GetType();
            string key = type.FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                Type[] parameterTypes = Array.ConvertAll(args, a => a.GetType());
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameterTypes, null);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + type.Name + "." + message + ": " + e.InnerException);
            }
        }
    }
}
