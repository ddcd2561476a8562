/*
 * Integer cell coordinate used across the board, with value equality, component-wise arithmetic
 * and conversion to screen units through MatchConsts.CELL_SIZE.
 */
using System;
using UnityEngine;

[Serializable]
public struct BoardPos
{
    public int x;
    public int y;

    public BoardPos(int newx, int newy)
    {
        x = newx;
        y = newy;
    }

    public static readonly BoardPos Zero = new BoardPos(0, 0);

    public Vector2 ToVector2ScreenPos()
    {
        return new Vector2(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y);
    }

    public Vector3 ToVector3ScreenPos()
    {
        return new Vector3(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y, 0);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }

    /// <summary>
    /// Compares fields without boxing; the object overload checks the runtime type before unboxing
    /// into this.
    /// </summary>
    public bool Equals(BoardPos obj)
    {
        return obj.x == x && obj.y == y;
    }

    public override bool Equals(System.Object obj)
    {
        // Check for null values and compare run-time types.
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj.GetType() == GetType() && Equals((BoardPos)obj);
    }

    public override int GetHashCode()
    {
        // Overflow is fine, just wrap
        unchecked
        {
            // Combines both fields with the 17/23 scheme, so equal positions always hash equal, as
            // dictionaries and sets need.
            int hash = 17;
            hash = hash * 23 + x.GetHashCode();
            hash = hash * 23 + y.GetHashCode();
            return hash;
        }
    }

    public float DistanceTo(BoardPos to)
    {
        // Euclidean distance, e.g. (0,0) to (3,4) is 5.
        return UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Pow(x - to.x, 2) + UnityEngine.Mathf.Pow(y - to.y, 2));
    }

    public static bool operator ==(BoardPos obj1, BoardPos obj2)
    {
        if (ReferenceEquals(obj1, null)) return false;
        if (ReferenceEquals(obj2, null)) return false;
        return obj1.x == obj2.x && obj1.y == obj2.y;
    }

    public static bool operator !=(BoardPos obj1, BoardPos obj2)
    {
        return !(obj1 == obj2);
    }

    public static BoardPos operator +(BoardPos obj1, BoardPos obj2)
    {
        return new BoardPos(obj1.x + obj2.x, obj1.y + obj2.y);
    }

    public static BoardPos operator -(BoardPos obj1, BoardPos obj2)
    {
        return new BoardPos(obj1.x - obj2.x, obj1.y - obj2.y);
    }

    /// <summary>
    /// Integer division truncates toward zero per component: (-3, 5) / 2 is (-1, 2).
    /// </summary>
    public static BoardPos operator /(BoardPos obj1, int divider)
    {
        return new BoardPos(obj1.x / divider, obj1.y / divider);
    }

    /// <summary>
    /// Scales both components; multiplying by -1 mirrors an offset, as GetTripleLineAction does.
    /// </summary>
    public static BoardPos operator *(BoardPos obj1, int divider)
    {
        return new BoardPos(obj1.x * divider, obj1.y * divider);
    }
}
