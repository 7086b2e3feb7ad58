// Stand-in for the Unity engine, which is not on these machines: only the members that the scripts
// in src/ call, and PlayerLoop, the frame loop that the host (example/) steps. It draws, plays and
// simulates nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool ended;
        public static implicit operator bool(Object obj) => obj != null && !obj.ended;
        public static T FindObjectOfType<T>() => PlayerLoop.Components().OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => transform.Line().Select(t => t.GetComponent<T>()).FirstOrDefault(c => c != null);
        /// <summary>
        /// Includes components on inactive objects, unlike Unity, whose GetComponentsInChildren
        /// skips them by default.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return PlayerLoop.Objects.Where(o => o.transform.Line().Contains(transform)).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(new PlayerLoop.Routine { owner = this, steps = routine });
        public void StopAllCoroutines() => PlayerLoop.Routines.RemoveAll(r => r.owner == this);
        public void Invoke(string methodName, float time) => PlayerLoop.Invokes.Add((this, methodName, PlayerLoop.GameTime + time));
        // Calls the named method, if the script has one; as in the engine, an exception is logged.
        internal void Call(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool activeSelf = true;
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.Objects.Add(this);
        }
        public GameObject gameObject => this;
        public bool activeInHierarchy => transform.Line().All(t => t.gameObject.activeSelf);
        /// <summary>
        /// Calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Awake runs at the next Step, not during AddComponent as in Unity.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }
        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        /// <summary>
        /// A message with no receiver is silently ignored here; Unity logs an error by default.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A world position that does not move with a parent, unlike Unity's.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        public Transform parent;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 eulerAngles => rotation.eulerAngles;
        // Turns the forward axis (0, 0, 1) to the target, with no roll.
        public void LookAt(Transform target)
        {
            var d = Num.Vector3.Normalize((target.position - position).N);
            rotation = Quaternion.Euler(-System.MathF.Asin(d.Y) * Quaternion.Degrees, System.MathF.Atan2(d.X, d.Z) * Quaternion.Degrees, 0);
        }
        // This transform, then each of its parents.
        internal IEnumerable<Transform> Line()
        {
            for (var t = this; t != null; t = t.parent)
            {
                yield return t;
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }
        internal Num.Vector3 N => new Num.Vector3(x, y, z);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.N - b.N);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.N);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.N * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Num.Vector3.Lerp(a.N, b.N, System.Math.Clamp(t, 0, 1)));
    }

    public struct Quaternion
    {
        internal const float Degrees = 180 / System.MathF.PI;
        Num.Quaternion q;
        Quaternion(Num.Quaternion q)
        {
            this.q = q;
        }
        // Turns about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y / Degrees, x / Degrees, z / Degrees));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(Num.Quaternion.Slerp(a.q, b.q, System.Math.Clamp(t, 0, 1)));
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(Num.Vector3.Transform(point.N, rotation.q));
        // The angles that Euler takes, each in 0-360.
        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                float pitch = System.MathF.Asin(System.Math.Clamp(2 * (w * x - y * z), -1, 1));
                float yaw = System.MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                float roll = System.MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
                return new Vector3(Wrap(pitch), Wrap(yaw), Wrap(roll));
            }
        }
        static float Wrap(float radians) => (radians * Degrees % 360 + 360) % 360;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => System.Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Always timeScale/60, unlike Unity, which measures each frame.
        /// </summary>
        public static float deltaTime => timeScale / 60;
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Only sends OnApplicationQuit to active scripts and returns; in Unity, Quit ends the
        /// player.
        /// </summary>
        public static void Quit()
        {
            foreach (var behaviour in PlayerLoop.Components().OfType<MonoBehaviour>())
            {
                behaviour.Call("OnApplicationQuit");
            }
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory and lost between runs; Unity's PlayerPrefs are saved.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Behaviour
    {
    }

    public class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        // The last clip given to PlayOneShot, kept so that a run can show it.
        public AudioClip lastOneShot;
        /// <summary>
        /// Plays nothing, and isPlaying never goes back to false as it does in Unity when a clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float time;
        public WaitForSecondsRealtime(float time)
        {
            this.time = time;
        }
    }

    public class WaitForFixedUpdate
    {
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : System.Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.Error.WriteLine(message);
    }

    // The frame loop, for the host: the build's scenes, each a name and a method that makes its
    // objects, and frames of 1/60 s real time.
    public static class PlayerLoop
    {
        public static (string name, System.Action make)[] Scenes;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Routine> Routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string methodName, double due)> Invokes = new List<(MonoBehaviour, string, double)>();
        internal static int ActiveScene = -1, NextScene = -1;
        internal static double GameTime, RealTime;
        static int frame;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public System.Func<bool> ready;
        }

        internal static List<Component> Components() => Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

        public static void Run(float seconds)
        {
            for (int i = 0; i < System.Math.Round(seconds * 60); i++)
            {
                Step();
            }
        }

        // One frame: a scene that LoadScene marked replaces the current one, then new behaviours get
        // Awake and Start, enabled ones Update, and due Invokes and coroutines run.
        public static void Step()
        {
            frame++;
            RealTime += 1 / 60.0;
            GameTime += Time.deltaTime;
            if (NextScene >= 0)
            {
                foreach (var gameObject in Objects)
                {
                    gameObject.ended = true;
                    gameObject.components.ForEach(c => c.ended = true);
                }
                Objects.Clear();
                Routines.Clear();
                Invokes.Clear();
                ActiveScene = NextScene;
                NextScene = -1;
                Scenes[ActiveScene].make();
            }
            var behaviours = Components().OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.awake))
            {
                behaviour.awake = true;
                behaviour.Call("Awake");
            }
            foreach (var behaviour in behaviours.Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.enabled))
            {
                behaviour.Call("Update");
            }
            foreach (var call in Invokes.Where(i => i.due <= GameTime + 1e-6).ToList())
            {
                Invokes.Remove(call);
                call.owner.Call(call.methodName);
            }
            foreach (var routine in Routines.Where(r => r.ready()).ToList())
            {
                if (Routines.Contains(routine))
                {
                    Resume(routine);
                }
            }
        }

        // Runs the coroutine to its next yield and says when it goes on: null at the next frame,
        // WaitForSecondsRealtime after that much real time, WaitForFixedUpdate at the next physics
        // step (none while timeScale is 0).
        internal static void Resume(Routine routine)
        {
            Routines.Remove(routine);
            if (!routine.steps.MoveNext())
            {
                return;
            }
            int yielded = frame;
            double due = RealTime + ((routine.steps.Current as WaitForSecondsRealtime)?.time ?? 0) - 1e-6;
            bool physics = routine.steps.Current is WaitForFixedUpdate;
            routine.ready = () => frame > yielded && RealTime >= due && (!physics || Time.timeScale > 0);
            Routines.Add(routine);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    // Only imported: a namespace crosses to another assembly only with a type in it.
    static class Imported
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        // The scene is changed at the next frame.
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.NextScene = sceneBuildIndex;
        /// <summary>
        /// An unknown name gives index −1, which Step treats as no pending scene, so nothing loads;
        /// Unity logs an error instead.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(System.Array.FindIndex(PlayerLoop.Scenes, s => s.name == sceneName));
        public static Scene GetActiveScene() => new Scene { buildIndex = PlayerLoop.ActiveScene, name = PlayerLoop.Scenes[PlayerLoop.ActiveScene].name };
    }
}
