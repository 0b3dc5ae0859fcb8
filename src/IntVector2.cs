/*
 * Serializable integer 2D vector that Unity can store in inspector fields, convertible to a float
 * Vector2.
 */
using UnityEngine;

[System.Serializable]
public struct IntVector2
{
    public int x, y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    int sqrMagnitude { get { return x * x + y * y; } }

    public Vector2 toVector2()
    {
        return new Vector2(x, y);
    }
}
