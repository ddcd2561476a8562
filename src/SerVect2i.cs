/*
 * Serializable pair of integers, zero by default or set through the two-argument constructor.
 */
using System;
using UnityEngine;


[Serializable]
public class SerVect2i
{
    public int X;
    public int Y;

    public SerVect2i()
    {
        X = 0;
        Y = 0;
    }

    public SerVect2i(int x, int y)
    {
        X = x;
        Y = y;
    }
}
