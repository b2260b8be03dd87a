// Stands in for Unity's engine (UnityEngine): Resources.Load, answering what the host registered under a path,
// else a blank placeholder, and the asset types (TextAsset, Sprite, Texture, AudioClip).
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadAsset(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Engine.LoadAsset(path, typeof(T));
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text = "";

        public TextAsset()
        {
        }

        // For the host, which registers the text files of Resources.
        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
