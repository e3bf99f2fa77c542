// Stand-in for the Unity engine, not Unity itself: only the members that src/, example/ and the
// tests call, behaving as the game's scripts expect from Unity. Frames, time and key presses are
// simulated; nothing is drawn (example/ prints the screen) and sounds are lines on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool mDestroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only GameObjects can be copied here. Unity also clones a component together with its
            // object.
            GameObject copy = (original as GameObject).Copy(null);
            copy.name = original.name + "(Clone)";
            copy.Wake();
            return copy as T;
        }

        /// <summary>
        /// Destruction happens at once here: the object compares equal to null and leaves the
        /// hierarchy immediately. Unity delays destruction until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject).Remove();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject).mKeep = true;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.mDestroyed;
            bool bNull = (object)b == null || b.mDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> sRoots = new List<GameObject>();
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf = true;
        internal bool mKeep;
        internal List<Component> mComponents = new List<Component>();

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (inScene)
                sRoots.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
            // scripts.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            (component as MonoBehaviour)?.Wake();
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            foreach (FieldInfo field in component.GetType().GetFields())
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            mComponents.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return mComponents.Find(c => c is T) as T;
        }

        public static GameObject Find(string name)
        {
            // A name containing '/' is matched whole here, whereas Unity treats it as a path.
            return FindActive(o => o.name == name);
        }

        internal static GameObject FindActive(Predicate<GameObject> match)
        {
            foreach (GameObject root in sRoots)
            {
                GameObject found = root.FindInTree(match);
                if (found != null)
                    return found;
            }
            return null;
        }

        GameObject FindInTree(Predicate<GameObject> match)
        {
            if (!activeSelf)
                return null;
            if (match(this))
                return this;
            foreach (Transform child in transform)
            {
                GameObject found = child.gameObject.FindInTree(match);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.activeSelf = activeSelf;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in mComponents)
                copy.Attach((Component)component.Clone());
            copy.transform.SetParent(parent);
            foreach (Transform child in transform)
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Wake()
        {
            foreach (Component component in mComponents.ToArray())
                (component as MonoBehaviour)?.Wake();
            foreach (Transform child in transform)
                child.gameObject.Wake();
        }

        internal void Remove()
        {
            mDestroyed = true;
            mComponents.ForEach(c => c.mDestroyed = true);
            transform.SetParent(null);
            foreach (Transform child in transform)
                child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parent;
        List<Transform> mChildren = new List<Transform>();

        public Transform Find(string name)
        {
            // Only direct children are searched, by exact name. Unity's Transform.Find also
            // accepts a path such as "a/b".
            return mChildren.Find(t => t.gameObject.name == name);
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.mChildren.Remove(this);
            else
                GameObject.sRoots.Remove(gameObject);
            // The local position is kept unchanged. Unity's SetParent keeps the world position by
            // default and adjusts the local one.
            parent = newParent;
            if (parent != null)
                parent.mChildren.Add(this);
            else if (!gameObject.mDestroyed)
                GameObject.sRoots.Add(gameObject);
        }

        public void SetAsFirstSibling()
        {
            parent?.mChildren.Remove(this);
            parent?.mChildren.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            parent?.mChildren.Remove(this);
            parent?.mChildren.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static List<MonoBehaviour> sAwake = new List<MonoBehaviour>();
        internal static List<Coroutine> sCoroutines = new List<Coroutine>();
        internal bool mStarted;

        internal bool Live => !mDestroyed && enabled && gameObject.activeInHierarchy;

        internal void Wake()
        {
            sAwake.Add(this);
            Call("Awake");
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { mOwner = this, mRoutine = routine };
            sCoroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Delayed(methodName, time));
        }

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal float mResumeAt;

        internal void Step()
        {
            // A coroutine stops here only when its owner is destroyed. Unity also stops it when
            // the owner's object is deactivated.
            if (mOwner.mDestroyed || !mRoutine.MoveNext())
                MonoBehaviour.sCoroutines.Remove(this);
            else
                mResumeAt = EnginePlayer.time + ((mRoutine.Current as WaitForSeconds)?.mSeconds ?? 0);
        }
    }

    public class WaitForSeconds
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        static float Distance(Vector3 a, Vector3 b)
        {
            return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            float t = maxDistanceDelta / distance;
            return new Vector3(current.x + (target.x - current.x) * t, current.y + (target.y - current.y) * t, current.z + (target.z - current.z) * t);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return Distance(a, b) < 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindActive(o => o.tag == "MainCamera" && o.GetComponent<Camera>() != null)?.GetComponent<Camera>();
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("sound: " + clip.name);
        }
    }

    public class Animator : Behaviour
    {
        // The walk animation is the renderer's, and there is none here.
        public void SetInteger(string name, int value)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory for this process only, and only ints are kept. Unity's PlayerPrefs
        /// persist between runs and also store floats and strings.
        /// </summary>
        static Dictionary<string, int> sValues = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return sValues.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            sValues[key] = value;
        }

        public static void DeleteAll()
        {
            sValues.Clear();
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static HashSet<KeyCode> sPressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> sDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return sDown.Contains(key);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            EnginePlayer.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        // A sprite or sound that isn't registered is missing art: a blank one named after the path.
        public static T Load<T>(string path) where T : Object
        {
            if (sAssets.TryGetValue(path, out Object asset))
                return asset as T;
            // Other missing types give null here. Unity gives null for a missing asset of any
            // type, sprites and clips included.
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip))
                return null;
            T blank = (T)Activator.CreateInstance(typeof(T));
            blank.name = path.Substring(path.LastIndexOf('/') + 1);
            return blank;
        }
    }

    // What Unity's player does for the game: for the host (example/) and the tests only.
    public static class EnginePlayer
    {
        const float frameTime = 1 / 60f;
        internal static float time;
        public static bool quitRequested { get; internal set; }
        static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        internal static string sActiveScene = "";
        internal static string sPendingScene;

        public static void AddScene(string name, Action build)
        {
            sScenes[name] = build;
        }

        public static void AddAsset(string path, Object asset)
        {
            Resources.sAssets[path] = asset;
        }

        // A prefab: an object of the assets, in no scene, whose scripts wake only in its copies.
        public static void AddPrefab(string path, params Type[] components)
        {
            GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            foreach (Type type in components)
                prefab.Attach((Component)Activator.CreateInstance(type));
            AddAsset(path, prefab);
        }

        public static void PressKey(KeyCode key)
        {
            Input.sPressed.Add(key);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                time += frameTime;
                (Input.sDown, Input.sPressed) = (Input.sPressed, Input.sDown);
                Input.sPressed.Clear();
                MonoBehaviour[] behaviours = MonoBehaviour.sAwake.FindAll(b => b.Live).ToArray();
                Coroutine[] coroutines = MonoBehaviour.sCoroutines.ToArray();
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (!behaviour.mStarted && behaviour.Live)
                    {
                        behaviour.mStarted = true;
                        behaviour.Call("Start");
                    }
                }
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (behaviour.Live)
                        behaviour.Call("Update");
                }
                foreach (Coroutine coroutine in coroutines)
                {
                    if (time >= coroutine.mResumeAt)
                        coroutine.Step();
                }
                Input.sDown.Clear();
                if (sPendingScene != null)
                    LoadPendingScene();
            }
        }

        static void LoadPendingScene()
        {
            string scene = sPendingScene;
            sPendingScene = null;
            foreach (GameObject root in GameObject.sRoots.ToArray())
            {
                if (!root.mKeep)
                    root.Remove();
            }
            MonoBehaviour.sAwake.RemoveAll(b => b.mDestroyed);
            sActiveScene = scene;
            sScenes[scene]();
        }

        public static void Reset()
        {
            Array.ForEach(GameObject.sRoots.ToArray(), root => root.Remove());
            MonoBehaviour.sAwake.Clear();
            MonoBehaviour.sCoroutines.Clear();
            Resources.sAssets.Clear();
            sScenes.Clear();
            PlayerPrefs.DeleteAll();
            Input.sPressed.Clear();
            time = 0;
            quitRequested = false;
            sActiveScene = "";
            sPendingScene = null;
            GoogleMobileAds.Api.RewardBasedVideoAd.sInstance = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // The name is not checked here: an unknown name throws only when the queued scene is
            // built. Unity reports the unknown name at the call and loads nothing.
            EnginePlayer.sPendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = EnginePlayer.sActiveScene };
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            // Any name gives a new sprite here, even one not in the atlas. Unity gives null for a
            // missing name.
            return new Sprite { name = name };
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action mListeners;

            public void AddListener(Action call)
            {
                mListeners += call;
            }

            public void RemoveAllListeners()
            {
                mListeners = null;
            }

            public void Invoke()
            {
                mListeners?.Invoke();
            }
        }
    }
}
