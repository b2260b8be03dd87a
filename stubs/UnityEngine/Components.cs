// Stands in for Unity's engine (UnityEngine): the built-in components the scripts use (Camera, Renderer,
// SpriteRenderer, Animator, ParticleSystem) and Android's Java bridge; they keep their state, nothing is drawn or played.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = Screen.height / 2f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                return (Camera)Engine.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).gameObject.tag == "MainCamera");
            }
        }

        // Orthographic: the screen's centre is the camera's position, orthographicSize is half the screen's height.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
            return transform.position + offset;
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            // A stable hash of the name, as Unity's is.
            int hash = 0;
            foreach (char c in name)
            {
                hash = hash * 31 + c;
            }
            return hash;
        }

        public void Play(string stateName)
        {
            // Headless: nothing is animated.
        }

        public void SetTrigger(int id)
        {
            // Headless: nothing is animated.
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float startLifetime = 5f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    // No Java runtime on a headless machine: every call answers a blank Java object, or the default value
    // (so lists are empty: size() is 0).
    public class AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Blank<T>(methodName);
        }

        public T Get<T>(string fieldName)
        {
            return Blank<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Blank<T>(fieldName);
        }

        private T Blank<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_className + "." + member);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)"";
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
