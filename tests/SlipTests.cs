/*
 * Checks build options on full scenes: the Tricot optimize toggle that shifts cells next to an
 * unused course, the one-loop mode and how the 3D view leaves it, and the jacquard panel's zoom,
 * fractional cpc and Escape key. MovedBesideUnused measures how far cells have moved off their
 * rows, so a test can compare the scene before and after a rebuild.
 */
using System;
using System.Linq;
using DoubleRaschel;
using UnityEngine;
using Xunit;

public class SlipTests
{
    /// <summary>
    /// How far the used cells beside an unused cell of their column are from their rows.
    /// </summary>
    static float MovedBesideUnused(Scene scene)
    {
        OctopusSet set = scene.front;
        float moved = 0;
        for (int x = 0; x < set.nWidth; x++)
        {
            for (int y = 0; y < set.nHeight; y++)
            {
                Octopus cell = set.GetOctopus(x, y);
                // GetOctopus wraps y, so the rows above the top and below the bottom are the
                // opposite edge rows; if no used cell has an unused neighbour, the result stays 0.
                if (cell.used && (!set.GetOctopus(x, y + 1).used || !set.GetOctopus(x, y - 1).used))
                {
                    moved = Math.Max(moved, Math.Abs(cell.posY - y * scene.simulation.context.realDistY));
                }
            }
        }
        return moved;
    }

    [Fact]
    public void TheOptimizeToggleMovesCellsTowardAnUnusedCourse()
    {
        Scene scene = Design.Start("Tricot");
        // Without optimizing, each cell next to an unused course sits exactly on its row.
        Assert.Equal(0f, MovedBesideUnused(scene), 3);

        scene.SetValue("TricotOptimize", "true");
        scene.Call("UIManager", "Button_Simulation");
        scene.Run(5);

        Assert.True(MovedBesideUnused(scene) > 1f);
        // Optimizing moves cells but leaves the same 60 used cells as the plain build.
        Assert.Equal(60, scene.front.octopusList.Count(o => o.used));
    }

    [Fact]
    public void OneLoopLaysOneStrandABarAndThe3DViewAllOfThem()
    {
        Scene scene = Design.Start("DoubleRaschel");
        // Counts the heads on one layer that are not sheared, that is one bar's strand heads.
        int strands(int layer) => scene.front.octopusList.SelectMany(o => o.ListOfHead).Count(h => h.Layer == layer && !h.isShearing);

        scene.SetValue("DROneLoop", "true");
        scene.Run(5);

        Assert.True(Common.IS_ONE_LOOP);
        // The pile strand: 25 heads in each of its 2 sheared courses; the front bar: a head a course.
        Assert.Equal(50, scene.front.octopusList.Sum(o => o.ListOfHead.Count(h => h.isShearing)));
        // Layer 1 holds 4 heads, one for each of the 4 courses in one loop.
        Assert.Equal(4, strands(1));

        scene.SetValue("DR3D", "true");
        scene.Run(11);

        // The 3D view turns one loop off and rebuilds all strands: 200 sheared heads, and 32
        // front-bar heads, one for each cell of the 8 by 4 grid.
        Assert.False(Common.IS_ONE_LOOP);
        Assert.Equal(200, scene.front.octopusList.Sum(o => o.ListOfHead.Count(h => h.isShearing)));
        Assert.Equal(32, strands(1));
    }

    [Fact]
    public void TheJacquardPanelZoomsAndHidesWithAFractionalCpc()
    {
        Scene scene = Design.Start("RaschelJacquard");

        Host.Scroll(1);
        scene.Run(1);
        // One notch forward gives 50 - 0.55 × 48 = 23.6, the size the jacquard window test also
        // reaches.
        Assert.Equal(50 - 0.55f * 48, scene.camera.orthographicSize, 3);
        Assert.Equal(18.5f, scene.simulation.project.environment.cpc);

        // Escape is held and not released; one frame is enough to hide the controls.
        Host.KeyDown(KeyCode.Escape);
        scene.Run(1);
        Assert.False(scene.objects["Canvas"].activeSelf);
    }
}
