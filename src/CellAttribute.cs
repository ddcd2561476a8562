/// <summary>
/// Per-cell codes: CellAttribute has explicit numbers, and CellType, the kind of content a board
/// cell holds, counts up from CT_Empty at 0.
/// </summary>
public enum CellAttribute
{
    CA_Normal = 0,
    CA_DontMove = 1,
    CA_Key = 2,
    CA_SpecialChecked = 3,
    CA_DontDelete = 4,

    /// <summary>
    /// No member has value 5 or 6, so the codes jump from CA_DontDelete at 4 to 7.
    /// </summary>
    CA_GlowingPiece7 = 7,
    CA_GlowingPieceX = 8,
    CA_OB_OpenOnRepair = 9, //открывается рыцарем только при ремонте
    CA_TC_Start = 10,
    CA_OB_Accessible = 11,
    CA_RV_Accessible = 12,
    CA_NoPopup = 13
}

public enum CellType
{
    CT_Empty = 0,
    CT_Normal,
    CT_Obstacle,
    CT_ResourceVein,
    CT_TreasureChest,
    CT_Border,
    CT_Embelishment,
    CT_DrawTileAboveCell,
    CT_ItemInRock,
    CT_Crate
}
