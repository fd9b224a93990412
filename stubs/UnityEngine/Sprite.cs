// Stand-in of the Unity engine, not the engine: sprites, renderers, Resources and the engine's
// static services that BRAVEBEX.Functions calls. No player loop runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // No atlas is packed, so the sprite's pixels in its texture are its rect.
        public Rect textureRect => rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class SpriteRenderer : Object
    {
        public bool enabled { get; set; }
        public Sprite sprite { get; set; }
        public Material material { get; set; } = new Material();
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.TryGetValue(path, out var found) ? found.OfType<T>().ToArray() : new T[0];

        /// Stand-in only: the host's side puts an asset under a path, as the engine's importer would.
        public static void Add(string path, Object asset)
        {
            if (!assets.TryGetValue(path, out var found))
                assets[path] = found = new List<Object>();
            found.Add(asset);
        }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static bool isPlaying => false;
    }
}
