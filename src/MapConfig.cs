/*
 * Holds the map's grid dimensions and converts between world positions and a per-mille coordinate
 * scaled to the whole map. MapSize keeps a rectangle of grid rows and columns in static fields and
 * turns its middle cell into world-space boundaries. Call Init before a run of CompareSize calls,
 * or InitCenter before MoveDir and the boundary getters. Rows run along world x and columns along
 * world z.
 */
using UnityEngine;

//地图 界限 ，大小配置 
public static class MapConfig
{
	static public int GRID_NUM = 27;
    static public float PIXEL_SCALE = 51.2f;
    static public float GRID_PIXEL = 1536.0f;   // 图片尺寸的大小
    /// <summary>
    /// With the defaults this is 1536 / 51.2 = 30 world units per cell. It is computed once when
    /// the class is initialized, so changing GRID_PIXEL or PIXEL_SCALE later does not update it.
    /// </summary>
    static public float GRID_SIZE = GRID_PIXEL / PIXEL_SCALE;

    //得到中心角与内部一点的坐标
    static public Vector3 GetCoordinate(Vector3 pos)
    {
        float zoomSize = GRID_SIZE * GRID_NUM; //格子数*格子大小
        Vector3 result = Vector3.zero;
        // Maps a world position to thousandths of the full map side, floored. With 27 cells of 30
        // the side is 810, so pos.x = 405 gives 500. World z goes into result.y, and result.z
        // stays 0.
        result.x = Mathf.FloorToInt((pos.x / zoomSize)*1000);
        result.y = Mathf.FloorToInt((pos.z / zoomSize)*1000);
        return result;
    }

    static public Vector3 GetCoordinate(float x, float y)
    {
        float zoomSize = GRID_SIZE * GRID_NUM; //格子数*格子大小
        Vector3 result = Vector3.zero;
        result.x = Mathf.FloorToInt((x / zoomSize) * 1000);
        result.y = Mathf.FloorToInt((y / zoomSize) * 1000);

        return result;
    }

    //得到相对位置
    static public Vector3 GetPosByCoordinate(int x, int y)
    {
        float zoomSize = GRID_SIZE * GRID_NUM; //格子数*格子大小
        Vector3 result = Vector3.zero;
        // Inverse of GetCoordinate, writing the second value back to world z: (500, 250) becomes x
        // = 405, z = 202.5.
        result.x = (float)x/1000 * zoomSize;
        result.z = (float)y/1000 * zoomSize;

        return result;
    }
}

/// <summary>
/// 地图各方向的边界
/// </summary>
public static class MapSize
{
    public static int minRow = 0;
    public static int maxRow = 0;
    public static int minCol = 0;
    public static int maxCol = 0;

    public static int centerRow;
    public static int centerCol;

    public static void Init()
    {
        // Starts min above and max below any expected index, so the first CompareSize call sets
        // all four bounds.
        minRow = minCol = 40;
        maxRow = maxCol = 0;
    }

    public static void CompareSize(int row, int col)
    {

        if (minRow > row)
        {
            minRow = row;
        }
        if (maxRow < row)
        {
            maxRow = row;
        }

        if (minCol > col)
        {
            minCol = col;
        }
        if (maxCol < col)
        {
            maxCol = col;
        }
    }

    public static void InitCenter(int centerRow,int centerCol)
    {
        minRow = centerRow - 1;
        maxRow = centerRow + 1;
        minCol = centerCol - 1;
        maxCol = centerCol + 1;
    }
    public static int GetCenterRow()
    {
        // This equals the center only while the window is three cells wide, as InitCenter leaves
        // it and MoveDir keeps it.
        return minRow + 1;
    }
    public static int GetCenterCol()
    {
        return minCol + 1;
    }

    public static void MoveDir(MoveViewDir dir)
    {
        switch (dir)
        {
            case MoveViewDir.left:
                {
                    minRow--;
                    maxRow--;
                }
                break;
            case MoveViewDir.top:
                {
                    minCol++;
                    maxCol++;
                }
                break;
            case MoveViewDir.right:
                {
                    minRow++;
                    maxRow++;
                }
                break;
            case MoveViewDir.bottom:
                {
                    minCol--;
                    maxCol--;
                }
                break;
        }
    }

    public static float GetLeftBoundary()
    {
        // Integer division picks the middle row, so minRow 4 and maxRow 6 give 5 * 30 = 150, and
        // the right boundary is one cell further at 180.
        return ((minRow+maxRow)/2) * MapConfig.GRID_SIZE;
    }
    public static float GetRightBoundary()
    {
        return ((minRow + maxRow)/2 + 1) * MapConfig.GRID_SIZE;
    }
    public static float GetBottomBoundary()
    {
        // Shifted down by 0.67 of a cell, which is 20.1 with the default cell size of 30.
        return ((minCol + maxCol) / 2) * MapConfig.GRID_SIZE - MapConfig.GRID_SIZE * 0.67f;
    }
    public static float GetTopBoundary()
    {
        return ((minCol + maxCol) / 2 + 1) * MapConfig.GRID_SIZE - MapConfig.GRID_SIZE * 0.67f;
    }


    public static float GetWorldLeftBoundary()
    {
        return 0;
    }
    public static float GetWorldRightBoundary()
    {
        return MapConfig.GRID_NUM * MapConfig.GRID_SIZE;
    }
    public static float GetWorldBottomBoundary()
    {
        return 0;
    }
    public static float GetWorldTopBoundary()
    {
        return MapConfig.GRID_NUM * MapConfig.GRID_SIZE;
    }
}
