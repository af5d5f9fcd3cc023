using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class MotionTests : DemoTest
{
    private static float Sin(double x) => (float)Math.Sin(x);

    // Vychozi pohyb BouncyRect: svisly bounce 40 px 1x za sekundu, vodorovna sinusovka 60 px 0.5x za sekundu, faze 0.25.
    private static Vector2 SineBounce(float t) => new Vector2(60f * Sin(2 * Math.PI * (0.5 * t + 0.25)), 40f * Math.Abs(Sin(Math.PI * t)));

    private static void NearPosition(Vector2 expected, RectTransform rect)
    {
        Near(expected.x, rect.anchoredPosition.x);
        Near(expected.y, rect.anchoredPosition.y);
    }

    [Fact]
    public void BouncyRect_moves_from_where_it_stood_along_the_bounce_and_the_sideways_sine()
    {
        var bouncy = Create<BouncyRect>();
        RectOf(bouncy).anchoredPosition = new Vector2(100f, 200f);
        Load(bouncy);
        var upDown = Create<BouncyRect>();
        RectOf(upDown).anchoredPosition = new Vector2(-50f, 0f);
        Load(upDown, ("horizontalEnabled", false), ("verticalMode", DemoEasing.WaveMode.Sine));

        Engine.Frame();
        NearPosition(new Vector2(100f, 200f), RectOf(bouncy));
        Engine.Run(69);

        NearPosition(new Vector2(100f, 200f) + SineBounce(1.4f) - SineBounce(0.02f), RectOf(bouncy));
        NearPosition(new Vector2(-50f, 40f * Sin(2 * Math.PI * 1.4) - 40f * Sin(2 * Math.PI * 0.02)), RectOf(upDown));
    }

    [Fact]
    public void BouncyRect_follows_the_lemniscate_through_its_easing_curve()
    {
        static Vector2 Lemniscate(float t)
        {
            double phase = (t * 0.35 + 0.25) % 1.0;
            double u = phase * 0.5 * 2 * Math.PI;
            double denom = 1 + Math.Sin(u) * Math.Sin(u);
            return new Vector2((float)(220 * Math.Cos(u) / denom), (float)(90 * Math.Sin(u) * Math.Cos(u) / denom));
        }
        var bouncy = Load(Create<BouncyRect>(), ("pathMode", BouncyRect.PathMode.Lemniscate), ("lemniscateEasing", AnimationCurve.Linear(0f, 0f, 1f, 0.5f)));

        Engine.Run(100);

        NearPosition(Lemniscate(2f) - Lemniscate(0.02f), RectOf(bouncy));
    }

    [Fact]
    public void BouncyRect_tilt_starts_from_zero_and_rebase_makes_the_current_spot_the_centre()
    {
        var bouncy = Load(Create<BouncyRect>());
        Engine.Run(10);
        bouncy.SetAngleTiltEnabled(true);
        Engine.Frame();
        Assert.Equal(0f, RectOf(bouncy).localEulerAngles.z);
        Engine.Run(20);
        // Bounce 15 stupnu 0.5x za sekundu, od casu zapnuti (0.2 s).
        Near(15f * Math.Abs(Sin(Math.PI * 0.5 * 0.42)) - 15f * Math.Abs(Sin(Math.PI * 0.5 * 0.02)), RectOf(bouncy).localEulerAngles.z);

        bouncy.RebaseToCurrentPosition();
        Vector2 centre = RectOf(bouncy).anchoredPosition;
        Engine.Frame();
        NearPosition(centre + SineBounce(0.64f) - SineBounce(0.02f), RectOf(bouncy));
    }

    [Fact]
    public void Effects_without_a_Canvas_above_them_log_their_error()
    {
        foreach (Type type in new[] { typeof(BouncyRect), typeof(CopperBars), typeof(StarField) })
        {
            Scene.Create(type.Name, null, typeof(CanvasRenderer), type).SetActive(true);
            Assert.Contains($"[Error] [{type.Name}] Objekt '{type.Name}' ", Log);
        }
    }

    [Fact]
    public void EntranceEffect_slides_in_past_its_rest_position_fades_in_and_slides_out()
    {
        var runner = Load(Create<PositionEventTrigger>());
        var entrance = Create<EntranceEffect>();
        RectOf(entrance).anchoredPosition = new Vector2(0f, -200f);

        runner.StartCoroutine(entrance.PlayIn());
        var group = entrance.GetComponent<CanvasGroup>();
        Assert.True(entrance.gameObject.activeSelf);
        Assert.InRange(RectOf(entrance).anchoredPosition.y, 100f, 200f);
        Assert.InRange(group.alpha, 0.01f, 0.1f);
        float lowest = float.MaxValue;
        for (int i = 0; i < 35; i++)
        {
            Engine.Frame();
            lowest = Math.Min(lowest, RectOf(entrance).anchoredPosition.y);
        }
        Assert.True(lowest < -210f, $"no overshoot: lowest {lowest}");
        Assert.Equal(new Vector2(0f, -200f), RectOf(entrance).anchoredPosition);
        Assert.Equal(1f, group.alpha);

        runner.StartCoroutine(entrance.PlayOut());
        Engine.Run(15);
        Assert.InRange(RectOf(entrance).anchoredPosition.y, -150f, 150f);
        Assert.InRange(group.alpha, 0.1f, 0.9f);
        Engine.Run(20);
        Near(200f, RectOf(entrance).anchoredPosition.y);
        Assert.Equal(0f, group.alpha);
        Assert.False(entrance.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(EntranceEffect.PositionControl.VerticalOnly, EntranceEffect.SlideFrom.Top, true)]
    [InlineData(EntranceEffect.PositionControl.HorizontalOnly, EntranceEffect.SlideFrom.Left, true)]
    [InlineData(EntranceEffect.PositionControl.None, EntranceEffect.SlideFrom.Top, true)]
    [InlineData(EntranceEffect.PositionControl.Full, EntranceEffect.SlideFrom.Bottom, false)]
    public void EntranceEffect_moves_only_the_axes_it_controls(EntranceEffect.PositionControl control, EntranceEffect.SlideFrom from, bool overshoot)
    {
        var runner = Load(Create<PositionEventTrigger>());
        var entrance = Create<EntranceEffect>();
        Engine.Set(entrance, "positionControl", control);
        Engine.Set(entrance, "slideFrom", from);
        Engine.Set(entrance, "overshootOnEnter", overshoot);
        RectOf(entrance).anchoredPosition = new Vector2(10f, 20f);
        runner.StartCoroutine(entrance.PlayIn());
        var moved = new List<Vector2>();
        for (int i = 0; i < 35; i++)
        {
            // Druhou osu mezitim ridi jiny skript (napr. WaveText X).
            Vector2 p = RectOf(entrance).anchoredPosition;
            if (control == EntranceEffect.PositionControl.VerticalOnly) p.x = 500f;
            if (control == EntranceEffect.PositionControl.HorizontalOnly) p.y = 77f;
            RectOf(entrance).anchoredPosition = p;
            Engine.Frame();
            moved.Add(RectOf(entrance).anchoredPosition);
        }

        Vector2 mid = moved[2], end = moved[34];
        switch (control)
        {
            case EntranceEffect.PositionControl.VerticalOnly:
                Assert.Equal(500f, mid.x);
                Assert.True(mid.y > 100f);
                Assert.Equal(new Vector2(500f, 20f), end);
                break;
            case EntranceEffect.PositionControl.HorizontalOnly:
                Assert.Equal(77f, mid.y);
                Assert.True(mid.x < -100f);
                Assert.Equal(new Vector2(10f, 77f), end);
                break;
            case EntranceEffect.PositionControl.None:
                Assert.All(moved, p => Assert.Equal(new Vector2(10f, 20f), p));
                break;
            default:
                Assert.True(mid.y < -100f);
                Assert.All(moved, p => Assert.True(p.y <= 20f, $"passed the rest position: {p.y}"));
                Assert.Equal(new Vector2(10f, 20f), end);
                break;
        }
        Assert.Equal(1f, entrance.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void PositionEventTrigger_fires_each_event_once_when_x_crosses_it_in_its_direction()
    {
        var target = RectOf(Load(Create<CanvasGroup>()));
        target.anchoredPosition = new Vector2(200f, 0f);
        int up = 0, down = 0;
        var onUp = new UnityEvent();
        onUp.AddListener(() => up++);
        var onDown = new UnityEvent();
        onDown.AddListener(() => down++);
        Load(Create<PositionEventTrigger>(), ("target", target), ("events", new[]
        {
            new PositionEventTrigger.PositionTrigger { triggerX = 100f, triggerWhenRising = true, onTrigger = onUp },
            new PositionEventTrigger.PositionTrigger { triggerX = 50f, triggerWhenRising = false, onTrigger = onDown },
        }));

        var seen = new List<(int, int)>();
        foreach (float x in new[] { 200f, 150f, 0f, -10f, 120f, 130f, 40f })
        {
            target.anchoredPosition = new Vector2(x, 0f);
            Engine.Frame();
            seen.Add((up, down));
        }

        Assert.Equal(new[] { (0, 0), (0, 0), (0, 1), (0, 1), (1, 1), (1, 1), (1, 2) }, seen);
    }
}
