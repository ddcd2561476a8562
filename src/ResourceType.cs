/*
 * Resource kinds, numbered implicitly from Food at 0 to Shield at 4.
 */
using UnityEngine;

public enum ResourceType
{
    Food, // bereny
    Wood, // pine_bark
    Stone, // quartzite+stone
    Powerup, // precom
    Shield
}
