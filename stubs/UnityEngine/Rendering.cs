// A stand-in for the Unity engine, which is not rebuilt: rendering state is kept, never drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Texture2D mainTexture;
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Row by row from the bottom, as in Unity.</summary>
        public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);
        /// <summary>
        /// Out-of-range coordinates throw here, where Unity clamps or repeats them according to the
        /// texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void Apply() { }
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];
        internal object raycastIndex;

        public Vector3[] vertices
        {
            // The stored array itself is returned, where Unity returns a copy. Edits made to it
            // change this mesh without clearing its raycast index.
            get { return vertexArray; }
            set { vertexArray = value; raycastIndex = null; }
        }

        public int[] triangles
        {
            get { return triangleArray; }
            set { triangleArray = value; raycastIndex = null; }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public float startWidth, endWidth;
        Vector3 start, end;

        public void SetPosition(int index, Vector3 position)
        {
            // Any index other than 0 sets the end point, where Unity keeps positionCount separate
            // points.
            if (index == 0)
            {
                start = position;
            }
            else
            {
                end = position;
            }
        }

        public Vector3 GetPosition(int index) => index == 0 ? start : end;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(new Color(1, 1, 1), 0) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>Linear between neighbouring keys, clamped beyond them.</summary>
        public Color Evaluate(float time)
        {
            (int i, int j, float t) = Between(System.Array.ConvertAll(colorKeys, k => k.time), time);
            Color a = colorKeys[i].color;
            Color b = colorKeys[j].color;
            (int ai, int aj, float at) = Between(System.Array.ConvertAll(alphaKeys, k => k.time), time);
            float alpha = alphaKeys[ai].alpha + (alphaKeys[aj].alpha - alphaKeys[ai].alpha) * at;
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, alpha);
        }

        static (int, int, float) Between(float[] times, float time)
        {
            int i = 0;
            while (i < times.Length - 2 && times[i + 1] < time)
            {
                i++;
            }
            int j = System.Math.Min(i + 1, times.Length - 1);
            float t = times[j] > times[i] ? Mathf.Clamp01((time - times[i]) / (times[j] - times[i])) : 0;
            return (i, j, t);
        }
    }
}
