/*
 * Checks MapConfig's conversion between world and grid in both directions. Also checks MapSize's
 * row and column window, moves of its centre, and its boundaries.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
    [Fact]
    public void CoordinatesConvertBothWays()
    {
        Vector3 c = MapConfig.GetCoordinate(new Vector3(405f, 0f, 810f));
        // x 405 maps to 500 and z 810 maps to 1000, the same ratio on both axes, and the grid row
        // lands in the vector's y.
        Assert.Equal(new Vector3(500f, 1000f, 0f), c);
        Vector3 p = MapConfig.GetPosByCoordinate(500, 1000);
        Assert.Equal(405f, p.x, 3);
        Assert.Equal(810f, p.z, 3);
    }

    [Fact]
    public void MapSizeKeepsItsWindow()
    {
        MapSize.Init();
        MapSize.CompareSize(4, 6);
        MapSize.CompareSize(6, 4);
        // CompareSize widens the minimum and maximum of each axis: (4,6) then (6,4) give rows 4 to
        // 6 and columns 4 to 6.
        Assert.Equal(new[] { 4, 6, 4, 6 }, new[] { MapSize.minRow, MapSize.maxRow, MapSize.minCol, MapSize.maxCol });

        MapSize.InitCenter(5, 5);
        // From centre (5,5), right lowers the column to 4 and bottom raises the row to 6.
        MapSize.MoveDir(MoveViewDir.right);
        MapSize.MoveDir(MoveViewDir.bottom);
        Assert.Equal(6, MapSize.GetCenterRow());
        Assert.Equal(4, MapSize.GetCenterCol());
        Assert.Equal(180f, MapSize.GetLeftBoundary(), 3);
        // The left and right boundaries lie one 30-unit step apart.
        Assert.Equal(210f, MapSize.GetRightBoundary(), 3);
        // 4 × 30 − 30 × 0.67 = 120 − 20.1 = 99.9.
        Assert.Equal(4 * 30f - 30f * 0.67f, MapSize.GetBottomBoundary(), 3);
        Assert.Equal(810f, MapSize.GetWorldTopBoundary(), 3);
    }
}
