/*
 * Mutable grid coordinate compared by value, used as a dictionary key and as an equality target
 * across the board code.
 */
using System;

[Serializable]
public class GamePoint {
    public int x, y;

    public GamePoint()
        : this(0, 0){}

    public GamePoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The new point has its own fields, so later changes to either point do not affect the other.
    /// </summary>
    public GamePoint(GamePoint other) : 
        this(other.x, other.y) { }

    public override bool Equals(object other)
    {
        if (other == null || !(other is GamePoint))
        {
            return false;
        }
        return x == ((GamePoint)other).x && y == ((GamePoint)other).y;
    }

    /// <summary>
    /// Changing x or y changes the hash, so a point already used as a Dictionary key must not be
    /// changed in place.
    /// </summary>
    public void SetPoint(GamePoint other)
    {
        this.x = other.x;
        this.y = other.y;
    }

    public override int GetHashCode()
    {
        // The hash is the coordinate sum, so (1,2) and (2,1) share a bucket, and Equals tells them
        // apart.
        return (x.GetHashCode() + y.GetHashCode()).GetHashCode();
    }

    /// <summary>
    /// Null-safe: two nulls are equal, and one null against a point is not.
    /// </summary>
    public static bool operator ==(GamePoint a, GamePoint b)
    {
        if (System.Object.ReferenceEquals(a, null))
        {
            return System.Object.ReferenceEquals(b, null);
        }

        if (System.Object.ReferenceEquals(b, null))
        {
            return false;
        }

        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(GamePoint a, GamePoint b)
    {
        if (System.Object.ReferenceEquals(a, null))
        {
            return !System.Object.ReferenceEquals(b, null);
        }

        if (System.Object.ReferenceEquals(b, null))
        {
            return true;
        }

        return a.x != b.x || a.y != b.y;
    }
}
