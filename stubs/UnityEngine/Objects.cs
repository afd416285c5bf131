// Stand-in for the Unity engine: objects, components, transforms and the live-object rules.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity overloads == so that a destroyed object equals null; this stub keeps plain reference
    /// equality.
    /// </summary>
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        public string name;

        public int GetInstanceID() => id;

        // Copies the whole hierarchy; see Engine.copy.
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.copy(original, parent);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Engine.copy(original, parent);
            // The rotation argument is ignored here, whereas Unity applies it to the copy.
            copy.transform.position = position;
            return copy;
        }

        // Takes effect at the end of the frame, or once t seconds of game time have passed.
        public static void Destroy(GameObject obj, float t = 0f)
        {
            Engine.destroys.Add((obj, Time.time + t));
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        // Live: active with all its parents and not destroyed.
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T part = new T();
            attach(part);
            return part;
        }

        internal void attach(Component part)
        {
            part.gameObject = this;
            components.Add(part);
        }

        /// <summary>
        /// The Transform is not in components, so GetComponent&lt;Transform&gt;() gives null here,
        /// unlike Unity, which returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs the routine at once up to its first yield; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.resume(new Engine.Routine { owner = this, steps = routine });
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 eulerAngles;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Setting parent keeps localPosition, so the world position moves. Unity's parent
                // property keeps the world position instead.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        // Adds the parents' localPositions; their rotation and scale are not applied.
        public Vector3 position
        {
            get
            {
                Vector3 p = parent == null ? new Vector3() : parent.position;
                return new Vector3(p.x + localPosition.x, p.y + localPosition.y, p.z + localPosition.z);
            }
            set
            {
                Vector3 p = parent == null ? new Vector3() : parent.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        // Each angle is kept in [0, 360).
        public Vector3 localEulerAngles
        {
            get => eulerAngles;
            set => eulerAngles = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles = new Vector3(eulerAngles.x + xAngle, eulerAngles.y + yAngle, eulerAngles.z + zAngle);
        }

        public Transform GetChild(int index) => children[index];

        static float wrap(float angle)
        {
            angle %= 360f;
            if (angle < 0f)
            {
                angle += 360f;
            }
            return angle >= 360f ? 0f : angle;
        }
    }
}
