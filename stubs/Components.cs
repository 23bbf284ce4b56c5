// Stand-in for the Unity engine (not Unity's code): the camera, drawing components, time, input with
// pointer clicks, logging, Resources and the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>One screen unit is one world unit around the camera; z is the distance in front of it.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Vector2 size;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { S, W, Mouse0, Mouse1 }

    /// <summary>The start sets the axis, the mouse position and the key presses, each press for one frame.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void Press(KeyCode key) => down.Add(key);

        /// <summary>
        /// A mouse press goes to the topmost object under the pointer (the one made last) that has an
        /// IPointerClickHandler.
        /// </summary>
        internal static void Click()
        {
            foreach (var (key, button) in new[] { (KeyCode.Mouse0, PointerEventData.InputButton.Left), (KeyCode.Mouse1, PointerEventData.InputButton.Right) })
            {
                if (!down.Contains(key) || Camera.main == null)
                {
                    continue;
                }
                Vector2 point = Camera.main.ScreenToWorldPoint(mousePosition);
                var target = Engine.scene.Where(go => go.activeInHierarchy && go.GetComponent<IPointerClickHandler>() != null)
                    .LastOrDefault(go => go.components.OfType<Collider2D>().Any(c => Physics2D.Overlap(c.bounds, point, new Vector2())));
                target?.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData { button = button });
            }
        }

        internal static void Clear()
        {
            axes.Clear();
            down.Clear();
            mousePosition = new Vector3();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>The editor's drawing: nothing to do here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;

        /// <summary>Puts an asset where a Resources folder would hold it.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
