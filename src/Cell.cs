/*
 * One square of a match board, built by X_UniTMX.Map from the level's layers. It holds the tile
 * under it (TileType, with a tile kept under a crate), the kind of cell (CellType), its chip
 * (ChipType, -1 for none; 1..MaxChipsCount colours, 6 amphora, 7 bomb, 8 portal gem), ice and chain
 * levels over the chip, the item hidden in it, chip and tile attributes, the area it belongs to,
 * and its GameObjects: the floor tile, the chip and the blocker (crate, dirt, ice or chain). Actions
 * lock a cell while they move or remove its chip, and keep the hover and fall actions on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cell : MonoBehaviour
{
    /// <summary>
    /// Chip type of a portal gem; gems do not match and are collected by portals.
    /// </summary>
    public const int GEM_CHIP_TYPE = 8;

    public BoardPos BoardPos;
    public TileType TileType = TileType.TT_None;
    public CellType CellType = CellType.CT_Empty;
    public int ChipType = -1;
    /// <summary>
    /// Area (sub-board) the cell belongs to: 0 and up for play areas, -1 for none, -2 for the hidden
    /// area.
    /// </summary>
    public int AreaIndex = -1;
    public int Ice;
    public int Chain;

    public bool Locked;
    public bool Enabled = true;
    public bool Highlighted;
    public bool DestroyedWithBombOrPowerup;
    public bool RemoveIceWithBomb;

    /// <summary>
    /// Set when a blocker (crate) covers a special tile, kept in UnderBlockerTileType until the
    /// blocker goes.
    /// </summary>
    public bool ContainsUnderBlockerTile;
    public TileType UnderBlockerTileType = TileType.TT_None;

    public GameData.ItemType HiddenItem = GameData.ItemType.None;

    public CellAttributes ChipAttributes = new CellAttributes();
    public CellAttributes TileAttributes = new CellAttributes();

    public GameObject ChipGameObject;
    public GameObject TileGameObject;
    public GameObject BlockerGameObject;

    public ZAction MouseOverAction;
    public ZAction FallingAction;
    public CellTremble ChipTremble;

    /// <summary>
    /// Chip type the current ChipGameObject was made for, so UpdateChipObject only rebuilds it on a
    /// change.
    /// </summary>
    private int _chipObjectType = -1;
    private TileType _tileObjectType = TileType.TT_None;
    private GameObject _itemObject;
    private GameData.ItemType _itemObjectType = GameData.ItemType.None;

    //---------------------------------------------------------------------
    public bool IsChip()
    {
        return ChipType > 0 && ChipType != MatchConsts.ChipAvailableValue;
    }

    /// <summary>
    /// A colour chip that can take part in a run of three.
    /// </summary>
    public bool IsColorChip()
    {
        return ChipType > 0 && ChipType <= MatchConsts.MaxChipsCount;
    }

    public bool IsGem()
    {
        return ChipType >= GEM_CHIP_TYPE && ChipType < GEM_CHIP_TYPE + MatchConsts.MaxGemsChipCount;
    }

    /// <summary>
    /// Amphoras, bombs and charged colour chips: they blow when swapped, matched or double-clicked.
    /// </summary>
    public bool IsGlowingChip()
    {
        if (!IsChip())
            return false;
        return ChipType == (int)SpecialChipType.SCT_Amphora
            || ChipType == (int)SpecialChipType.SCT_Bomb
            || ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7)
            || ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX);
    }

    public bool IsIce()
    {
        return Ice > 0;
    }

    public bool IsChain()
    {
        return Chain > 0;
    }

    /// <summary>
    /// Crates and dirt: they cover the cell, which holds no chip until they are cleared.
    /// </summary>
    public bool IsBlocker()
    {
        return CellType == CellType.CT_Crate
            || TileType == TileType.TT_Crate
            || TileType == TileType.TT_Dirt
            || TileType == TileType.TT_TopDirt;
    }

    public bool IsBorder()
    {
        return CellType == CellType.CT_Border;
    }

    /// <summary>
    /// True for a cell that may hold a chip: in a play area, normal or obstacle, enabled and not
    /// covered by a blocker.
    /// </summary>
    public bool CanHoldChip()
    {
        return AreaIndex >= 0
            && (CellType == CellType.CT_Normal || CellType == CellType.CT_Obstacle)
            && Enabled
            && !IsBlocker();
    }

    /// <summary>
    /// An empty cell that the refill will give a chip.
    /// </summary>
    public bool WillHaveChip()
    {
        return !IsChip() && CanHoldChip();
    }

    public Vector2 GetScreenPosition()
    {
        return BoardPos.ToVector2ScreenPos();
    }

    public int GetUniqueId()
    {
        return BoardPos.y * 10000 + BoardPos.x;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Trades chips (type, object and chip attributes) with another cell; each chip object moves
    /// under its new cell at the cell's origin.
    /// </summary>
    public void SwapChip(Cell other)
    {
        int t = ChipType;
        ChipType = other.ChipType;
        other.ChipType = t;

        GameObject go = ChipGameObject;
        ChipGameObject = other.ChipGameObject;
        other.ChipGameObject = go;

        int ot = _chipObjectType;
        _chipObjectType = other._chipObjectType;
        other._chipObjectType = ot;

        ChipAttributes.SwapWith(other.ChipAttributes);

        AttachChipObject();
        other.AttachChipObject();
    }

    /// <summary>
    /// Takes the chip of another cell, leaving that cell empty; the chip object keeps its world
    /// position, so a fall can move it from there.
    /// </summary>
    public void TakeChipFrom(Cell other)
    {
        if (ChipGameObject != null)
            Destroy(ChipGameObject);
        ChipType = other.ChipType;
        ChipGameObject = other.ChipGameObject;
        _chipObjectType = other._chipObjectType;
        other.ChipAttributes.MoveTo(ChipAttributes);

        other.ChipType = -1;
        other.ChipGameObject = null;
        other._chipObjectType = -1;

        if (ChipGameObject != null)
            ChipGameObject.transform.SetParent(transform, true);
    }

    /// <summary>
    /// Removes the chip and its object.
    /// </summary>
    public void RemoveChip()
    {
        ChipType = -1;
        ChipAttributes.Clear();
        if (ChipGameObject != null)
            Destroy(ChipGameObject);
        ChipGameObject = null;
        _chipObjectType = -1;
    }

    private void AttachChipObject()
    {
        if (ChipGameObject != null)
        {
            ChipGameObject.transform.SetParent(transform, false);
            ChipGameObject.transform.localPosition = Vector3.zero;
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Makes the chip object match ChipType: builds it for a new type, removes it when there is no
    /// chip.
    /// </summary>
    public void UpdateChipObject()
    {
        if (!IsChip())
        {
            if (ChipGameObject != null)
                Destroy(ChipGameObject);
            ChipGameObject = null;
            _chipObjectType = -1;
            return;
        }
        if (ChipGameObject != null && _chipObjectType == ChipType)
            return;
        if (ChipGameObject != null)
            Destroy(ChipGameObject);
        ChipGameObject = CreateChipObject(ChipType, gameObject);
        ChipGameObject.transform.localPosition = Vector3.zero;
        _chipObjectType = ChipType;
    }

    /// <summary>
    /// Makes the floor tile object match TileType, and adds the blocker object of a crate or dirt
    /// tile that has none.
    /// </summary>
    public void UpdateTileObject()
    {
        TileType floor = TileType;
        if (IsBlockerTile(floor))
            floor = ContainsUnderBlockerTile ? UnderBlockerTileType : TileType.TT_Normal_2;
        if (floor == TileType.TT_ItemRock)
            floor = TileType.TT_Normal_2;

        if (TileGameObject == null || _tileObjectType != floor)
        {
            if (TileGameObject != null)
                Destroy(TileGameObject);
            TileGameObject = null;
            _tileObjectType = floor;
            if (floor == TileType.TT_Normal_1 || floor == TileType.TT_Normal_2)
            {
                if (HasPrefab("BaseTile_1") && HasPrefab("BaseTile_2"))
                    TileGameObject = MatchAnimFabrik.InstantiateEmptyTileObject(BoardPos, gameObject);
                else
                    TileGameObject = CreateObject("BaseTile", gameObject);
            }
            else if (floor != TileType.TT_None)
            {
                TileGameObject = CreateObject(TilePrefabName(floor), gameObject);
            }
        }

        if ((IsBlockerTile(TileType) || TileType == TileType.TT_ItemRock) && BlockerGameObject == null && !IsIce() && !IsChain())
        {
            BlockerGameObject = CreateObject(TilePrefabName(TileType), gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the ice object for the current Ice level (IceTile_N), or removes it at 0.
    /// </summary>
    public void UpdateIceObject(MatchBoard board, bool animated)
    {
        if (BlockerGameObject != null && !IsBlockerTile(TileType))
            Destroy(BlockerGameObject);
        if (!IsBlockerTile(TileType))
            BlockerGameObject = null;
        if (Ice > 0)
        {
            string name = string.Format("IceTile_{0}", Ice);
            if (HasPrefab(name))
                BlockerGameObject = MatchAnimFabrik.InstantiateIceObject(board, Ice, gameObject);
            else
                BlockerGameObject = CreateObject(name, gameObject);
        }
        if (animated)
            MusicManager.playSingleSound("ice_crack");
    }

    /// <summary>
    /// Rebuilds the chain object for the current Chain level (ChainTile_N), or removes it at 0.
    /// </summary>
    public void UpdateChainObject(MatchBoard board, bool animated)
    {
        if (BlockerGameObject != null && !IsBlockerTile(TileType))
            Destroy(BlockerGameObject);
        if (!IsBlockerTile(TileType))
            BlockerGameObject = null;
        if (Chain > 0)
        {
            string name = string.Format("ChainTile_{0}", Chain);
            if (HasPrefab(name))
                BlockerGameObject = MatchAnimFabrik.InstantiateChainObject(board, Chain, gameObject);
            else
                BlockerGameObject = CreateObject(name, gameObject);
        }
        if (animated)
            MusicManager.playSingleSound("chain_break");
    }

    /// <summary>
    /// Shows the item hidden in an item-in-rock cell, or removes it once collected.
    /// </summary>
    public void UpdateItemInRock()
    {
        bool show = CellType == CellType.CT_ItemInRock && HiddenItem != GameData.ItemType.None;
        if (_itemObject != null && (!show || _itemObjectType != HiddenItem))
        {
            Destroy(_itemObject);
            _itemObject = null;
            _itemObjectType = GameData.ItemType.None;
        }
        if (show && _itemObject == null)
        {
            string itemName = GameData.GetStringFromInventoryItem(HiddenItem);
            if (Singleton<GameManager>.Instance.AtlasFramesCache != null)
                _itemObject = MatchAnimFabrik.InstantiateRockItem(itemName, gameObject);
            else
                _itemObject = CreateObject("Rock: " + itemName, gameObject);
            _itemObjectType = HiddenItem;
        }
    }

    /// <summary>
    /// Runs the chip's shake, if any; when it ends the chip goes back to the cell's origin.
    /// </summary>
    public void UpdateAnimations(float dt)
    {
        if (ChipTremble == null)
            return;
        ChipTremble.Update(dt);
        if (ChipGameObject != null)
            ChipGameObject.transform.localPosition = (Vector3)ChipTremble.Offset;
        if (ChipTremble.IsDone())
            ChipTremble = null;
    }

    /// <summary>
    /// Removes every object of the cell, and the cell's own object.
    /// </summary>
    public void Uninit()
    {
        MouseOverAction = null;
        FallingAction = null;
        ChipTremble = null;
        ChipGameObject = null;
        TileGameObject = null;
        BlockerGameObject = null;
        _itemObject = null;
        Destroy(gameObject);
    }

    //---------------------------------------------------------------------
    private static bool IsBlockerTile(TileType t)
    {
        return t == TileType.TT_Crate || t == TileType.TT_Dirt || t == TileType.TT_TopDirt;
    }

    /// <summary>
    /// Prefab names of the special tiles and blockers.
    /// </summary>
    public static string TilePrefabName(TileType t)
    {
        switch (t)
        {
            case TileType.TT_Ground: return "GroundTile";
            case TileType.TT_Grass: return "GrassTile";
            case TileType.TT_Sand: return "SandTile";
            case TileType.TT_LevelTile: return "LevelTile";
            case TileType.TT_Crate: return "CrateBlocker";
            case TileType.TT_Dirt: return "DirtBlocker";
            case TileType.TT_TopDirt: return "TopDirtBlocker";
            case TileType.TT_ItemRock: return "ItemRock";
            default: return "BaseTile";
        }
    }

    private static bool HasPrefab(string name)
    {
        MatchPrefabsCache cache = Singleton<GameManager>.Instance.PrefabsCache;
        return cache != null && cache.GetPrefab(name) != null;
    }

    /// <summary>
    /// A board object from the prefab cache, or, when the cache has no such prefab, a plain object
    /// of that name with a SpriteRenderer, placed at the parent's origin.
    /// </summary>
    private static GameObject CreateObject(string name, GameObject parent)
    {
        if (HasPrefab(name))
            return MatchAnimFabrik.InstantiateObjectWithName(name, parent);
        GameObject go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    private static GameObject CreateChipObject(int chipType, GameObject parent)
    {
        string name;
        if (chipType <= MatchConsts.MaxChipsCount)
        {
            int level = 0;
            UserData player = Singleton<GameManager>.Instance.Player;
            if (player != null && player.ChipUpgrades != null && player.ChipUpgrades.ContainsKey(chipType - 1))
                level = player.ChipUpgrades[chipType - 1];
            name = string.Format("Chip_{0}_{1}", chipType, level + 1);
        }
        else
        {
            name = string.Format("Chip_{0}", chipType);
        }
        if (HasPrefab(name))
            return MatchAnimFabrik.InstantiateChipObject(chipType, parent);
        return CreateObject(name, parent);
    }
}
