// A plain stand-in for the Unity engine, which can't run here: only the members that src/ calls,
// with no player loop and no scenes. Resources.Load<T>(path) reads Assets/Resources/<path>.<any
// extension> under the current directory. A TextAsset gets the file's text. A ScriptableObject's
// .asset file is, in this stand-in only, a JSON object of field name -> value, where a TextAsset
// field's value is the resource path of a text file. A missing file gives null, as in Unity.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Object
    {
        // Nothing to do: the stand-in has no scenes to load.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class ScriptableObject : Object { }
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class GameObject : Object
    {
        public GameObject(string name) { }

        public T AddComponent<T>() where T : Component => (T)Activator.CreateInstance(typeof(T));
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine("Assets", "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            var text = File.ReadAllText(file);
            if (typeof(T) == typeof(TextAsset))
                return (T)(Object)new TextAsset(text);

            var asset = (T)Activator.CreateInstance(typeof(T));
            foreach (var pair in JObject.Parse(text))
            {
                var field = typeof(T).GetField(pair.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(asset, field.FieldType == typeof(TextAsset) ? Load<TextAsset>((string)pair.Value) : pair.Value.ToObject(field.FieldType));
            }
            return asset;
        }
    }
}
