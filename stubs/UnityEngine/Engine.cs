// Stand-in for the Unity engine: the frame loop, copies of hierarchies, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // Every object of the scene, in the order it was created.
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(GameObject obj, float due)> destroys = new List<(GameObject, float)>();
        internal static string sceneToLoad;
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
        }

        // One frame in Unity's order. What a frame creates starts, and collides, from the next one.
        public static void Frame(float seconds)
        {
            Time.advance(seconds);
            List<GameObject> live = liveObjects();
            List<MonoBehaviour> fresh = behaviours(live).Where(b => !b.started).ToList();
            // Awake runs only in the first frame after a behaviour appears, followed at once by
            // Start; Unity calls Awake as soon as an active object is created or the component is
            // added.
            fresh.ForEach(b => send(b, "Awake"));
            foreach (MonoBehaviour b in fresh)
            {
                b.started = true;
                send(b, "Start");
            }
            // Unlike Unity, no Rigidbody2D is needed for OnCollisionEnter2D, and OnCollisionStay2D
            // and OnCollisionExit2D are never sent.
            collide(live.SelectMany(o => o.components.OfType<Collider2D>()).ToList());
            startedBehaviours().ForEach(b => send(b, "Update"));
            foreach (Routine r in routines.ToList())
            {
                // A routine whose object is inactive is only skipped and carries on once the
                // object is live again; in Unity, deactivating the object stops its coroutines.
                if (r.owner.gameObject.activeInHierarchy && Time.time >= r.resumeAt)
                {
                    resume(r);
                }
            }
            startedBehaviours().ForEach(b => send(b, "LateUpdate"));
            foreach (var due in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(due);
                remove(due.obj);
            }
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                Load(scene);
            }
            Input.endFrame();
        }

        // Destroys every object of the scene, then runs the scene's builder.
        public static void Load(string scene)
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            destroys.Clear();
            routines.Clear();
            touching.Clear();
            SceneManager.scenes[scene]();
        }

        // The live objects, in creation order.
        internal static List<GameObject> liveObjects() => objects.Where(o => o.activeInHierarchy).ToList();

        static IEnumerable<MonoBehaviour> behaviours(IEnumerable<GameObject> live) => live.SelectMany(o => o.components.OfType<MonoBehaviour>());

        static List<MonoBehaviour> startedBehaviours() => behaviours(liveObjects()).Where(b => b.started).ToList();

        // Calls a message method, private ones too; an exception is logged and the frame goes on.
        static void send(object target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = messages[key] = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        // A collider whose object has OnCollisionEnter2D hears of each other box that begins to overlap it.
        static void collide(List<Collider2D> colliders)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in colliders)
            {
                foreach (Collider2D b in colliders.Where(b => b != a && a.overlaps(b)))
                {
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => send(m, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject }));
                    }
                }
            }
            touching = now;
        }

        internal static void resume(Routine r)
        {
            routines.Remove(r);
            if (r.steps.MoveNext())
            {
                r.resumeAt = Time.time + (r.steps.Current is WaitForSeconds wait ? wait.seconds : 0f);
                routines.Add(r);
            }
        }

        static void remove(GameObject obj)
        {
            obj.destroyed = true;
            objects.Remove(obj);
            routines.RemoveAll(r => r.owner.gameObject == obj);
            obj.transform.children.ToList().ForEach(c => remove(c.gameObject));
            obj.transform.parent = null;
        }

        // Copies the hierarchy: each component is a new instance whose public fields are copied, and
        // a reference into the copied hierarchy, also in an array, points to its copy.
        internal static GameObject copy(GameObject original, Transform parent)
        {
            // Unity's Instantiate also copies private fields marked SerializeField and calls Awake
            // on the copy at once; here only public fields are copied, and Awake waits for the
            // next Frame.
            var copies = new Dictionary<object, object>();
            GameObject root = clone(original, parent, copies);
            root.name = original.name + "(Clone)";
            root.activeSelf = true;
            foreach (var pair in copies.Where(p => p.Key is Component))
            {
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    field.SetValue(pair.Value, repoint(field.GetValue(pair.Key), copies));
                }
            }
            return root;
        }

        static GameObject clone(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copies[original] = copy;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (Component part in original.components)
            {
                Component partCopy = (Component)Activator.CreateInstance(part.GetType());
                copy.attach(partCopy);
                copies[part] = partCopy;
            }
            foreach (Transform child in original.transform.children)
            {
                clone(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        static object repoint(object value, Dictionary<object, object> copies)
        {
            if (value is Array array)
            {
                Array result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(repoint(array.GetValue(i), copies), i);
                }
                return result;
            }
            return value != null && copies.TryGetValue(value, out object copy) ? copy : value;
        }
    }
}
