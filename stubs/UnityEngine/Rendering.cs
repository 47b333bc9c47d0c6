// Stand-in for the Unity engine, not Unity's code: sprites, renderers, materials, textures, cameras
// and particle systems as plain data. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        /// <summary>
        /// Every sprite here uses 100 pixels per unit. That is Unity's import default, but Unity
        /// lets each sprite set its own value.
        /// </summary>
        const float pixelsPerUnit = 100f;
        int width, height;

        public Bounds bounds
        {
            // The box is always centred on the origin here. In Unity the centre of a sprite's
            // bounds follows its pivot.
            get { return new Bounds(Vector3.zero, new Vector3(width / pixelsPerUnit, height / pixelsPerUnit, 0)); }
        }

        internal static Sprite FromPng(byte[] png)
        {
            Sprite s = new Sprite();
            if (png.Length >= 24)
            {
                s.width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
                s.height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            }
            return s;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Vector3 s = transform.lossyScale, size = sprite.bounds.size;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return floats.TryGetValue(propertyName, out float v) ? v : 0f;
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Object
    {
        readonly int width, height;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Nothing is read here, and EncodeToPNG then gives a blank image of the texture's size. In
        /// Unity, ReadPixels copies from the active render target and the PNG holds those pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToPNG()
        {
            return Png.Blank(width, height);
        }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// This does nothing. Unity copies source into dest through the material's shader.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy)
                        continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                        return c;
                }
                return null;
            }
        }

        public void Render() { }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * pixelsPerUnit, Screen.height / 2f + d.y * pixelsPerUnit, d.z);
        }
    }

    public class ParticleSystem : Component
    {
        float rateOverTime = 10f;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rate
            {
                get { return new MinMaxCurve(system.rateOverTime); }
                set { system.rateOverTime = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }
        }
    }
}
