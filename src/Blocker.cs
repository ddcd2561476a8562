/*
 * Tags a blocker object with the tile type it stands for.
 */
using UnityEngine;

public class Blocker : MonoBehaviour
{
    public TileType BlockerType;
}
