// Stand-in for Unity's player loop: the one static scene, its frames, messages, coroutines,
// Instantiate and Destroy. Not Unity. The public calls here are the stand-in's own, for the start and
// the tests: they do what a scene file, the editor and the engine's loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Steps;
            public float Until;
            public int Frame;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> Destroying = new List<GameObject>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static float _clock;
        private static int _frame;

        // runs one frame: wake, input, Start, Update, coroutines, animators, triggers, LateUpdate, visibility, destroy
        public static void RunFrame(float deltaTime)
        {
            _frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            _clock += Time.deltaTime;
            Wake(Live().ToList(), false);

            Input.Down = Input.Pressed;
            Input.Pressed = false;
            var camera = Camera.main;
            if (Input.Down && camera && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity))
            {
                Send(hit.collider.gameObject, "OnMouseDown");
            }

            Phase("Update");
            foreach (var routine in Routines.ToList())
            {
                if (Routines.Contains(routine) && routine.Frame < _frame && _clock >= routine.Until) Advance(routine);
            }
            foreach (var animator in Running<Animator>()) animator.Step();
            Triggers();
            Phase("LateUpdate");
            Visibility();

            foreach (var gameObject in Destroying.ToList().SelectMany(Tree))
            {
                gameObject.Destroyed = true;
                gameObject.transform.parent?.Children.Remove(gameObject.transform);
                Objects.Remove(gameObject);
            }
            Destroying.Clear();
            Routines.RemoveAll(r => !r.Owner);
            Touching.RemoveWhere(pair => !pair.Item1 || !pair.Item2);
            Input.Down = false;
        }

        // empties the scene, between tests
        public static void ClearScene()
        {
            foreach (var gameObject in Objects) gameObject.Destroyed = true;
            Objects.Clear();
            Destroying.Clear();
            Routines.Clear();
            Touching.Clear();
            Gizmos.Drawn.Clear();
            Time.timeScale = 1;
            _clock = 0;
            Input.Pressed = false;
        }

        // an asset outside the scene: it and its children never run, and finds don't see them
        public static GameObject MakePrefab(string name) => new GameObject(name) { IsPrefab = true };

        // what a scene file does for a private [SerializeField] field
        public static void SetField(object target, string name, object value)
        {
            var type = target.GetType();
            while (type.GetField(name, Members) == null) type = type.BaseType;
            type.GetField(name, Members).SetValue(target, value);
        }

        // the left mouse button goes down at a screen point in the next frame
        public static void PressMouse(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.Pressed = true;
        }

        internal static IEnumerable<GameObject> Live() => Objects.Where(o => o.InScene);

        internal static IEnumerable<T> Running<T>() where T : Component =>
            Live().Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<T>())
                .Where(c => !(c is Behaviour b) || b.enabled).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.Children.ToList().SelectMany(c => Tree(c.gameObject)));

        private static void Phase(string message)
        {
            foreach (var behaviour in Running<MonoBehaviour>().Where(b => !b.Started))
            {
                behaviour.Started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Running<MonoBehaviour>().Where(b => b.Started))
            {
                Send(behaviour, message);
            }
        }

        // Awake (once) then OnEnable, component by component; all: OnEnable for the woken ones too
        internal static void Wake(IEnumerable<GameObject> gameObjects, bool all)
        {
            foreach (var gameObject in gameObjects.ToList().Where(o => o.activeInHierarchy))
            {
                foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToList().Where(b => all || !b.Awoken))
                {
                    if (!behaviour.Awoken)
                    {
                        behaviour.Awoken = true;
                        Send(behaviour, "Awake");
                    }
                    if (behaviour.enabled) Send(behaviour, "OnEnable");
                }
            }
        }

        internal static void Sleep(GameObject root)
        {
            foreach (var behaviour in Tree(root).SelectMany(o => o.Components.OfType<MonoBehaviour>()).Where(b => b.Awoken && b.enabled))
            {
                Send(behaviour, "OnDisable");
            }
            Routines.RemoveAll(r => !r.Owner.gameObject.activeInHierarchy);
        }

        // a message by name to the object's MonoBehaviours, whatever the method's visibility
        internal static void Send(GameObject gameObject, string message, params object[] args)
        {
            foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, args);
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethods(Members).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                Methods[key] = method;
            }
            // The method's return value is dropped, so an IEnumerator Start or Awake is never run
            // as a coroutine, unlike in Unity, which starts it as one.
            method?.Invoke(behaviour, args);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { Owner = owner, Steps = steps };
            Routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        // null waits a frame; WaitForSeconds waits scaled time
        private static void Advance(Routine routine)
        {
            if (!routine.Steps.MoveNext())
            {
                Routines.Remove(routine);
                return;
            }
            routine.Frame = _frame;
            routine.Until = routine.Steps.Current is WaitForSeconds wait ? _clock + wait.Seconds : _clock;
        }

        // a copy of the tree: new components taking the public and [SerializeField] fields, woken at once
        internal static GameObject Clone(GameObject original, Transform parent, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Members).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        // Instances of plain serializable classes stay shared between the original
                        // and the copy, unlike Unity's Instantiate, which copies them by value.
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.InScene) Wake(Tree(copy), false);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.Components.Skip(1))
            {
                map[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (var child in original.transform.Children)
            {
                CopyTree(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        // references into the copied tree point to the copy; lists and arrays are copied; the rest is shared
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out var copy):
                    return copy;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }

        private static void Triggers()
        {
            var colliders = Running<Collider>();
            foreach (var a in colliders)
            {
                // When a pair stops overlapping, it is only dropped from Touching: no
                // OnTriggerExit is sent, and no OnTriggerStay is ever sent, whereas Unity sends
                // both. Unity also needs a Rigidbody on one side, which this check does not look
                // for.
                foreach (var b in colliders.SkipWhile(c => c != a).Skip(1).Where(c => a.isTrigger || c.isTrigger))
                {
                    if (a.Gap(b.transform.position, b.Half, b.Radius) > 0) Touching.Remove((a, b));
                    else if (Touching.Add((a, b)))
                    {
                        Send(a.gameObject, "OnTriggerEnter", b);
                        Send(b.gameObject, "OnTriggerEnter", a);
                    }
                }
            }
        }

        private static void Visibility()
        {
            var camera = Camera.main;
            foreach (var renderer in Running<Renderer>())
            {
                // Visibility here depends only on Camera.main and the renderer's position, unlike
                // Unity, which tests the renderer's bounds against every camera, including the
                // Scene view.
                var seen = camera && camera.Sees(renderer.transform.position);
                if (seen == renderer.Visible) continue;
                renderer.Visible = seen;
                Send(renderer.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }
}
