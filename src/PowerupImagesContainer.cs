/*
 * Holds an inspector-assigned array of power-up sprites for other components to read.
 */
using UnityEngine;

public class PowerupImagesContainer : MonoBehaviour {
    public Sprite[] PowerupImages;
}
