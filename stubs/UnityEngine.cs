// Stand-in for the Unity engine, which no package registry serves. It is not Unity: it holds only
// the members that GM, Drop, the NGUI stand-in and the example call, and does their work plainly
// (objects and components, messages, coroutines, frames, transforms and saved settings) so that the
// project's code runs in a console program. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. Instantiate copies a GameObject with its components and
    /// children; the copy is placed at the given position and has no parent.
    /// </summary>
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject Copy = ((GameObject)original).CopyTree();
            Copy.transform.localPosition = position;
            return Copy;
        }
    }

    /// <summary>
    /// An object of the scene. Every GameObject made is in the scene until Engine.NewScene.
    /// </summary>
    public class GameObject : Object
    {
        internal static List<GameObject> Scene = new List<GameObject>();
        private List<Component> Components = new List<Component>();
        private bool Active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.Add(this);
        }

        public bool activeSelf
        {
            get { return Active; }
        }

        /// <summary>
        /// Active itself and in all its parents, as Find and the frame step require.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T Added = new T();
            Added.gameObject = this;
            Components.Add(Added);
            return Added;
        }

        public T GetComponent<T>()
        {
            foreach (Component Each in Components)
            {
                if (Each is T Found)
                {
                    return Found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Looks at this object first, then at its children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T Found = GetComponent<T>();
            if (Found != null)
            {
                return Found;
            }
            foreach (Transform Child in transform.Children)
            {
                Found = Child.gameObject.GetComponentInChildren<T>();
                if (Found != null)
                {
                    return Found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// The first object that is active in the scene and has this name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject Each in Scene)
            {
                if (Each.name == name && Each.activeInHierarchy)
                {
                    return Each;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// Calls the method of that name, private ones too, on each MonoBehaviour of this object:
        /// with the value where the method takes one, without it where it takes none. A method that
        /// returns IEnumerator runs as a coroutine of its behaviour.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour Behaviour in Behaviours())
            {
                Behaviour.Call(methodName, value);
            }
        }

        internal IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (Component Each in Components.ToArray())
            {
                if (Each is MonoBehaviour Behaviour)
                {
                    yield return Behaviour;
                }
            }
        }

        /// <summary>
        /// Copies this object, its components (field by field) and its children.
        /// </summary>
        internal GameObject CopyTree()
        {
            GameObject Copy = new GameObject(name + "(Clone)");
            Copy.Active = Active;
            Copy.Components.Clear();
            foreach (Component Each in Components)
            {
                Component Cloned = Each.CloneFor(Copy);
                Copy.Components.Add(Cloned);
                if (Cloned is Transform ClonedTransform)
                {
                    Copy.transform = ClonedTransform;
                }
            }
            foreach (Transform Child in transform.Children)
            {
                Child.gameObject.CopyTree().transform.parent = Copy.transform;
            }
            return Copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            Component Cloned = (Component)MemberwiseClone();
            Cloned.gameObject = owner;
            return Cloned;
        }
    }

    /// <summary>
    /// Position and scale, without rotation: position is the parent's position plus the local
    /// position scaled by the parent's scale.
    /// </summary>
    public class Transform : Component
    {
        private Transform Parent;
        internal List<Transform> Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return Parent; }
            set
            {
                if (Parent != null)
                {
                    Parent.Children.Remove(this);
                }
                Parent = value;
                if (Parent != null)
                {
                    Parent.Children.Add(this);
                }
            }
        }

        public Vector3 position
        {
            get
            {
                if (Parent == null)
                {
                    return localPosition;
                }
                return Parent.position + new Vector3(localPosition.x * Parent.localScale.x, localPosition.y * Parent.localScale.y, localPosition.z * Parent.localScale.z);
            }
        }

        internal override Component CloneFor(GameObject owner)
        {
            Transform Cloned = (Transform)base.CloneFor(owner);
            Cloned.Parent = null;
            Cloned.Children = new List<Transform>();
            return Cloned;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A script. Messages and the frame step reach its methods by name, private ones too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(string methodName, object value)
        {
            Call(methodName, value);
        }

        /// <summary>
        /// Runs the routine up to its first yield now; the frame step runs the rest.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.Coroutines.Add(routine);
            }
        }

        internal void Call(string methodName, object value)
        {
            MethodInfo Method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (Method == null)
            {
                return;
            }
            object[] Arguments = Method.GetParameters().Length == 0 ? null : new object[] { value };
            object Result = Method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, Arguments, null);
            if (Result is IEnumerator Routine)
            {
                StartCoroutine(Routine);
            }
        }
    }

    /// <summary>
    /// The host's side of the engine: a new scene, and one frame step.
    /// </summary>
    public static class Engine
    {
        internal static List<IEnumerator> Coroutines = new List<IEnumerator>();

        public static int CoroutineCount
        {
            get { return Coroutines.Count; }
        }

        /// <summary>
        /// Forgets every object and coroutine of the scene before.
        /// </summary>
        public static void NewScene()
        {
            GameObject.Scene.Clear();
            Coroutines.Clear();
        }

        /// <summary>
        /// One frame: Update on each enabled behaviour of an active object, then every running
        /// coroutine advances by one yield.
        /// </summary>
        public static void Frame()
        {
            foreach (GameObject Each in GameObject.Scene.ToArray())
            {
                foreach (MonoBehaviour Behaviour in Each.Behaviours())
                {
                    if (Behaviour.enabled && Each.activeInHierarchy)
                    {
                        Behaviour.Call("Update", null);
                    }
                }
            }
            foreach (IEnumerator Routine in Coroutines.ToArray())
            {
                if (!Routine.MoveNext())
                {
                    Coroutines.Remove(Routine);
                }
            }
        }
    }

    /// <summary>
    /// Every frame step stands for the same length of time.
    /// </summary>
    public static class Time
    {
        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return a * d;
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        /// <summary>
        /// Turns the direction of a toward b by the share t of the angle between them, and takes
        /// the length linearly between theirs.
        /// </summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            float LengthA = Length(a);
            float LengthB = Length(b);
            Vector3 DirectionA = a / LengthA;
            Vector3 DirectionB = b / LengthB;
            float Cosine = Math.Clamp(DirectionA.x * DirectionB.x + DirectionA.y * DirectionB.y + DirectionA.z * DirectionB.z, -1f, 1f);
            Vector3 Across = DirectionB - DirectionA * Cosine;
            float AcrossLength = Length(Across);
            Vector3 Direction = DirectionA;
            if (AcrossLength > 0)
            {
                float Angle = MathF.Acos(Cosine) * t;
                Direction = DirectionA * MathF.Cos(Angle) + Across / AcrossLength * MathF.Sin(Angle);
            }
            return Direction * (LengthA + (LengthB - LengthA) * t);
        }

        private static float Length(Vector3 a)
        {
            return MathF.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator +(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }
    }

    /// <summary>
    /// Keeps the line's colours, widths and points, so the host can show what would be drawn.
    /// </summary>
    public class LineRenderer : Behaviour
    {
        private Vector3[] Points = new Vector3[0];
        public Color startColor;
        public Color endColor;
        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get { return Points.Length; }
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref Points, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            Points[index] = position;
        }
    }

    /// <summary>
    /// Saved settings, kept as "key=value" lines in a file so that a value saved in one run is read
    /// at the next start. FilePath says which file; GetInt gives 0 for a key never saved.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath = "PlayerPrefs.txt";

        public static int GetInt(string key)
        {
            Dictionary<string, int> Values = Load();
            return Values.TryGetValue(key, out int Value) ? Value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> Values = Load();
            Values[key] = value;
            List<string> Lines = new List<string>();
            foreach (KeyValuePair<string, int> Each in Values)
            {
                Lines.Add(Each.Key + "=" + Each.Value);
            }
            File.WriteAllLines(FilePath, Lines);
        }

        private static Dictionary<string, int> Load()
        {
            Dictionary<string, int> Values = new Dictionary<string, int>();
            if (File.Exists(FilePath))
            {
                foreach (string Line in File.ReadAllLines(FilePath))
                {
                    int Split = Line.IndexOf('=');
                    Values[Line.Substring(0, Split)] = int.Parse(Line.Substring(Split + 1));
                }
            }
            return Values;
        }
    }
}
