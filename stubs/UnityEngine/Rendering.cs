// Stand-in za Unity engine - NENI to Unity. Jednoduche UI vykreslovani: Canvas, textury, Graphic/Image/RawImage
// a VertexHelper; co Graphic naplni v OnPopulateMesh, zustane ulozene ke cteni (populatedMesh).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Canvas : Component { }
    public class CanvasRenderer : Component { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color32[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public void SetPixels32(Color32[] colors) => colors.CopyTo(_pixels, 0);
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        /// <summary>
        /// Does nothing in this stub, whereas Unity's Apply uploads pixel changes to the GPU; here
        /// pixel reads see changes at once, with or without Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// This stub keeps only the texture and ignores rect, pivot and pixelsPerUnit, which
        /// Unity's Sprite.Create uses to define the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Color32[] _colors32 = new Color32[0];

        public Vector3[] vertices { get => _vertices; set => _vertices = (Vector3[])value.Clone(); }
        public Color32[] colors32 { get => _colors32; set => _colors32 = (Color32[])value.Clone(); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        protected static Texture2D s_WhiteTexture = WhiteTexture();
        private Color _color = Color.white;
        private bool _verticesDirty;

        public virtual Color color
        {
            get => _color;
            set
            {
                _color = value;
                SetVerticesDirty();
            }
        }

        public bool raycastTarget { get; set; } = true;
        public virtual Texture mainTexture => s_WhiteTexture;
        /// <summary>Stand-in: co Canvas naposledy naplnil pres OnPopulateMesh.</summary>
        public VertexHelper populatedMesh { get; private set; }

        protected virtual void Awake() { }
        public virtual void SetVerticesDirty() => _verticesDirty = true;
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        // Canvas po Update snimku prestavi mesh kazdeho "spinaveho" Graphic.
        internal void Rebuild()
        {
            if (!_verticesDirty) return;
            _verticesDirty = false;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            populatedMesh = vh;
        }

        private static Texture2D WhiteTexture()
        {
            var tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            tex.SetPixel(0, 0, Color.white);
            return tex;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class ContentSizeFitter : MonoBehaviour { }

    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount => _vertices.Count;
        public int currentIndexCount => _indices.Count;

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        /// <summary>
        /// This stub drops uv0 and stores only position and colour, unlike Unity's VertexHelper,
        /// which keeps the texture coordinate.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => _vertices.Add(new UIVertex { position = position, color = color });

        public void AddTriangle(int idx0, int idx1, int idx2) => _indices.AddRange(new[] { idx0, idx1, idx2 });

        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = _vertices[i];
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}
