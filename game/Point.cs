using UnityEngine;

/// <summary>
/// A cell on the edit board, x across and y down.
/// </summary>
public struct Point
{
    public static readonly Point Empty = new Point(0, 0);

    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
