// Stand-in for the Unity engine (not the engine itself): meshes, textures and the camera. Nothing
// is rendered: the screen is the main camera's background colour.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];

        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;

        public Vector3[] vertices
        {
            get => vertexArray;
            set => vertexArray = value;
        }

        /// <summary>
        /// Indices past the vertices are refused with an error, as the engine does.
        /// </summary>
        public int[] triangles
        {
            get => triangleArray;
            set
            {
                if (Array.Exists(value, i => i < 0 || i >= vertexArray.Length))
                {
                    Debug.Log("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                triangleArray = value;
            }
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            triangleArray = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
        }

        /// <summary>
        /// Each vertex normal is the area-weighted sum of its triangles' normals.
        /// </summary>
        public void RecalculateNormals()
        {
            normals = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i].Normalize();
            }
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray)
            {
                min = new Vector3(MathF.Min(min.x, v.x), MathF.Min(min.y, v.y), MathF.Min(min.z, v.z));
                max = new Vector3(MathF.Max(max.x, v.x), MathF.Max(max.y, v.y), MathF.Max(max.z, v.z));
            }
            bounds = new Bounds { center = (min + max) * 0.5f, size = max - min };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        Material own;

        /// <summary>
        /// Each renderer has its own material.
        /// </summary>
        public Material material
        {
            get => own ??= new Material();
            set => own = value;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Texture
    {
        public readonly int width;
        public readonly int height;
        /// <summary>
        /// RGBA bytes, row by row from the bottom, as the engine stores them.
        /// </summary>
        internal readonly byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>
        /// Copies a rect of the screen into the texture at (destX, destY); a rect that does not lie
        /// on the screen, or does not fit in the texture there, fails.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int x = (int)source.x, y = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (x < 0 || y < 0 || x + w > Screen.width || y + h > Screen.height || destX < 0 || destY < 0
                || destX + w > width || destY + h > height)
            {
                throw new ArgumentException("ReadPixels was called to read pixels from outside of the screen or the texture.");
            }
            Color c = Camera.main != null ? Camera.main.backgroundColor : Color.black;
            byte[] rgba = { Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a) };
            for (int row = destY; row < destY + h; row++)
            {
                for (int col = destX; col < destX + w; col++)
                {
                    Buffer.BlockCopy(rgba, 0, pixels, (row * width + col) * 4, 4);
                }
            }
        }

        static byte Byte(float f) => (byte)MathF.Round(Math.Clamp(f, 0f, 1f) * 255f);

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            byte[] topDown = new byte[pixels.Length];
            int stride = width * 4;
            for (int row = 0; row < height; row++)
            {
                Buffer.BlockCopy(pixels, row * stride, topDown, (height - 1 - row) * stride, stride);
            }
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(topDown, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The texture decoded from &lt;dataPath&gt;/Resources/&lt;path&gt;.png, or null.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Application.dataPath + "/Resources/" + path + ".png";
            if (!File.Exists(file))
            {
                return null;
            }
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var texture = new Texture2D(image.Width, image.Height);
            int stride = image.Width * 4;
            for (int row = 0; row < image.Height; row++)
            {
                Buffer.BlockCopy(image.Data, row * stride, texture.pixels, (image.Height - 1 - row) * stride, stride);
            }
            return texture;
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        /// <summary>
        /// The first camera in the scene (host side).
        /// </summary>
        internal static Camera main => Host.Components<Camera>().FirstOrDefault();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi => 96f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
