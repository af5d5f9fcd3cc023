using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ColorTests : DemoTest
{
    private static readonly Color Gray = new Color(0.6f, 0.6f, 0.6f, 1f);

    [Fact]
    public void FlashColor_pulse_waits_at_the_rest_colour_then_flashes_in_and_out_again_and_again()
    {
        var flash = Load(Create<FlashColor>(typeof(Image)), ("useCustomRestColor", true), ("intervalBetweenFlashes", 0.1f),
            ("flashInDuration", 0.04f), ("flashOutDuration", 0.2f));
        var image = flash.GetComponent<Image>();
        Near(Gray, image.color);

        var green = new List<float>();
        for (int i = 0; i < 80; i++)
        {
            Engine.Frame();
            green.Add(image.color.g);
        }

        Assert.All(green.Take(4), g => Near(0.6, g));
        int firstFlash = green.FindIndex(g => g > 0.999f);
        int backAtRest = green.FindIndex(firstFlash, g => g < 0.601f);
        int rise = firstFlash - green.FindIndex(g => g > 0.601f);
        Assert.InRange(rise, 1, 3);
        Assert.InRange(backAtRest - firstFlash, 9, 11);
        Assert.Contains(green, g => g > 0.601f && g < 0.999f);
        int flashes = green.Where((g, i) => g > 0.999f && (i == 0 || green[i - 1] <= 0.999f)).Count();
        Assert.True(flashes >= 3, $"{flashes} flashes");
    }

    [Fact]
    public void FlashColor_switches_between_rainbow_off_and_pulse_with_a_rebased_rest_colour()
    {
        var flash = Load(Create<FlashColor>(typeof(Image)));
        var image = flash.GetComponent<Image>();
        flash.SetRainbowMode();
        Engine.Run(10);
        Near(new Color(0.8f, 1f, 0f), image.color);   // odstin 0.2 v case 0.2 s
        Engine.Run(15);
        Near(new Color(0f, 1f, 1f), image.color);     // odstin 0.5 v case 0.5 s

        flash.SetOff();
        image.color = new Color(0f, 0f, 1f);
        Engine.Run(10);
        Near(new Color(0f, 0f, 1f), image.color);

        flash.RebaseRestColor();
        flash.SetPulseMode();
        Engine.Run(50);
        Near(new Color(0f, 0f, 1f), image.color);
        Engine.Run(55);   // po 2 s klidu blesk do bile
        Assert.InRange(image.color.r, 0.2f, 1f);
        Assert.Equal(1f, image.color.b);
    }

    [Fact]
    public void CopperBars_builds_white_bars_that_wave_in_rainbow_colours_and_rebuild_after_a_change()
    {
        var bars = Load(Create<CopperBars>());
        Assert.Contains("[Warning] [CopperBars] Neni prirazen 'Bar Prefab'", Log);
        Assert.Equal(6, bars.transform.childCount);
        Transform first = bars.transform.GetChild(0);
        Sprite sprite = first.GetComponent<Image>().sprite;
        Assert.Equal(new Color32(255, 255, 255, 255), sprite.texture.GetPixels32().Single());

        Engine.Run(10);
        for (int i = 0; i < 6; i++)
        {
            var bar = (RectTransform)bars.transform.GetChild(i);
            Assert.Equal($"CopperBar_{i}", bar.name);
            Assert.Equal(new Vector2(900f, 14f), bar.sizeDelta);
            Near(Mathf.Sin(0.2f * 1.2f + i * 0.5f) * 120f, bar.anchoredPosition.y);
            Near(Color.HSVToRGB(Mathf.Repeat(0.2f * 0.25f + i * 0.12f, 1f), 0.9f, 1f), bar.GetComponent<Image>().color);
        }

        Engine.Set(bars, "barCount", 3);
        Engine.Validate(bars);
        Engine.Frame();
        Assert.Equal(new[] { "CopperBar_0", "CopperBar_1", "CopperBar_2" }, Enumerable.Range(0, bars.transform.childCount).Select(i => bars.transform.GetChild(i).name));
        Assert.Null(first.parent);
    }

    [Fact]
    public void CopperBars_copies_the_prefab_and_logs_a_prefab_without_an_Image()
    {
        var prefab = new GameObject("Bar", typeof(RectTransform), typeof(Image));
        var bars = Load(Create<CopperBars>(), ("barPrefab", prefab), ("barCount", 2));
        Engine.Frame();
        Assert.Equal(2, bars.transform.childCount);
        var bar = bars.transform.GetChild(1).GetComponent<Image>();
        Assert.NotNull(bar);
        Assert.Equal("CopperBar_1", bar.name);
        Assert.NotSame(prefab, bar.gameObject);
        Assert.DoesNotContain("[Error]", Log);

        Load(Create<CopperBars>(), ("barPrefab", new GameObject("Plain", typeof(RectTransform))));
        Assert.Contains("[Error] [CopperBars] Bar Prefab 'Plain' nema komponentu Image", Log);
    }

    private static readonly Color32 Hottest = new Color32(255, 255, 199, 255);
    private static readonly Color32 Dark = new Color32(0, 0, 0, 0);

    private static Color32[] Row(Texture2D texture, int y) => texture.GetPixels32().Skip(y * texture.width).Take(texture.width).ToArray();

    [Fact]
    public void FireEffect_draws_the_source_row_and_lets_the_heat_rise_and_cool_a_few_times_a_second()
    {
        var fire = Load(Create<FireEffect>(typeof(RawImage)), ("width", 8), ("height", 6));
        var texture = (Texture2D)fire.GetComponent<RawImage>().texture;
        Assert.Equal((8, 6, FilterMode.Point), (texture.width, texture.height, texture.filterMode));
        Assert.All(Row(texture, 5), p => Assert.Equal(Hottest, p));
        Assert.All(texture.GetPixels32().Take(40), p => Assert.Equal(Dark, p));

        Engine.Run(2);
        Assert.All(texture.GetPixels32().Take(40), p => Assert.Equal(Dark, p));
        Engine.Frame();   // 20x za sekundu = kazdy treti snimek po 0.02 s
        Assert.Contains(Row(texture, 4), p => p.a > 0);

        Engine.Run(60);
        Assert.All(Row(texture, 5), p => Assert.Equal(Hottest, p));
        Assert.Contains(Row(texture, 0), p => p.a > 0);
        Assert.Contains(Row(texture, 0), p => !p.Equals(Hottest));
    }

    [Fact]
    public void FireEffect_extinguish_lets_the_flames_die_out_and_reignite_brings_them_back()
    {
        var fire = Load(Create<FireEffect>(typeof(RawImage)), ("width", 8), ("height", 6));
        var texture = (Texture2D)fire.GetComponent<RawImage>().texture;
        Engine.Run(30);

        fire.Extinguish(0.3f);
        Engine.Run(9);
        Color32 cooling = Row(texture, 5)[0];
        Assert.True(cooling.a > 0 && !cooling.Equals(Hottest), $"source at {cooling}");
        Engine.Run(200);
        Assert.All(texture.GetPixels32(), p => Assert.Equal(Dark, p));

        fire.Reignite(0.3f);
        Engine.Run(9);
        Assert.All(Row(texture, 5), p => Assert.True(p.a > 0 && !p.Equals(Hottest)));
        Engine.Run(9);
        Assert.All(Row(texture, 5), p => Assert.Equal(Hottest, p));
    }
}
