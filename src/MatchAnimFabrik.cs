/*
 * Creates board visuals. Most methods build a prefab name from their arguments and pass it to
 * InstantiateObjectWithName. That method takes the prefab from GameManager's PrefabsCache, places
 * the instance at the parent's world position (or at the prefab's own position) and parents it.
 * Inventory and rock items are built instead as new objects whose SpriteRenderer gets a sprite cut
 * from an atlas by AtlasFramesCache. Chip names for types up to MaxChipsCount include the player's
 * upgrade level.
 */
using UnityEngine;

public class MatchAnimFabrik {

    public static GameObject InstantiateObjectWithName(string name, GameObject parent, bool transformParent = true, bool keepPrefabPosition = false) {

		Vector3 parentPosition = Vector3.zero;

		if (parent != null) {
			parentPosition = parent.transform.position;
		}

		var prefab = Singleton<GameManager>.Instance.PrefabsCache.GetPrefab(name);

		if (prefab == null) {
			// The message names the missing prefab so that the cache list can be corrected.
			Debug.LogError("Prefab - " + name + " is not in PrefabsCache list !!!!!");
		}

		var instance = Object.Instantiate(prefab, keepPrefabPosition ? prefab.transform.position : parentPosition, prefab.transform.rotation) as GameObject;

        if (parent != null) {  
            // transformParent is used as SetParent's worldPositionStays. With the default true,
            // the instance keeps the world position set above. With false, that position becomes
            // its local offset from the parent.
            instance.transform.SetParent(parent.transform, transformParent);
        }

        return instance;
    }

    public static GameObject InstantiateChipObject(int chipType, GameObject parent) {
		string name = string.Empty;
		// Chip types start at 1, and ChipUpgrades holds a 0-based level per type. Type 3 at level
		// 1 gives "Chip_3_2". A type above MaxChipsCount has no level, so type t gives "Chip_t".
		if (chipType <= MatchConsts.MaxChipsCount) {
			int chipLevel = Singleton<GameManager>.Instance.Player.ChipUpgrades [chipType - 1];
			name = string.Format ("Chip_{0}_{1}", chipType, chipLevel + 1);
		} else {
			name = string.Format ("Chip_{0}", chipType);
		}

		GameObject instance = InstantiateObjectWithName (name, parent);
		return instance;
	}

	public static GameObject InstantiateEmptyTileObject(BoardPos boardPos, GameObject parent) {
		// The two parities are compared to form a checkerboard. When x + y is odd, the result is
		// "BaseTile_2": (1,0) and (0,1) get BaseTile_2, while (0,0) and (1,1) get BaseTile_1.
		bool isOdd = boardPos.x % 2 == 0;

		if (boardPos.y % 2 == 0) {
			isOdd = !isOdd;
		}
		string name = string.Format ("BaseTile_{0}", isOdd ? 2 : 1);
		GameObject instance = InstantiateObjectWithName (name, parent);
		// The shared name hides which of the two variants was used.
		instance.name = "BaseTile";
		return instance;
	}

	public static GameObject InstantiateIceObject(MatchBoard board, int ice, GameObject parent) {
		// The ice level picks the prefab, so level 2 loads "IceTile_2". Chains follow the same
		// pattern with "ChainTile_".
		string name = string.Format ("IceTile_{0}", ice);
		GameObject instance = InstantiateObjectWithName (name, parent);
		return instance;
	}

	public static GameObject InstantiateChainObject(MatchBoard board, int ice, GameObject parent) {
		string name = string.Format ("ChainTile_{0}", ice);
		GameObject instance = InstantiateObjectWithName (name, parent);
		return instance;
	}

	public static GameObject InstantiateBackground(MatchBoard board, string backname, GameObject parent) {
		string name = string.Format ("{0}", backname);
		GameObject instance = InstantiateObjectWithName (name, parent);
		return instance;
	}

	public static GameObject InstantiateBoardEffect(MatchBoard board, string name, GameObject parent) {
		GameObject instance = InstantiateObjectWithName (name, parent);
		return instance;
	}

    public static GameObject InstantiateInventoryItem(GameData.ItemType item, GameObject parent) {
        string fileName = GameData.GetStringFromInventoryItem(item);
        GameObject instance = new GameObject();
        instance.name = "Item:" + fileName;
        // The position is set before parenting, so the item sits exactly on the parent's origin.
        instance.transform.position = parent.transform.position;
        instance.transform.parent = parent.transform;
        SpriteRenderer spriteRenderer = instance.AddComponent<SpriteRenderer>();
        fileName += ".png";
        // Frame names in ITEMS_ATLAS carry a ".png" suffix, unlike the rock and chip frames below.
        Sprite sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, fileName);
        spriteRenderer.sprite = sprite;
        return instance;
    }

    public static GameObject InstantiateRockItem(string itemName, GameObject parent) {
        GameObject instance = new GameObject();
        instance.name = "Rock: " + itemName;
        instance.transform.position = parent.transform.position;
        instance.transform.parent = parent.transform;
        SpriteRenderer spriteRenderer = instance.AddComponent<SpriteRenderer>();
        // itemName is used as the frame name unchanged.
        Sprite sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CELLS_ATLAS, itemName);
        spriteRenderer.sprite = sprite;
        return instance;
    }

    public static GameObject InstantiateObstacleUnlockAnim(MatchBoard board, string obName, GameObject parent) {
        GameObject instance = InstantiateObjectWithName(obName, parent);
        return instance;
    }

	public static GameObject InstantiateLanternFader(MatchBoard board, int lanternUpgrade, GameObject parent) {
		string name = string.Format ("lantern_{0}_board", lanternUpgrade);
		// Lanterns keep the world position stored in their prefab instead of moving to the parent.
		GameObject instance = InstantiateObjectWithName (name, parent, true, true);
		return instance;
	}

	/// <summary>
	/// This builds the same name as InstantiateChipObject, but in lower case, and returns an atlas
	/// sprite from CHIPS_ATLAS instead of a prefab instance.
	/// </summary>
	public static Sprite GetChipSprite(int chipType) {
		string name = string.Empty;
		if (chipType <= MatchConsts.MaxChipsCount) {
			int chipLevel = Singleton<GameManager>.Instance.Player.ChipUpgrades [chipType - 1];
			name = string.Format ("chip_{0}_{1}", chipType, chipLevel + 1);
		} else {
			name = string.Format ("chip_{0}", chipType);
		}
        
        return Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CHIPS_ATLAS, name);


    }
}
