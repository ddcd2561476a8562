/*
 * Supplies static helpers for the match board: uniform random picks of bonus items, a two-way
 * mapping between power-up types and their instant-charge items, an inclusive point-in-rectangle
 * test, LeanTween alpha fades and percentage chance rolls. GetNeededInstaCharges reads the
 * player's power-up state and counters from the GameManager singleton and turns each qualifying
 * power-up into its item through GetInstaForPowerUp. GetPowerUpForInsta is the reverse lookup. No
 * member keeps state of its own, so the helpers can be called in any order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Rectangle representation, stores X1,Y1,X2,Y2
using Rect = UnityEngine.Vector4;

public class MatchHelperTools : MonoBehaviour {
    private static readonly System.Random chanceRandom = new System.Random();

    public static GameData.ItemType GetRandomResourcePot() {
        List<GameData.ItemType> res = new List<GameData.ItemType>();
        res.Add(GameData.ItemType.RP_food);
        res.Add(GameData.ItemType.RP_stone);
        res.Add(GameData.ItemType.RP_wood);

        // Range with int arguments excludes the upper bound, so rnd is 0, 1 or 2 and each of the
        // three pots has a one in three chance.
        int rnd = UnityEngine.Random.Range(0, res.Count);
        return res[rnd];
    }

    public static GameData.ItemType GetRandomInstaCharger() {
        List<GameData.ItemType> res = new List<GameData.ItemType>();
        res.Add(GameData.ItemType.Insta_jump);
        res.Add(GameData.ItemType.Insta_bomb);
        res.Add(GameData.ItemType.Insta_fire);
        res.Add(GameData.ItemType.Insta_lightning);
        res.Add(GameData.ItemType.Insta_morningstar);
        res.Add(GameData.ItemType.Insta_tornado);

        // The same exclusive upper bound gives an index from 0 to 5, so each of the six items has
        // a chance of 1/6.
        int rnd = UnityEngine.Random.Range(0, res.Count);
        return res[rnd];
    }

    /// <summary>
    /// Adds one item for each power-up whose state is 0 or more and whose counter is below 3. For
    /// example, state 0 with counter 2 is included, while counter 3 or state -1 is left out.
    /// </summary>
    public static List<GameData.ItemType> GetNeededInstaCharges() {
        List<GameData.ItemType> res = new List<GameData.ItemType>();
        foreach (var powerup in Singleton<GameManager>.Instance.Player.PowerUpsState) {
            if (powerup.Value >= 0 && Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup.Key] < 3) {
                // A power-up that has no matching item adds ItemType.None to the list.
                res.Add(GetInstaForPowerUp(powerup.Key));
            }
        }

        return res;
    }

    public static GameData.ItemType GetInstaForPowerUp(GameData.PowerUpType powerup) {
        if (powerup == GameData.PowerUpType.Boots) {
            return GameData.ItemType.Insta_jump;
        } else if (powerup == GameData.PowerUpType.Bomb) {
            return GameData.ItemType.Insta_bomb;
        } else if (powerup == GameData.PowerUpType.Fire) {
            return GameData.ItemType.Insta_fire;
        } else if (powerup == GameData.PowerUpType.Lightning) {
            return GameData.ItemType.Insta_lightning;
        } else if (powerup == GameData.PowerUpType.Morningstar) {
            return GameData.ItemType.Insta_morningstar;
        } else if (powerup == GameData.PowerUpType.Tornado) {
            return GameData.ItemType.Insta_tornado;
        }
        // Any power-up not listed above, including PowerUpType.None, maps to ItemType.None.
        return GameData.ItemType.None;
    }

    public static GameData.PowerUpType GetPowerUpForInsta(GameData.ItemType insta) {
        if (insta == GameData.ItemType.Insta_jump) {
            return GameData.PowerUpType.Boots;
        } else if (insta == GameData.ItemType.Insta_bomb) {
            return GameData.PowerUpType.Bomb;
        } else if (insta == GameData.ItemType.Insta_fire) {
            return GameData.PowerUpType.Fire;
        } else if (insta == GameData.ItemType.Insta_lightning) {
            return GameData.PowerUpType.Lightning;
        } else if (insta == GameData.ItemType.Insta_morningstar) {
            return GameData.PowerUpType.Morningstar;
        } else if (insta == GameData.ItemType.Insta_tornado) {
            return GameData.PowerUpType.Tornado;
        }
        // Inverse of GetInstaForPowerUp for the six items; any other item gives PowerUpType.None.
        return GameData.PowerUpType.None;
    }

    /**
     * Performs an AABB-Test instead of using the Rectangle.contains method. Also works with rectangles that have a with or height of 0.
     * 
     * @source: http://answers.unity3d.com/questions/861719/a-for-loop-for-rectcontains.html
     * @param point The point that should be within the Rectangle.
     * @param rect The Rectangle.
     */
    public static bool IsPointInRect(BoardPos point, Rect rect) {
        // All four bounds are inclusive, and rect is read as x=X1, y=Y1, z=X2, w=Y2, so it needs
        // X1<=X2 and Y1<=Y2. For example, rect (2,3,5,3) holds point (4,3) even though its height
        // is 0.
        return point.x >= rect.x && point.x <= rect.z && point.y >= rect.y && point.y <= rect.w;
    }

    /**
     * Smoothly fades in CanvasGroup opacity from its current alpha to 1
     * @param CanvasGroup The Object to fade in
     * @param Time given in seconds
     */
    public static LTDescr FadeInCanvasGroup(CanvasGroup group, float time = 1f) {
        // short fade
        return LeanTween.value(group.gameObject, group.alpha, 1.0f, time).setOnUpdate((float val) => {
            // The tween starts from the alpha at call time and writes each interpolated value
            // back. The returned LTDescr lets the caller chain further settings onto it.
            group.alpha = val;
        });
    }

    /**
    * Smoothly fades out a given CanvasGroup from its current alpha to 0
    * @param CanvasGroup The Objct to fade out
    * @param Time given in seconds
    */
    public static LTDescr FadeOutCanvasGroup(CanvasGroup group, float time = 1f) {
        // short fade
        return LeanTween.value(group.gameObject, group.alpha, 0.0f, time).setOnUpdate((float val) => {
            // Mirrors the fade-in but ends at 0; only alpha changes, and the object is not
            // deactivated.
            group.alpha = val;
        });
    }

    /**
    * Recursively fades in or out of gameobject and all its subobjects
    * @param Gameobject The object that has to be faded out
    * @param Float The alpha that should be reached
    * @param Time How long does the fade take
    */
    public static void LeanTweenAlphaRecursive(GameObject obj, float alpha, float time) {
        // Each object gets its own tween with the same target and duration, started in the same
        // call, so the whole subtree fades together. The recursion reaches every descendant depth
        // first.
        LeanTween.alpha(obj, alpha, time);
        foreach (Transform child in obj.transform) {
            LeanTweenAlphaRecursive(child.gameObject, alpha, time);
        }
    }

    /// <summary>
    /// Determines if any powerup for player unlocked
    /// </summary>
    public static bool IsAnyPowerupUnlocked() {
        // Reads the user settings' PowerUpsState, not the Player.PowerUpsState used by
        // GetNeededInstaCharges. A state of 0 or more counts as unlocked, and an empty map returns
        // false.
        foreach (KeyValuePair<GameData.PowerUpType, int> entry in Singleton<GameManager>.Instance.Settings.User.PowerUpsState) {
            var powerupState = entry.Value;
            if (powerupState >= 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines if by chance in percent 0 - 100 
    /// </summary>
    /// <param name="percent">Percent.</param>
    public static bool GetChance(int percent) {
        // percent is divided by 100 and compared strictly with NextDouble, which falls in [0,1). A
        // value of 0 or below never succeeds, 100 or above always does, and 25 succeeds when the
        // draw is under 0.25.
        double chance = ((double)percent) / 100;
        return chanceRandom.NextDouble() < chance;
    }
}
