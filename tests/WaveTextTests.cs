/*
 * Checks WaveText, which scrolls a TMP_Text across a canvas whose edges are at ±960 and moves and
 * colours each letter. The tests capture the mesh vertices right after Load as a baseline. Offset
 * then measures each vertex's displacement from it. Expected offsets and hues are computed from
 * elapsed time (0.02 s per frame) and the character index. Other cases cover joining file lines,
 * wrapping in both scroll directions, and the errors logged for a missing file or a
 * ContentSizeFitter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WaveTextTests : DemoTest
{
    private static float Sin(double x) => (float)Math.Sin(x);

    private static Vector2 Offset(TMP_Text text, Vector3[] baseline, int vertex) =>
        new Vector2(text.mesh.vertices[vertex].x - baseline[vertex].x, text.mesh.vertices[vertex].y - baseline[vertex].y);

    private static void NearOffset(Vector2 expected, Vector2 actual)
    {
        Near(expected.x, actual.x);
        Near(expected.y, actual.y);
    }

    [Fact]
    public void WaveText_scrolls_the_file_text_in_from_the_edge_waves_the_letters_on_screen_and_starts_again()
    {
        var wave = Load(Create<WaveText>(typeof(TMP_Text)), ("loadFromFile", true));
        var text = wave.GetComponent<TMP_Text>();
        RectTransform rect = RectOf(wave);
        Assert.DoesNotContain("\n", text.text);
        // Lines are joined into a single line. A line break becomes 5 spaces, and a break followed
        // by an empty line becomes 59.
        Assert.Contains("DEMU!" + new string(' ', 5) + "COPPER", text.text);
        Assert.Contains("SCROLLEREM." + new string(' ', 59) + "POZDRAVY", text.text);
        // The text starts just beyond the right edge, at 960 plus half its width, and the rect's
        // width is set to the text's preferred width.
        float width = text.preferredWidth, start = 960f + width / 2f;
        Assert.Equal(width, rect.sizeDelta.x);
        Assert.Equal(start, rect.anchoredPosition.x);
        Vector3[] baseline = text.mesh.vertices;

        Engine.Frame();
        // The default speed moves the text 4 units per frame, which is 200 per second.
        Assert.Equal(start - 4f, rect.anchoredPosition.x);
        // Pismeno 0 je tesne u okraje: vlni se (sinus 8 px, 2x za sekundu, faze 0.35 na pismeno), duha podle indexu.
        for (int i = 0; i < 3; i++)
        {
            // All four vertices of a letter share the vertical offset 8·sin(2π(2t + 0.35i)) with t
            // = 0.02, and x does not change. The hue is t·0.6 + i·0.08 wrapped into 0..1; letter 2
            // gives 0.172.
            int v = text.textInfo.characterInfo[i].vertexIndex;
            for (int k = 0; k < 4; k++) NearOffset(new Vector2(0f, 8f * Sin(2 * Math.PI * (2 * 0.02 + 0.35 * i))), Offset(text, baseline, v + k));
            Near(Color.HSVToRGB(Mathf.Repeat(0.02f * 0.6f + i * 0.08f, 1f), 1f, 1f), text.mesh.colors32[v]);
        }
        int last = text.mesh.vertices.Length - 4;
        // The last letter is still off-screen, so it keeps its baseline position and stays white.
        Assert.Equal(baseline[last], text.mesh.vertices[last]);
        Assert.Equal(new Color32(255, 255, 255, 255), text.mesh.colors32[last]);

        // The speed becomes 4000 per second, 80 per frame, so the text crosses and wraps within
        // the 150 frames.
        wave.AddScrollSpeed(3800f);
        var xs = new List<float>();
        for (int i = 0; i < 150; i++)
        {
            Engine.Frame();
            xs.Add(rect.anchoredPosition.x);
        }
        int wrap = xs.FindIndex(x => x == start);
        Assert.True(wrap > 0, "never started again");
        // The frame before the wrap still moved a full 80. Its right edge was still at or past
        // -960, and one more step would have carried it fully out.
        Near(xs[wrap - 2] - 80f, xs[wrap - 1]);
        Assert.True(xs[wrap - 1] + width / 2f >= -960f && xs[wrap - 1] - 80f + width / 2f < -960f);
    }

    [Fact]
    public void WaveText_scrolling_right_starts_left_of_the_canvas_and_wraps_back()
    {
        var wave = Create<WaveText>(typeof(TMP_Text));
        wave.GetComponent<TMP_Text>().text = "AHOJ";
        Load(wave, ("scrollSpeed", 100f));
        RectTransform rect = RectOf(wave);
        // Scrolling right starts beyond the left edge, at -960 minus half the width, which is 40
        // for this text.
        Assert.Equal(-960f - 40f, rect.anchoredPosition.x);
        wave.SetScrollSpeed(4000f);
        Engine.Run(25);
        // 25 frames of 80 put it at 1000, which is 960 + 40. The next frame sends it back to -1000
        // instead of moving on.
        Assert.Equal(-1000f + 25 * 80f, rect.anchoredPosition.x);
        Engine.Frame();
        Assert.Equal(-1000f, rect.anchoredPosition.x);
    }

    [Fact]
    public void WaveText_bounces_wiggles_shears_and_colours_by_vertical_offset()
    {
        var wave = Create<WaveText>(typeof(TMP_Text));
        var text = wave.GetComponent<TMP_Text>();
        text.text = "AB\nC";
        Load(wave, ("scrollHorizontally", false), ("verticalMode", DemoEasing.WaveMode.Bounce), ("horizontalWiggle", true),
            ("hueAxis", WaveText.HueAxis.PerVerticalOffset));
        // The line break in inline text also becomes 5 spaces, so C is character index 7.
        Assert.Equal("AB     C", text.text);
        Vector3[] baseline = text.mesh.vertices;

        Engine.Run(10);
        int c = text.textInfo.characterInfo[7].vertexIndex;
        // C je 8. znak (index 7): bounce 8 px, vodorovne sinus 4 px 1.5x za sekundu.
        float y = 8f * Math.Abs(Sin(Math.PI * (2 * 0.2 + 0.35 * 7))), x = 4f * Sin(2 * Math.PI * (1.5 * 0.2 + 0.35 * 7));
        // Bounce uses |sin| at half the angular rate (π instead of 2π), so the offset never goes
        // below the baseline. The wiggle is 4·sin at 1.5 per second, and t = 0.2 after 10 frames.
        for (int k = 0; k < 4; k++) NearOffset(new Vector2(x, y), Offset(text, baseline, c + k));
        // PerVerticalOffset hue uses y/8, the offset as a fraction of the amplitude, where the
        // letter index was used before.
        Near(Color.HSVToRGB(Mathf.Repeat(0.2f * 0.6f + y / 8f * 0.08f, 1f), 1f, 1f), text.mesh.colors32[c]);

        wave.SetSelfWarp(true);
        Engine.Frame();
        y = 8f * Math.Abs(Sin(Math.PI * (2 * 0.22 + 0.35 * 7)));
        x = 4f * Sin(2 * Math.PI * (1.5 * 0.22 + 0.35 * 7));
        // Self-warp shifts the top and bottom edges sideways in opposite phase, with the bottom
        // scaled by 0.6. It uses t = 0.22 and a phase of 1.7 per character index.
        float top = Sin(0.22 * 4 + 7 * 1.7) * 3f, bottom = Sin(0.22 * 4 + 7 * 1.7 + Math.PI) * 3f * 0.6f;
        // Vertices 0 and 3 get the bottom shift and vertices 1 and 2 the top shift, added to the
        // wave offset.
        NearOffset(new Vector2(x + bottom, y), Offset(text, baseline, c));
        NearOffset(new Vector2(x + top, y), Offset(text, baseline, c + 1));
        NearOffset(new Vector2(x + top, y), Offset(text, baseline, c + 2));
        NearOffset(new Vector2(x + bottom, y), Offset(text, baseline, c + 3));
    }

    [Fact]
    public void WaveText_joins_the_lines_of_a_file_saved_with_windows_line_endings()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "text", "windows.txt");
        // With CRLF endings and a blank line, the expected text shows that \r does not leak into
        // the result and that the final break still adds 5 spaces.
        File.WriteAllText(path, "AHOJ\r\nC64\r\n\r\nKONEC\r\n");
        try
        {
            var wave = Load(Create<WaveText>(typeof(TMP_Text)), ("loadFromFile", true), ("textFilePath", "text/windows.txt"));
            Assert.Equal("AHOJ" + new string(' ', 5) + "C64" + new string(' ', 59) + "KONEC" + new string(' ', 5), wave.GetComponent<TMP_Text>().text);
        }
        finally
        {
            // Deleting the file in finally keeps it from lingering even when an assertion fails.
            File.Delete(path);
        }
    }

    [Fact]
    public void WaveText_logs_a_missing_file_keeping_its_text_and_a_ContentSizeFitter()
    {
        var wave = Create<WaveText>(typeof(TMP_Text), typeof(ContentSizeFitter));
        wave.GetComponent<TMP_Text>().text = "AHOJ";
        Load(wave, ("loadFromFile", true), ("textFilePath", "text/chybi.txt"));

        // The missing file and the ContentSizeFitter are both logged as errors, and the text set
        // before Load is kept.
        Assert.Contains("[Error] [WaveText] Soubor s textem nenalezen: ", Log);
        Assert.Contains("[Error] [WaveText] Objekt 'WaveText' ma ContentSizeFitter", Log);
        Assert.Equal("AHOJ", wave.GetComponent<TMP_Text>().text);
    }
}
