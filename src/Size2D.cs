/*
 * Holds a width and height as two public floats set by the constructor.
 */
using System;
using UnityEngine;

public class Size2D : Nullable
{
    public float width;
    public float height;
    public Size2D(float width, float height)
    {
        this.width = width;
        this.height = height;
    }
}
