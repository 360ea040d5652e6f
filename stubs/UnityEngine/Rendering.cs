// Stand-in for the Unity engine (UnityEngine): the rendering components that the app sets up. Nothing is
// drawn; each keeps the state that the app gives it, for the player's show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> _floats;

        public Material(string name)
        {
            this.name = name;
            _floats = new Dictionary<string, float>();
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            _floats = new Dictionary<string, float>(source._floats);
        }

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value) => _floats[name] = value;

        public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0f;
    }

    public class Renderer : Behaviour
    {
        private bool _instanced;

        public Material sharedMaterial { get; set; }

        /// <summary>
        /// The renderer's own copy of its material, made on first use, which sharedMaterial then returns.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    _instanced = true;
                }

                return sharedMaterial;
            }
        }

        public Material[] materials => new[] { material };
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();

        public float farClipPlane { get; set; } = 1000f;
    }

    public class ReflectionProbe : Behaviour
    {
        public int RenderProbe()
        {
            Debug.Log("Reflection probe rendered: " + name);
            return 0;
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;

        public void SetBool(string name, bool value) => _bools[name] = value;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Material[]> _loaded = new Dictionary<string, Material[]>();

        /// <summary>
        /// One Material for each file in Resources/path beside the program, named after the file; the
        /// same instances every time.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!_loaded.TryGetValue(path, out var materials))
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                materials = Directory.Exists(folder)
                    ? Directory.GetFiles(folder).OrderBy(f => f).Select(f => new Material(Path.GetFileNameWithoutExtension(f))).ToArray()
                    : new Material[0];
                _loaded[path] = materials;
            }

            return materials.OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.Rendering
{
    // The app imports this namespace without using a member of it.
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
