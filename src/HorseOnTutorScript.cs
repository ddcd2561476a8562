/*
 * Shows the player's horse as the icon, using HorseType as an index into Sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HorseOnTutorScript : MonoBehaviour
{
    public List<Sprite> Sprites;
    public Image Icon;

    void Awake()
    {
        Icon.sprite = Sprites[GameManager.Instance.Player.HorseType];
        
    }
}
