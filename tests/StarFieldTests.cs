/*
 * Tests a StarField graphic by reading back the quads it writes into its mesh. Stars turns each
 * group of four vertices into a star's centre, width and colour. The tests compare snapshots taken
 * one engine frame apart. Expected movement comes from Speed, a linear map from star size to
 * speed. A star that moves the wrong way is treated as having left the area and respawned at the
 * opposite edge. The scenarios cover the default canvas-sized area, a small area with rightward
 * and diagonal drift, the texture choice, and a speed boost with the angle bounce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StarFieldTests : DemoTest
{
    // Hvezdy z meshe: stred a velikost kazdeho quadu (4 vertexy), jeho barva.
    private static (Vector2 centre, float size, Color32 color)[] Stars(StarField field)
    {
        VertexHelper vh = field.populatedMesh;
        // Each quad must have exactly six indices (two triangles), so 40 stars mean 160 vertices
        // and 240 indices.
        Assert.Equal(vh.currentVertCount / 4 * 6, vh.currentIndexCount);
        return Enumerable.Range(0, vh.currentVertCount / 4).Select(i =>
        {
            UIVertex a = default, c = default;
            // Vertices 0 and 2 are taken as opposite corners. Their midpoint is the centre and
            // their x difference is the size. The colour is read from the first vertex only.
            vh.PopulateUIVertex(ref a, i * 4);
            vh.PopulateUIVertex(ref c, i * 4 + 2);
            return (new Vector2((a.position.x + c.position.x) / 2f, (a.position.y + c.position.y) / 2f), c.position.x - a.position.x, a.color);
        }).ToArray();
    }

    // Rychlost podle velikosti: minSize..maxSize -> minSpeed..maxSpeed.
    private static float Speed(float size, float maxSpeed) => 60f + (maxSpeed - 60f) * (size - 2f) / 4f;

    private static void AssertMovedLeft((Vector2 centre, float size, Color32)[] before, (Vector2 centre, float size, Color32)[] after, float maxSpeed)
    {
        for (int i = 0; i < before.Length; i++)
        {
            if (after[i].centre.x > before[i].centre.x)
            {
                Near(1160f, after[i].centre.x);   // vyjela vlevo, vraci se na pravem okraji
                continue;
            }
            // Otherwise x drops by one 0.02 s frame of the speed from Speed, within 0.02, and y
            // stays the same. For example, with maxSpeed 260 a size-4 star moves 60 + 200·2/4 =
            // 160 per second, which is 3.2 per frame.
            Near(before[i].centre.x - Speed(before[i].size, maxSpeed) * 0.02f, after[i].centre.x, 0.02);
            Near(before[i].centre.y, after[i].centre.y);
        }
    }

    [Fact]
    public void StarField_spreads_stars_over_the_canvas_and_moves_bigger_ones_faster()
    {
        var field = Load(Create<StarField>(typeof(CanvasRenderer)), ("starCount", 40));
        Assert.False(field.raycastTarget);
        // The first frame fills the mesh, and the snapshot taken after it is the baseline for one
        // frame of movement.
        Engine.Frame();
        var before = Stars(field);
        Engine.Frame();
        var after = Stars(field);

        Assert.Equal(40, after.Length);
        Assert.All(after, s =>
        {
            // Stars must lie within 1160 horizontally and 740 vertically on either side of the
            // centre, with sizes between 2 and 6.
            Assert.InRange(Math.Abs(s.centre.x), 0f, 1160f);
            Assert.InRange(Math.Abs(s.centre.y), 0f, 740f);
            Assert.InRange(s.size, 2f, 6f);
            Assert.Equal(new Color32(255, 255, 255, 255), s.color);
        });
        // Requiring stars beyond 500 on both sides checks that they are spread across the area,
        // not bunched.
        Assert.Contains(after, s => s.centre.x < -500f);
        Assert.Contains(after, s => s.centre.x > 500f);
        // 260 is the top speed expected for the largest stars with default fields.
        AssertMovedLeft(before, after, 260f);
    }

    [Fact]
    public void StarField_brings_a_star_that_leaves_the_area_back_at_the_opposite_edge()
    {
        var red = new Color(1f, 0f, 0f);
        var field = Load(Create<StarField>(typeof(CanvasRenderer)), ("starCount", 20), ("useCanvasSize", false), ("areaSize", new Vector2(100f, 60f)),
            ("edgeMargin", 0f), ("direction", new Vector2(3f, 0f)), ("starColor", red));
        // A 100 by 60 area with no margin puts the edges at ±50 and ±30. Direction (3, 0) drifts
        // right, so a respawn has to land on the left edge.
        Engine.Frame();
        int respawned = 0;
        for (int frame = 0; frame < 100; frame++)
        {
            var before = Stars(field);
            Engine.Frame();
            var after = Stars(field);
            for (int i = 0; i < after.Length; i++)
            {
                Assert.InRange(after[i].centre.x, -50f, 50f);
                Assert.InRange(after[i].centre.y, -30f, 30f);
                Assert.Equal((Color32)red, after[i].color);
                // Any star whose x did not increase must have wrapped, and it must land exactly on
                // x = -50.
                if (after[i].centre.x >= before[i].centre.x) continue;
                Assert.Equal(-50f, after[i].centre.x);
                respawned++;
            }
        }
        // At least 20 respawns over 100 frames shows that wrapping really happens for this star
        // count.
        Assert.True(respawned >= 20, $"{respawned} respawns");

        // Sikmy smer: hvezdy vstupuji levym i spodnim okrajem, podel nich rozprostrene, ne v jednom rohu.
        var diagonal = Load(Create<StarField>(typeof(CanvasRenderer)), ("starCount", 20), ("useCanvasSize", false), ("areaSize", new Vector2(100f, 60f)),
            ("edgeMargin", 0f), ("direction", new Vector2(3f, 2f)));
        // With direction (3, 2) a star that went back on either axis has respawned, and it must
        // sit on the left edge (x = -50) or the bottom edge (y = -30).
        Engine.Frame();
        var entries = new List<Vector2>();
        for (int frame = 0; frame < 100; frame++)
        {
            var before = Stars(diagonal);
            Engine.Frame();
            var after = Stars(diagonal);
            for (int i = 0; i < after.Length; i++)
            {
                if (after[i].centre.x >= before[i].centre.x && after[i].centre.y >= before[i].centre.y) continue;
                Assert.True(after[i].centre.x == -50f || after[i].centre.y == -30f, $"respawn at {after[i].centre.x}, {after[i].centre.y}");
                entries.Add(after[i].centre);
            }
        }
        // These entries are well away from the corner (-50, -30), which shows that respawns are
        // spread along both edges.
        Assert.Contains(entries, p => p.x == -50f && p.y > -20f);
        Assert.Contains(entries, p => p.y == -30f && p.x > -40f);
    }

    [Fact]
    public void StarField_draws_its_own_texture_or_the_white_one()
    {
        var plain = Load(Create<StarField>(typeof(CanvasRenderer)));
        // Without starTexture the main texture is a single white pixel. With one set, that same
        // instance is returned.
        Assert.Equal(new Color32(255, 255, 255, 255), ((Texture2D)plain.mainTexture).GetPixels32().Single());
        var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        Assert.Same(texture, Load(Create<StarField>(typeof(CanvasRenderer)), ("starTexture", texture)).mainTexture);
    }

    [Fact]
    public void StarField_add_speed_rebuilds_faster_stars_and_the_angle_bounce_swings_the_direction()
    {
        var field = Load(Create<StarField>(typeof(CanvasRenderer)), ("starCount", 30));
        Engine.Run(5);
        // AddSpeed(1000) raises the top of the speed map to 1260, and the next measured frame
        // already moves the existing stars at the new speeds.
        field.AddSpeed(1000f);
        Engine.Frame();
        var before = Stars(field);
        Engine.Frame();
        AssertMovedLeft(before, Stars(field), 1260f);

        field.SetAngleBounceEnabled(true);
        // Right after enabling the bounce, the rotation is still small enough for the
        // straight-left check to pass.
        before = Stars(field);
        Engine.Frame();
        AssertMovedLeft(before, Stars(field), 1260f);
        Engine.Run(19);
        before = Stars(field);
        Engine.Frame();
        var after = Stars(field);
        // Bounce 25 stupnu 0.3x za sekundu od zapnuti; smer doleva otoceny o (uhel - pocatecni uhel).
        double angle = (25 * Math.Abs(Math.Sin(Math.PI * 0.3 * 0.42)) - 25 * Math.Abs(Math.Sin(Math.PI * 0.3 * 0.02))) * Math.PI / 180;
        // The first star that moved left is used, which skips any star that just respawned.
        int i = Enumerable.Range(0, after.Length).First(k => after[k].centre.x < before[k].centre.x);
        Vector2 moved = after[i].centre - before[i].centre;
        // Negating the move gives its angle from straight left. The 0.42 s is 21 frames after
        // enabling (1 + 19 + 1), and the starting angle is taken at 0.02 s. That gives
        // 25·|sin(0.396)| − 25·|sin(0.019)| ≈ 9.6 − 0.5 ≈ 9.2 degrees.
        Near(Math.Atan2(-moved.y, -moved.x), angle, 0.002);
        // The distance moved must still equal one frame of the 1260 speed map, so the bounce
        // changes only the direction.
        Near(Speed(before[i].size, 1260f) * 0.02f, Math.Sqrt(moved.sqrMagnitude), 0.02);
    }
}
