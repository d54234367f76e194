/*
 * Checks the grid arithmetic of OctopusSet on its own, with no scene: wrapping of indices, real
 * positions across the edge, midpoints around an unused cell, and Clear. Grid resets Host and
 * builds a new 10 by 4 set for each test.
 */
using DoubleRaschel;
using UnityEngine;
using Xunit;

public class OctopusSetTests
{
    /// <summary>
    /// A grid of 10 x 4 cells, 2 apart across and 3 apart up.
    /// </summary>
    static OctopusSet Grid()
    {
        Host.Reset();
        OctopusSet set = new GameObject("Front").AddComponent<OctopusSet>();
        set.Initialize(null, 10, 4, 1, 2f, 3f);
        return set;
    }

    [Fact]
    public void IndicesWrapBothWaysAndKeepTheirRealDistanceAcrossTheEdge()
    {
        OctopusSet set = Grid();

        Assert.Equal(40, set.octopusList.Count);
        // ClipXY wraps each axis by its size: 12 mod 10 gives 2, and -5 on a height of 4 gives -5
        // + 8 = 3.
        POINT clipped = set.ClipXY(12, 3);
        Assert.Equal((2, 3), (clipped.x, clipped.y));
        clipped = set.ClipXY(-1, -5);
        Assert.Equal((9, 3), (clipped.x, clipped.y));
        Assert.Same(set.GetOctopus(9, 3), set.GetOctopus(-1, -1));
        // The list is row-major with index y × 10 + x: clipped.x - 7 is 2 and wraps to nothing,
        // giving index 32.
        Assert.Same(set.octopusList[3 * 10 + 2], set.GetOctopus(clipped.x - 7, clipped.y));

        // The real position is not wrapped: x -1 gives -1 × 2 = -2 rather than 9 × 2, and 21 gives
        // 42; on y, 5 × 3 = 15 and -1 × 3 = -3.
        Assert.Equal(-2f, set.FindRealPosX(set.GetOctopus(-1, 0), -1));
        Assert.Equal(42f, set.FindRealPosX(set.GetOctopus(21, 0), 21));
        Assert.Equal(15f, set.FindRealPosY(set.GetOctopus(0, 5), 5));
        Assert.Equal(-3f, set.FindRealPosY(set.GetOctopus(0, -1), -1));
    }

    [Fact]
    public void TheMidpointMovesOnlyTowardAnUnusedCell()
    {
        OctopusSet set = Grid();
        set.octopusList.ForEach(o => o.used = true);
        set.GetOctopus(3, 1).used = false;

        // All used: each cell is already at the middle of its neighbours, across the edge too.
        Assert.Equal(set.GetOctopus(6, 1).posX, set.FindMidPoint_X(set.GetOctopus(6, 1), 6, 1, null), 3);
        Assert.Equal(set.GetOctopus(0, 1).posX, set.FindMidPoint_X(set.GetOctopus(0, 1), 0, 1, null), 3);
        Assert.Equal(set.GetOctopus(4, 0).posY, set.FindMidPoint_Y(set.GetOctopus(4, 0), 4, 0, null), 3);
        // Beside the unused cell (3, 1) the neighbour is searched further on.
        Assert.Equal((2f + 8f) / 2, set.FindMidPoint_X(set.GetOctopus(2, 1), 2, 1, null), 3);
        // Cell (3, 2) has (3, 1) unused below it, so (3, 0) at y 0 is used instead; with (3, 3) at
        // y 9 above, the midpoint is 4.5.
        Assert.Equal((0f + 9f) / 2, set.FindMidPoint_Y(set.GetOctopus(3, 2), 3, 2, null), 3);

        // Clear empties the cell list and sets the head count back to zero.
        set.Clear();
        Assert.Empty(set.octopusList);
        Assert.Equal(0, set.m_nHeadCount);
    }
}
