/*
 * Tile-map orientation, which only has Orthogonal, and the four tile render orders, both stored as
 * bytes.
 */
using UnityEngine;


namespace X_UniTMX
{
    public enum Orientation : byte
    {
        Orthogonal,
    }

    public enum RenderOrder : byte
    {
        Right_Down,
        Right_Up,
        Left_Down,
        Left_Up
    }
}
