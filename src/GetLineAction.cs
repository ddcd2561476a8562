/*
 * Clears a straight run of pieces through a starting cell, horizontally or vertically, outward in
 * both directions. Start blows the starting cell at once and spawns two copies of the line effect
 * turned 180 degrees apart, so they point opposite ways. It then walks each direction and queues a
 * timed blow per cell on a private worker. Each blow hands the cell to the board's cell, match,
 * score and tile actions, and can play a pop sound panned by the cell's offset along the line.
 * Update drives the worker and completes once the worker has no actions left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Blow line (4 chips in line blow feature used in blow with 5 line result).
public class GetLineAction : ZAction
{
    private MatchBoard _board;
    private Cell _startingCell;
    /// <summary>
    /// Holds the per-cell blows queued by GetNextCell; the action ends only when this worker is
    /// empty.
    /// </summary>
    private ZActionWorker _worker;
    private BlowLineType _lineType;
    /// <summary>
    /// False for the side lines of a triple line, so only the centre line plays pop sounds.
    /// </summary>
    private bool _playPanSounds;

    public GetLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType, bool playPanSounds = true)
    {
        BoardArea = startingCell.AreaIndex;
        _board = board;
        _startingCell = startingCell;
        _worker = new ZActionWorker();
        _lineType = lineType;
        _playPanSounds = playPanSounds;
    }

    public override void Start()
    {
        BlowChip(_startingCell);
        BoardPos currentPos = _startingCell.BoardPos;
        if (_lineType == BlowLineType.Horizontal)
        {
            GameObject effect = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowH", _startingCell.gameObject);
            UnityEngine.Object.Destroy(effect, 2.0f);
            GameObject effect2 = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowH", _startingCell.gameObject);
            effect2.transform.Rotate(Vector3.down, 180);
            UnityEngine.Object.Destroy(effect2, 2.0f);
        }
        else
        {
            GameObject effect = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowV", _startingCell.gameObject);
            UnityEngine.Object.Destroy(effect, 2.0f);
            GameObject effect2 = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowV", _startingCell.gameObject);
            effect2.transform.Rotate(Vector3.left, 180);
            UnityEngine.Object.Destroy(effect2, 2.0f);
        }

        // Walks up to 20 cells in the positive direction and stops at the first cell GetNextCell
        // rejects, so a border, an empty cell or the board edge ends the line on that side.
        for (int i = 1; i <= 20; i++)
        {
            Cell cell = _board.GetCell(currentPos + new BoardPos((_lineType == BlowLineType.Horizontal) ? i : 0, _lineType == BlowLineType.Vertical ? i : 0));
            if (!GetNextCell(cell, i))
                break;
        }

        // Same walk in the negative direction; the start cell was already blown above, so both
        // loops begin at offset 1.
        for (int i = 1; i <= 20; i++)
        {
            Cell cell = _board.GetCell(currentPos - new BoardPos((_lineType == BlowLineType.Horizontal) ? i : 0, _lineType == BlowLineType.Vertical ? i : 0));
            if (!GetNextCell(cell, i))
                break;
        }
    }

    private bool GetNextCell(Cell cell, int index)
    {
        // A cell continues the line if it exists, is not a border and either holds or will hold a
        // chip, is a blocker, has a tile type strictly between TT_Normal_2 and
        // TT_MaxDontBlowUpTypes, or is TT_LevelTile.
        if (cell != null && !cell.IsBorder() && ((cell.IsChip() || cell.WillHaveChip()) || cell.IsBlocker() || cell.TileType > TileType.TT_Normal_2 && cell.TileType < TileType.TT_MaxDontBlowUpTypes || cell.TileType == TileType.TT_LevelTile))
        {
            // Item-in-rock cells get no blow but still keep the walk going.
            if (cell.CellType != CellType.CT_ItemInRock)
            {
                // The second argument grows with distance as index / 20, e.g. 0.05 for the
                // neighbour and 0.5 for the tenth cell, staggering the blows outward.
                _worker.AddParalelAction(new ExecuteAction(() => BlowChip(cell), index / 20f));
            }
            return true;
        }
        return false;
    }

    private void BlowChip(Cell cell)
    {
        // Glowing chips go to the board's special blow instead, and are first removed from
        // JustSwapedCells.
        if (cell.IsGlowingChip())
        {
            _board.JustSwapedCells.Remove(cell);
            _board.BlowSpecialChip(cell);
            return;
        }

        // mark this cell as inside special blow. Special chips should not start special action on this place.
        cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
        if (cell.IsIce())
            cell.RemoveIceWithBomb = true;

        // OnMatch runs only after GetCellAction, chained on the same parallel action, with this
        // single cell as the match list.
        List<Cell> cells = new List<Cell>();
        cells.Add(cell);
        _board.AddParalelAction(new GetCellAction(_board, cell, shouldStartSubAreaActions: true)).AddAction(new ExecuteAction(() => { _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells); }, 0));
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE);
        if (cell.TileType > TileType.TT_Normal_2 && !cell.IsChain() && !cell.IsIce())
            _board.AddParalelAction(new GetTileAction(_board, cell));

        // TRIGGER - collect special action in this cell
        if (cell.IsGem())
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);

        if (_playPanSounds)
        {
            // Pan is the signed offset along the line times 0.1, so a cell three to the right pans
            // 0.3 and one two to the left pans -0.2.
            BoardPos offsetPos = cell.BoardPos - _startingCell.BoardPos;
            int it = (_lineType == BlowLineType.Horizontal) ? offsetPos.x : offsetPos.y;
            // Each sound gets its own GameObject parented to the cell and destroyed after one
            // second.
            GameObject audioObject = new GameObject();
            audioObject.transform.SetParent(cell.transform);
            AudioSource source = audioObject.AddComponent<AudioSource>();
            source.loop = false;
            source.panStereo = it * 0.1f;
            source.clip = MusicManager.getSoundClip("piece_pop");
            source.Play();
            source.volume = Singleton<GameManager>.Instance.Player.SoundVolume;
            UnityEngine.Object.Destroy(audioObject, 1f);
        }
    }

    public override void End()
    {
    }

    public override void Update(float dt)
    {
        _worker.UpdateActions(dt);
        // The action lasts until the last staggered blow has run.
        if (_worker.GetAAction().Count == 0)
            SetComplete();
    }
}
