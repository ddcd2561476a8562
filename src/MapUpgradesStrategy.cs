/*
 * Map strategy: the map upgrades bought through quests (the ids in the quests' MapUpgrade, plus
 * the boat). Each upgrade is the child of MapScript.UpgradesBaseTransform named by its id (the
 * boat is MapScript.BoatUpgrade); it is shown when the player's upgrade progress is 0 or more.
 * MVT_UnlockUpgrade (a quest's reward) records the upgrade, glides the map to it, fades it in
 * with the unlock sound and particles, then raises OnUpgradeUnlockedEvent; MVT_UpgradeUnlocked
 * clears the clouds that the upgrade lifts.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapUpgradesStrategy : IMapStrategy
{
    /// <summary>
    /// Key for the boat in _upgrades; the boat is added only when no quest upgrade already uses
    /// this name.
    /// </summary>
    public const string BOAT_UPGRADE = "Boat";

    /// <summary>
    /// Maps each upgrade id to its map object. It is filled once in OnCreate and read by
    /// UnlockUpgrade.
    /// </summary>
    private Dictionary<string, GameObject> _upgrades;

    public void OnCreate(MapScript map)
    {
        _upgrades = new Dictionary<string, GameObject>();

        // Ids are kept in the order they first appear, and duplicates are dropped, so each id gets
        // one depth slot below.
        List<string> ids = new List<string>();
        foreach (KeyValuePair<string, QuestData> pair in Singleton<GameManager>.Instance.GameData.XMLquestsData)
        {
            if (string.IsNullOrEmpty(pair.Value.MapUpgrade))
            {
                continue;
            }
            // MapUpgrade holds ids separated by spaces; a double space yields an empty entry,
            // which is skipped.
            foreach (string upgrade in pair.Value.MapUpgrade.Split(' '))
            {
                if (upgrade != string.Empty && !ids.Contains(upgrade))
                {
                    ids.Add(upgrade);
                }
            }
        }

        for (int i = 0; i < ids.Count; i++)
        {
            Transform t = map.UpgradesBaseTransform != null ? map.UpgradesBaseTransform.Find(ids[i]) : null;
            if (t == null)
            {
                continue;
            }
            Vector3 lpos = t.localPosition;
            // Depth comes from the id's index: the third id (i = 2) gets UPGRADE_START_Z + 2 *
            // UPGRADE_DZ. An id with no child object still uses up its index.
            lpos.z = MapConsts.UPGRADE_START_Z + i * MapConsts.UPGRADE_DZ;
            t.localPosition = lpos;
            _upgrades[ids[i]] = t.gameObject;
        }
        if (map.BoatUpgrade != null && !_upgrades.ContainsKey(BOAT_UPGRADE))
        {
            _upgrades[BOAT_UPGRADE] = map.BoatUpgrade;
        }

        foreach (KeyValuePair<string, GameObject> pair in _upgrades)
        {
            // A negative progress means locked. In the editor every upgrade is shown.
            bool unlocked = map.IsEditor || Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(pair.Key) >= 0;
            pair.Value.SetActive(unlocked);
        }
    }

    public void OnInit(MapScript map)
    {
    }

    public void Update(MapScript map, float dt)
    {
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        if (type == MapValueType.MVT_UnlockUpgrade)
        {
            UnlockUpgrade(map, str);
        }
        else if (type == MapValueType.MVT_UpgradeUnlocked)
        {
            map.HideSpecificClouds(str);
        }
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    private void UnlockUpgrade(MapScript map, string upgrade)
    {
        if (string.IsNullOrEmpty(upgrade))
        {
            return;
        }

        // This is read before writing progress 0, so a repeated unlock skips the glide and fade,
        // and only the event fires, with no delay.
        bool wasUnlocked = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(upgrade) >= 0;
        if (!wasUnlocked)
        {
            Singleton<GameManager>.Instance.Settings.SetUpgradeProgress(upgrade, 0);
        }

        GameObject obj;
        float delay = 0f;
        if (_upgrades.TryGetValue(upgrade, out obj) && obj != null && !wasUnlocked)
        {
            Vector3 upos = obj.transform.position;
            map.WasMoveAfterUpgrade = true;
            map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, upos);
            // The fade waits for the camera glide to finish.
            delay = MapConsts.MAP_MOVE_TIME;

            LeanTween.delayedCall(map.gameObject, delay, delegate
            {
                obj.SetActive(true);
                // The alpha is reset after activation so the tween fades in from fully
                // transparent.
                Helpers.SetAlpha(obj, 0f);
                LeanTween.alpha(obj, 1f, MapConsts.UNLOCK_UPGRADE_SPEED);
                if (map.UnlockClip != null)
                {
                    MusicManager.playSound(map.UnlockClip);
                }
                if (map.UnlockParticlePrefab != null)
                {
                    // The particles sit one unit lower in z than the upgrade and are destroyed
                    // after two seconds.
                    GameObject particle = GameObject.Instantiate(map.UnlockParticlePrefab, upos - new Vector3(0f, 0f, 1f), Quaternion.identity) as GameObject;
                    GameObject.Destroy(particle, 2f);
                }
            });
            // The event waits for the glide plus the fade: with a MAP_MOVE_TIME of 1 and an
            // UNLOCK_UPGRADE_SPEED of 0.5, it fires after 1.5 seconds.
            delay += MapConsts.UNLOCK_UPGRADE_SPEED;
        }

        // Both delayed calls are scheduled on the map's object, and the upgrade id is captured for
        // the event data.
        LeanTween.delayedCall(map.gameObject, delay, delegate
        {
            EventData e = new EventData("OnUpgradeUnlockedEvent");
            e.Data["upgrade"] = upgrade;
            Singleton<GameManager>.Instance.EventManager.CallOnUpgradeUnlockedEvent(e);
        });
    }
}
