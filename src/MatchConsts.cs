/*
 * Holds the board's tunable values as public static fields that match code reads directly: cell,
 * tile and area sizes, board object sizes and capacities, chip limits, timings, swap distance,
 * score awards, sprite sheet paths, a Tiled layer name and percentage move bonuses. They are
 * mutable statics, not constants, so any code may reassign them at run time and every later reader
 * sees the new value. Derived fields are computed only once, at class initialization.
 */
using UnityEngine;

// Rectangle representation, stores X1,Y1,X2,Y2
using Rect = UnityEngine.Vector4;

public class MatchConsts {
    public static int FIELD_SIZE                = 200;

    public static Vector2 CELL_SIZE             = new Vector2(62, 62);
    /// <summary>
    /// Computed once from CELL_SIZE when the class is initialized, so 62x62 gives 31x31, and it
    /// does not follow later reassignments of CELL_SIZE.
    /// </summary>
    public static Vector2 HALF_CELL_SIZE        = CELL_SIZE / 2;

    public static Vector2 TILE_SIZE             = new Vector2(68, 68);
    /// <summary>
    /// Same one-time derivation as HALF_CELL_SIZE: 68x68 gives 34x34, which is larger than a cell's
    /// half.
    /// </summary>
    public static Vector2 HALF_TILE_SIZE        = TILE_SIZE / 2;

    public static Vector2 AREA_SIZE             = new Vector2(16, 12);
    /// <summary>
    /// Halves the area size once at initialization, so 16x12 gives 8x6.
    /// </summary>
    public static Vector2 HALF_AREA_SIZE        = AREA_SIZE / 2;

    public static Vector2 NewCellOffset         = new Vector2(0, 1);

    public static BoardPos TreasureChestSize    = new BoardPos(5, 3);
    public static BoardPos ResourceVeinSize     = new BoardPos(6, 4);
    public static int ResourceVeinCapacity      = 50;

    public static int MaxChipsCount             = 5;
    public static int MaxSpecialChips           = 2;
    public static int MaxGemsChipCount          = 1;
    public static int ChipAvailableValue        = 999;

    public static float HintTime                = 15.0f;
    public static float CheckMatchTime          = 3.5f;
    public static float CheckChallengeMatchTime = 1.5f;

    public static int SwapDist                  = 30;

    public static int MORNING_STAR_START_HIT    = 3;

    public static int POINTS_FOR_MOVE_BONUS              = 20;
    public static int POINTS_FOR_DESTROY_COMPLETELE_ICE  = 10;       
    public static int POINTS_FOR_CRACK_ICE               = 2;
    public static int POINTS_FOR_DESTROY_CHAIN           = 5;
    public static int POINTS_FOR_BOMBAMPHORA_PER_PIECE   = 5;
    public static int POINTS_FOR_POWERUP_PER_PIECE       = 10;
    public static int POINTS_FOR_BLOCKER                 = 5;
    public static int POINTS_FOR_ITEM_IN_ROCK            = 50;
    public static int POINTS_FOR_ADDITIONAL_MATCH_LENGTH = 5; // One more for 4 in a line or 5 in a row

    // Sprite sheets
    public static string ITEMS_ATLAS                = "art/items/items_atlas";
    /// <summary>
    /// Paths to the sprite sheets that board cells and chips are taken from, kept beside the items
    /// atlas path.
    /// </summary>
    public static string CELLS_ATLAS                = "art/match3/board/cells_sheet";
    public static string CHIPS_ATLAS                = "art/match3/board/chips_sheet";

    // Tiled object
    public static string TILED_LAYER_CHEST          = "TreasureChests";

    /// <summary>
    /// Signed percentages, as their trailing comments mark; the normal state adds nothing and the
    /// two lowest states share the same negative value.
    /// </summary>
    public static int HORSE_HEALTHY_MOVES_BONUS     = 10; //%
    public static int HORSE_NORMAL_MOVES_BONUS      = 0;  //%
    public static int HORSE_MALNOURISHED_MOVES_BONUS = -10; //%
    public static int HORSE_DYING_MOVES_BONUS       = -10;//%

    public static int OIL_CAN_MOVES_BONUS            = 10;//%
}
