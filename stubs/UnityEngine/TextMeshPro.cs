// Stand-in za TextMeshPro - NENI to TextMeshPro. Text se sklada na jeden radek s pevnou sirkou znaku,
// vystredeny na pivot RectTransformu: jeden quad (4 vertexy) na kazdy viditelny znak, mezery nejsou videt.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }
    public enum TextWrappingModes { NoWrap, Normal }
    public enum TextOverflowModes { Overflow }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
        public Mesh mesh;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public class TMP_Text : MonoBehaviour
    {
        private const float CharAdvance = 20f;
        private const float CharHeight = 30f;

        public string text { get; set; } = "";
        public TextAlignmentOptions alignment { get; set; }
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        public float preferredWidth => text.Length * CharAdvance;
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
        /// <summary>Mesh, ktery se naposledy predal k vykresleni (UpdateGeometry).</summary>
        public Mesh mesh { get; private set; } = new Mesh();

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var vertices = new List<Vector3>();
            textInfo.characterCount = text.Length;
            textInfo.characterInfo = new TMP_CharacterInfo[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                bool visible = !char.IsWhiteSpace(text[i]);
                textInfo.characterInfo[i] = new TMP_CharacterInfo { isVisible = visible, vertexIndex = vertices.Count };
                if (!visible) continue;
                // Unlike TextMeshPro, each character gets a fixed 20 px advance with no font
                // metrics, and alignment and wrapping are ignored: for 10 characters the first
                // quad starts at x = -100 and the last ends at x = 100.
                float x = (i - text.Length * 0.5f) * CharAdvance;
                vertices.Add(new Vector3(x, -CharHeight * 0.5f));
                vertices.Add(new Vector3(x, CharHeight * 0.5f));
                vertices.Add(new Vector3(x + CharAdvance, CharHeight * 0.5f));
                vertices.Add(new Vector3(x + CharAdvance, -CharHeight * 0.5f));
            }
            var colors = new Color32[vertices.Count];
            Array.Fill(colors, new Color32(255, 255, 255, 255));
            var info = new TMP_MeshInfo { vertices = vertices.ToArray(), colors32 = colors, mesh = new Mesh() };
            info.mesh.vertices = info.vertices;
            info.mesh.colors32 = colors;
            textInfo.meshInfo = new[] { info };
            UpdateGeometry(info.mesh, 0);
        }

        public void UpdateGeometry(Mesh mesh, int index) => this.mesh = new Mesh { vertices = mesh.vertices, colors32 = mesh.colors32 };
    }
}
