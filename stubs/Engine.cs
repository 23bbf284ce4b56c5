// Stand-in for the Unity engine (not Unity's code): the host's part. The scene, the frame loop that
// calls the scripts' messages by name, Instantiate's copying, and the calls that the start and the
// tests drive it with (Step, MakePrefab, Screen, Clear).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Runs one frame: physics, pointer clicks, Start and Update, then the frame's destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Physics2D.Simulate(deltaTime);
            Input.Click();

            var behaviours = scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<Behaviour>().ToList();
            foreach (var behaviour in behaviours.Where(Live).Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && Live(b)))
            {
                Send(behaviour, "Update");
            }

            while (doomed.Count > 0)
            {
                var batch = doomed.ToArray();
                doomed.Clear();
                foreach (var go in batch)
                {
                    Kill(go);
                }
            }
            Input.down.Clear();
        }

        private static bool Live(Behaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static void Kill(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            foreach (var component in go.components)
            {
                if (component.awoken)
                {
                    Send(component, "OnDestroy");
                }
                component.destroyed = true;
            }
            go.destroyed = true;
            go.inScene = false;
            scene.Remove(go);
            go.transform.SetParent(null);
        }

        internal static void Awake(GameObject go)
        {
            foreach (var component in go.components.ToArray().Where(c => !c.awoken))
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            foreach (var child in go.transform.children.ToArray().Where(c => c.gameObject.activeSelf))
            {
                Awake(child.gameObject);
            }
        }

        /// <summary>Calls a message by name, private ones included; like Unity, an exception is logged.</summary>
        internal static void Send(Component component, string message, params object[] args)
        {
            var key = (component.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = component.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(message, Members);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Copies the object with its children and components: each copy is newly constructed, then gets
        /// the serialized fields, with references into the copied tree pointing at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (var pair in copies.Where(p => p.Key is Component))
            {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Members).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object obj && copies.TryGetValue(obj, out var inside) ? inside : value);
                    }
                }
            }
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeInHierarchy)
            {
                Awake(copy);
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { layer = original.layer, tag = original.tag, activeSelf = original.activeSelf };
            foreach (var component in original.components)
            {
                copies[component] = copy.Attach(component.GetType());
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>Keeps the object out of the scene, as a prefab asset: it only serves as an original.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            scene.Remove(go);
            go.inScene = false;
            go.activeSelf = true;
            return go;
        }

        /// <summary>What the renderer would draw: each active object with a sprite or a text.</summary>
        public static string Screen()
        {
            return string.Join(Environment.NewLine, scene.Where(go => go.activeInHierarchy)
                .Select(go => (go, sprite: go.GetComponent<SpriteRenderer>(), text: go.GetComponent<TextMesh>()))
                .Where(d => d.sprite != null || d.text != null)
                .Select(d => $"{d.go.name} {(Vector2)d.go.transform.position} {(d.sprite != null ? d.sprite.sprite?.name : d.text.text)}"));
        }

        /// <summary>Empties the scene and the engine's state, as a fresh start would.</summary>
        public static void Clear()
        {
            scene.Clear();
            doomed.Clear();
            Physics2D.Clear();
            Resources.assets.Clear();
            Input.Clear();
            Time.time = 0;
        }
    }
}
