// Stand-in for UnityEngine's scene objects (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, ScriptableObject): not Unity, only what src/ calls; StandIn runs them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool Destroyed;

        // a destroyed object counts as null, as in Unity
        public static implicit operator bool(Object o) => !(o is null) && !o.Destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            StandIn.Clone(original, parent, original.transform.localPosition, original.transform.localRotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            StandIn.Clone(original, null, position, rotation);

        /// <summary>
        /// The cast to GameObject makes destroying a component throw here, whereas Unity's Destroy
        /// also removes a single component.
        /// </summary>
        public static void Destroy(Object obj) => StandIn.Destroying.Add((GameObject)obj);

        public static T FindAnyObjectByType<T>() where T : Object =>
            StandIn.Live().Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsPrefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            StandIn.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !Destroyed && !(transform.parent is null ? IsPrefab : !transform.parent.gameObject.InScene);

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var was = activeInHierarchy;
            activeSelf = value;
            if (!InScene || was == activeInHierarchy) return;
            if (value) StandIn.Wake(StandIn.Tree(this), true);
            else StandIn.Sleep(this);
        }

        public void SendMessage(string methodName) => StandIn.Send(this, methodName);

        /// <summary>
        /// A tag with no object gives null in this stub, and so does an undefined tag, which Unity
        /// rejects with an exception.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            StandIn.Live().Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, Started;

        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }

    // position and rotation only: no scale
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        // the world position stays, as with Unity's parent setter
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        /// <summary>
        /// Only direct children are matched by exact name; Unity's Find also takes slash-separated
        /// paths such as "Arm/Hand".
        /// </summary>
        public Transform Find(string name) => Children.FirstOrDefault(c => c.gameObject.name == name);
    }
}
