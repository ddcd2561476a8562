/*
 * The match-3 rules of a MatchBoard (its MatchCore). CheckBoard, run on each refresh of an area,
 * first blows the glowing chips that were swapped, double-clicked or hit (JustSwapedCells), then
 * finds runs of three or more chips of one colour in the area, hands the matched cells back and
 * starts their removal (a run of four leaves a charged chip that blows like a bomb, a longer run
 * or a crossing of two runs leaves an overcharged one that blows a cross of lines), and refills the
 * area: chips fall down into empty cells, sliding in from the side past blockers, and new chips
 * drop in at the top (never in challenge levels). It also decides what may be selected and
 * swapped, picks new chips (by area, or so that they make no run where they land), looks for a
 * possible move, shows a hint after a while without a move and reports BVT_NoMoreMove when the
 * board has none.
 * Chip types: 1..MaxChipsCount colours (the map property chipscount may use fewer), 6 amphora
 * (blows every chip of the most common colour), 7 bomb (blows the 3x3 around it), 8 portal gem.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchStrategy : IMatchStrategy
{
    /// <summary>
    /// Id sent with BVT_GlowChipExplosion: which kind of glowing chip blew.
    /// </summary>
    public const int EXPLOSION_BOMB = 7;
    public const int EXPLOSION_AMPHORA = 6;
    public const int EXPLOSION_LINES = 8;

    private const float HINT_TREMBLE_STRENGTH = 0.02f;
    private const float HINT_TREMBLE_TIME = 1.5f;

    private float _hintTimer;
    private float _idleTimer;
    private bool _checkNoMoreMove;
    private bool _noMoreMoveSent;
    private bool _settled;
    private List<Cell> _hintCells;

    public MatchStrategy()
    {
        // A new board starts with nothing moving, whatever the last board left behind.
        FallCellAction.FallCount = 0;
        _hintTimer = 0f;
        _idleTimer = 0f;
        _checkNoMoreMove = true;
        _noMoreMoveSent = false;
        _hintCells = new List<Cell>();
    }

    //---------------------------------------------------------------------
    // Which cells take part
    //---------------------------------------------------------------------
    private static bool IsPlayCell(Cell cell)
    {
        return cell != null && cell.AreaIndex >= 0 && cell.Enabled
            && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle);
    }

    /// <summary>
    /// A settled colour chip that can be part of a run.
    /// </summary>
    private static bool IsMatchable(Cell cell)
    {
        return IsPlayCell(cell) && cell.IsColorChip() && !cell.Locked && cell.FallingAction == null;
    }

    /// <summary>
    /// A chip that may leave its cell (swap or fall): not frozen, chained or pinned.
    /// </summary>
    private static bool IsMovable(Cell cell)
    {
        return IsPlayCell(cell) && cell.IsChip() && !cell.Locked && !cell.IsIce() && !cell.IsChain()
            && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove);
    }

    private static void ClipRect(MatchBoard board, Vector4 rect, out int x1, out int y1, out int x2, out int y2)
    {
        x1 = Mathf.Max(0, (int)rect.x);
        y1 = Mathf.Max(0, (int)rect.y);
        x2 = Mathf.Min((int)board.BoardSize.x - 1, (int)rect.z);
        y2 = Mathf.Min((int)board.BoardSize.y - 1, (int)rect.w);
    }

    //---------------------------------------------------------------------
    // Runs
    //---------------------------------------------------------------------
    private class Run
    {
        public List<Cell> Cells = new List<Cell>();
        public bool Horizontal;
    }

    /// <summary>
    /// Runs of three or more matchable chips of one colour and one area, inside rect.
    /// </summary>
    private static List<Run> FindRuns(MatchBoard board, Vector4 rect, int area)
    {
        List<Run> runs = new List<Run>();
        int x1, y1, x2, y2;
        ClipRect(board, rect, out x1, out y1, out x2, out y2);
        for (int pass = 0; pass < 2; pass++)
        {
            bool horizontal = pass == 0;
            int outerFrom = horizontal ? y1 : x1, outerTo = horizontal ? y2 : x2;
            int innerFrom = horizontal ? x1 : y1, innerTo = horizontal ? x2 : y2;
            for (int o = outerFrom; o <= outerTo; o++)
            {
                Run current = null;
                for (int i = innerFrom; i <= innerTo + 1; i++)
                {
                    Cell cell = i <= innerTo ? (horizontal ? board.GetCell(i, o) : board.GetCell(o, i)) : null;
                    bool ok = cell != null && IsMatchable(cell) && (area < 0 || cell.AreaIndex == area);
                    if (ok && current != null && current.Cells[0].ChipType == cell.ChipType)
                    {
                        current.Cells.Add(cell);
                        continue;
                    }
                    if (current != null && current.Cells.Count >= 3)
                        runs.Add(current);
                    current = null;
                    if (ok)
                    {
                        current = new Run();
                        current.Horizontal = horizontal;
                        current.Cells.Add(cell);
                    }
                }
            }
        }
        return runs;
    }

    /// <summary>
    /// Length of the longest same-colour line (horizontal or vertical) through a cell.
    /// </summary>
    private static int LineLengthAt(MatchBoard board, Cell cell, List<Cell> line)
    {
        int best = 0;
        List<Cell> bestLine = null;
        for (int d = 0; d < 2; d++)
        {
            int dx = d == 0 ? 1 : 0, dy = d == 0 ? 0 : 1;
            List<Cell> cells = new List<Cell> { cell };
            for (int s = -1; s <= 1; s += 2)
            {
                for (int k = 1; ; k++)
                {
                    Cell c = board.GetCell(cell.BoardPos.x + dx * k * s, cell.BoardPos.y + dy * k * s);
                    if (c == null || !IsMatchable(c) || c.ChipType != cell.ChipType || c.AreaIndex != cell.AreaIndex)
                        break;
                    cells.Add(c);
                }
            }
            if (cells.Count > best)
            {
                best = cells.Count;
                bestLine = cells;
            }
        }
        if (line != null && bestLine != null)
            line.AddRange(bestLine);
        return best;
    }

    //---------------------------------------------------------------------
    // IMatchStrategy
    //---------------------------------------------------------------------
    public void GetMachedCells(MatchBoard board, List<Cell> aCell, bool bTestCheck = false)
    {
        foreach (Run run in FindRuns(board, board.ActiveRect, board.MatchBoardData.ActiveArea))
        {
            foreach (Cell c in run.Cells)
            {
                if (!aCell.Contains(c))
                    aCell.Add(c);
            }
        }
    }

    public void CheckBoard(MatchBoard board, List<Cell> aDelCell)
    {
        int area = board.MatchBoardData.ActiveArea;

        // 1. Glowing chips waiting to blow; not while a swap is on its way (a swapped glowing chip
        // waits here from the swap's start and blows where the swap puts it, on its refresh).
        List<Cell> toBlow = new List<Cell>();
        bool swapping = board.GetAAction().Exists(a => a is CCellSwapAction);
        foreach (Cell c in board.JustSwapedCells)
        {
            if (!swapping && c != null && c.IsGlowingChip() && !c.Locked && !c.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
                toBlow.Add(c);
        }
        foreach (Cell c in toBlow)
            board.JustSwapedCells.Remove(c);
        List<Cell> blown = new List<Cell>();
        foreach (Cell c in toBlow)
            BlowGlowing(board, c, blown);

        // 2. Runs.
        List<Run> runs = FindRuns(board, board.ActiveRect, area);
        List<Cell> matched = new List<Cell>();
        HashSet<Cell> keep = new HashSet<Cell>();
        foreach (Run run in runs)
        {
            foreach (Cell c in run.Cells)
            {
                if (!matched.Contains(c))
                    matched.Add(c);
            }
        }
        if (runs.Count > 0)
        {
            PlaceChargedChips(board, runs, keep);
            ScoreRuns(board, runs);
        }

        List<Cell> remove = new List<Cell>();
        foreach (Cell c in matched)
        {
            if (keep.Contains(c) || blown.Contains(c))
                continue;
            if (c.IsGlowingChip())
            {
                // A charged chip caught in a run blows instead of just going.
                BlowGlowing(board, c, blown);
                continue;
            }
            remove.Add(c);
        }
        foreach (Cell c in remove)
        {
            if (c.TileType > TileType.TT_Normal_2 && !c.IsIce() && !c.IsChain())
                board.AddParalelAction(new GetTileAction(board, c));
            board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, c.BoardPos);
        }
        if (remove.Count > 0)
            board.AddParalelAction(new GetCellAction(board, remove, true));

        foreach (Cell c in matched)
        {
            if (!aDelCell.Contains(c))
                aDelCell.Add(c);
        }
        foreach (Cell c in blown)
        {
            if (!aDelCell.Contains(c))
                aDelCell.Add(c);
        }

        if (board.ClearSwappedCells)
        {
            board.JustSwapedCells.Clear();
            board.ClearSwappedCells = false;
        }

        // 3. Refill; not while a swap waits to start (its chips are not locked yet, and must not
        // fall away from it): the running swap keeps the board refreshing.
        if (!board.GetAAction().Exists(a => a is CCellSwapAction && !a.IsStarted))
            Fill(board, area, false);

        if (aDelCell.Count > 0)
            ResetHintValue();
    }

    /// <summary>
    /// A run of four leaves a charged chip (CA_GlowingPiece7), a run of five or more, or two runs
    /// crossing, an overcharged one (CA_GlowingPieceX). It takes the place of the swapped chip when
    /// that one is in the run, else the middle of the run.
    /// </summary>
    private void PlaceChargedChips(MatchBoard board, List<Run> runs, HashSet<Cell> keep)
    {
        HashSet<Run> crossed = new HashSet<Run>();
        for (int i = 0; i < runs.Count; i++)
        {
            for (int j = i + 1; j < runs.Count; j++)
            {
                if (runs[i].Horizontal == runs[j].Horizontal)
                    continue;
                foreach (Cell c in runs[i].Cells)
                {
                    if (runs[j].Cells.Contains(c))
                    {
                        crossed.Add(runs[i]);
                        crossed.Add(runs[j]);
                        if (!c.IsGlowingChip() && !keep.Contains(c))
                        {
                            Charge(c, CellAttribute.CA_GlowingPieceX);
                            keep.Add(c);
                        }
                        break;
                    }
                }
            }
        }
        foreach (Run run in runs)
        {
            if (crossed.Contains(run) || run.Cells.Count < 4)
                continue;
            Cell place = null;
            foreach (Cell c in run.Cells)
            {
                if (board.JustSwapedCells.Contains(c) && !c.IsGlowingChip())
                {
                    place = c;
                    break;
                }
            }
            if (place == null)
            {
                Cell middle = run.Cells[run.Cells.Count / 2];
                if (!middle.IsGlowingChip())
                    place = middle;
            }
            if (place == null || keep.Contains(place))
                continue;
            Charge(place, run.Cells.Count >= 5 ? CellAttribute.CA_GlowingPieceX : CellAttribute.CA_GlowingPiece7);
            keep.Add(place);
        }
    }

    /// <summary>
    /// Charges a chip: gives it the glowing attribute and a glow object ("GlowingPiece7" or
    /// "GlowingPieceX") on its chip object, which goes with the chip.
    /// </summary>
    private static void Charge(Cell cell, CellAttribute attr)
    {
        cell.ChipAttributes.AddAttr(attr);
        if (cell.ChipGameObject == null)
            return;
        GameObject glow = new GameObject(attr == CellAttribute.CA_GlowingPieceX ? "GlowingPieceX" : "GlowingPiece7");
        glow.AddComponent<SpriteRenderer>();
        glow.transform.SetParent(cell.ChipGameObject.transform, false);
        glow.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Ten points a chip of a run, and POINTS_FOR_ADDITIONAL_MATCH_LENGTH more for each chip past
    /// three, shown at the middle of the run.
    /// </summary>
    private void ScoreRuns(MatchBoard board, List<Run> runs)
    {
        foreach (Run run in runs)
        {
            int len = run.Cells.Count;
            int points = len * 10 + (len - 3) * MatchConsts.POINTS_FOR_ADDITIONAL_MATCH_LENGTH;
            board.AddScorePoints(run.Cells[len / 2], points);
        }
    }

    //---------------------------------------------------------------------
    // Glowing chips
    //---------------------------------------------------------------------
    /// <summary>
    /// Blows one glowing chip now: a bomb or charged chip clears the 3x3 around it, an amphora every
    /// chip of the most common colour, an overcharged chip a horizontal and a vertical line. Other
    /// glowing chips caught in the blast blow on the next refresh. The cleared cells go into blown.
    /// </summary>
    private void BlowGlowing(MatchBoard board, Cell cell, List<Cell> blown)
    {
        cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
        if (!blown.Contains(cell))
            blown.Add(cell);

        if (cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX))
        {
            cell.ChipAttributes.RemAttr(CellAttribute.CA_GlowingPieceX);
            cell.ChipAttributes.RemAttr(CellAttribute.CA_GlowingPiece7);
            board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, EXPLOSION_LINES, 0, cell.BoardPos);
            board.AddParalelAction(new GetLineAction(board, cell, BlowLineType.Horizontal));
            board.AddParalelAction(new GetLineAction(board, cell, BlowLineType.Vertical, false));
            return;
        }

        List<Cell> targets = new List<Cell>();
        int explosion;
        if (cell.ChipType == (int)SpecialChipType.SCT_Amphora)
        {
            explosion = EXPLOSION_AMPHORA;
            int colour = MostCommonColour(board, cell.AreaIndex);
            targets.Add(cell);
            int x1, y1, x2, y2;
            ClipRect(board, board.ActiveRect, out x1, out y1, out x2, out y2);
            for (int y = y1; y <= y2; y++)
            {
                for (int x = x1; x <= x2; x++)
                {
                    Cell c = board.GetCell(x, y);
                    if (c != null && c.AreaIndex == cell.AreaIndex && c.ChipType == colour && !c.Locked && IsPlayCell(c))
                        targets.Add(c);
                }
            }
        }
        else
        {
            explosion = EXPLOSION_BOMB;
            cell.ChipAttributes.RemAttr(CellAttribute.CA_GlowingPiece7);
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    Cell c = board.GetCell(cell.BoardPos.x + dx, cell.BoardPos.y + dy);
                    if (c == null || c.Locked || c.AreaIndex != cell.AreaIndex || c.CellType == CellType.CT_ItemInRock)
                        continue;
                    if (c == cell || c.IsChip() || c.IsBlocker() || c.TileType > TileType.TT_Normal_2)
                        targets.Add(c);
                }
            }
        }
        board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, explosion, 0, cell.BoardPos);

        List<Cell> remove = new List<Cell>();
        foreach (Cell c in targets)
        {
            if (c != cell && c.IsGlowingChip())
            {
                if (!c.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
                    board.BlowSpecialChip(c);
                continue;
            }
            c.DestroyedWithBombOrPowerup = true;
            if (c.IsIce())
                c.RemoveIceWithBomb = true;
            if (c.TileType > TileType.TT_Normal_2 && !c.IsIce() && !c.IsChain())
                board.AddParalelAction(new GetTileAction(board, c));
            if (c.IsGem())
                board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, c.BoardPos);
            board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, c.BoardPos);
            board.AddScorePoints(c, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE);
            remove.Add(c);
            if (!blown.Contains(c))
                blown.Add(c);
        }
        if (remove.Count > 0)
            board.AddParalelAction(new GetCellAction(board, remove, true));
    }

    private int MostCommonColour(MatchBoard board, int area)
    {
        Dictionary<int, int> counts = new Dictionary<int, int>();
        int x1, y1, x2, y2;
        ClipRect(board, board.ActiveRect, out x1, out y1, out x2, out y2);
        for (int y = y1; y <= y2; y++)
        {
            for (int x = x1; x <= x2; x++)
            {
                Cell c = board.GetCell(x, y);
                if (c != null && c.AreaIndex == area && c.IsColorChip())
                {
                    int n;
                    counts.TryGetValue(c.ChipType, out n);
                    counts[c.ChipType] = n + 1;
                }
            }
        }
        int best = -1, bestCount = 0;
        foreach (var pair in counts)
        {
            if (pair.Value > bestCount)
            {
                best = pair.Key;
                bestCount = pair.Value;
            }
        }
        return best;
    }

    public bool CheckPowerUpChips(MatchBoard board, List<Cell> aCell)
    {
        bool found = false;
        for (int i = aCell.Count - 1; i >= 0; i--)
        {
            Cell c = aCell[i];
            if (c != null && c.IsGlowingChip() && !c.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
            {
                aCell.RemoveAt(i);
                board.BlowSpecialChip(c);
                found = true;
            }
        }
        return found;
    }

    public void BlowSpecialChips(MatchBoard board, List<Cell> aCell)
    {
        List<Cell> blown = new List<Cell>();
        foreach (Cell c in new List<Cell>(aCell))
        {
            if (c != null && c.IsGlowingChip() && !c.Locked && !c.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
                BlowGlowing(board, c, blown);
        }
        if (blown.Count > 0)
            board.OnMatch(RefreshType.RT_None, BoardPos.Zero, blown);
    }

    public bool IsFieldContainsBombsOrAmphoras(MatchBoard board)
    {
        return FindInArea(board, c => c.IsGlowingChip()) != null;
    }

    public bool IsFieldContainsPortalGems(MatchBoard board)
    {
        return FindInArea(board, c => c.IsGem()) != null;
    }

    /// <summary>
    /// Sets off every glowing chip left in the area, before the level finishes. It is called from
    /// a refresh (whose own refresh requests are dropped), so the free ones blow now; a locked one
    /// waits in JustSwapedCells for the refresh that ends its lock.
    /// </summary>
    public void BlowAllBombsBeforeFinish(MatchBoard board)
    {
        List<Cell> free = new List<Cell>();
        int x1, y1, x2, y2;
        ClipRect(board, board.ActiveRect, out x1, out y1, out x2, out y2);
        for (int y = y1; y <= y2; y++)
        {
            for (int x = x1; x <= x2; x++)
            {
                Cell c = board.GetCell(x, y);
                if (c == null || c.AreaIndex != board.MatchBoardData.ActiveArea || !c.IsGlowingChip())
                    continue;
                if (c.Locked)
                {
                    board.BlowSpecialChip(c);
                    continue;
                }
                c.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
                board.JustSwapedCells.Remove(c);
                free.Add(c);
            }
        }
        BlowSpecialChips(board, free);
    }

    private Cell FindInArea(MatchBoard board, System.Predicate<Cell> test)
    {
        int x1, y1, x2, y2;
        ClipRect(board, board.ActiveRect, out x1, out y1, out x2, out y2);
        for (int y = y1; y <= y2; y++)
        {
            for (int x = x1; x <= x2; x++)
            {
                Cell c = board.GetCell(x, y);
                if (c != null && c.AreaIndex == board.MatchBoardData.ActiveArea && test(c))
                    return c;
            }
        }
        return null;
    }

    //---------------------------------------------------------------------
    // Refill
    //---------------------------------------------------------------------
    /// <summary>
    /// Fills the empty cells of an area from the bottom up: the nearest chip above falls in; past a
    /// blocker, a chip from the upper left or right slides in; at the top (or under a blocker with
    /// nothing to slide) a new chip drops in, except in challenge levels. A cell waits while a cell
    /// above it is busy. With dryRun nothing changes; the count says how many cells would be filled.
    /// </summary>
    private int Fill(MatchBoard board, int area, bool dryRun)
    {
        int count = 0;
        bool challenge = board.MatchBoardData.LevelType == LevelType.Challenge;
        int x1, y1, x2, y2;
        ClipRect(board, board.ActiveRect, out x1, out y1, out x2, out y2);
        for (int x = x1; x <= x2; x++)
        {
            for (int y = y2; y >= y1; y--)
            {
                Cell cell = board.GetCell(x, y);
                if (cell == null || cell.AreaIndex != area || !cell.WillHaveChip() || cell.Locked)
                    continue;

                Cell source = null;
                bool wait = false;
                bool spawn = false;
                for (int yy = y - 1; ; yy--)
                {
                    Cell up = board.GetCell(x, yy);
                    if (up == null || up.AreaIndex != area || up.CellType == CellType.CT_Empty || up.IsBorder())
                    {
                        spawn = true;
                        break;
                    }
                    if (up.Locked)
                    {
                        wait = true;
                        break;
                    }
                    if (up.IsChip())
                    {
                        if (IsMovable(up))
                            source = up;
                        else
                            spawn = true;
                        break;
                    }
                    if (up.WillHaveChip())
                        continue;
                    // A blocker, a rock or a chest part: nothing comes from straight above.
                    spawn = true;
                    break;
                }
                if (wait)
                    continue;

                if (source == null && spawn)
                {
                    bool top = true;
                    Cell straightUp = board.GetCell(x, y - 1);
                    if (straightUp != null && straightUp.AreaIndex == area && straightUp.CellType != CellType.CT_Empty && !straightUp.IsBorder())
                        top = false;
                    if (!top)
                    {
                        // Blocked from above: try a chip diagonally above whose own column has no
                        // hole under it.
                        for (int side = -1; side <= 1 && source == null; side += 2)
                        {
                            Cell diag = board.GetCell(x + side, y - 1);
                            Cell under = board.GetCell(x + side, y);
                            if (diag != null && diag.AreaIndex == area && IsMovable(diag)
                                && (under == null || !under.WillHaveChip() || under.Locked))
                                source = diag;
                        }
                    }
                }

                if (source != null)
                {
                    count++;
                    if (!dryRun)
                    {
                        if (source.MouseOverAction != null)
                        {
                            source.MouseOverAction.SetComplete();
                            source.MouseOverAction = null;
                        }
                        if (source.ChipGameObject != null)
                            LeanTween.cancel(source.ChipGameObject);
                        board.AddParalelAction(new FallCellAction(board, source, cell));
                    }
                    continue;
                }

                if (spawn && !challenge)
                {
                    count++;
                    if (!dryRun)
                        SpawnChip(board, cell);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Drops a new chip into an empty cell with a NewCellAction. The cell is locked until the
    /// action takes it, and FallCount stays raised until the action has ended.
    /// </summary>
    private void SpawnChip(MatchBoard board, Cell cell)
    {
        cell.Locked = true;
        ++FallCellAction.FallCount;
        ZAction action = new NewCellAction(board, GetNextChip(board, cell.AreaIndex), cell, MatchConsts.NewCellOffset.y);
        action.AddAction(new ExecuteAction(() => { --FallCellAction.FallCount; }, 0f));
        board.AddParalelAction(action);
    }

    public void InitChipAsFalling(MatchBoard board, Cell cell)
    {
        if (cell == null)
            return;
        if (cell.ChipType == MatchConsts.ChipAvailableValue)
            cell.ChipType = GetNextChipId(board, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
        if (cell.IsChip())
            cell.UpdateChipObject();
    }

    //---------------------------------------------------------------------
    // New chips
    //---------------------------------------------------------------------
    /// <summary>
    /// Number of colours in play: the map's chipscount property, or MaxChipsCount.
    /// </summary>
    private int ColoursCount(MatchBoard board)
    {
        int n = 0;
        if (board.MapData != null && board.MapData.HasProperty("chipscount"))
            n = board.MapData.GetPropertyAsInt("chipscount");
        if (n <= 0 || n > MatchConsts.MaxChipsCount)
            n = MatchConsts.MaxChipsCount;
        return n;
    }

    public int GetNextChip(MatchBoard board, int areaIndex)
    {
        return Random.Range(1, ColoursCount(board) + 1);
    }

    /// <summary>
    /// A random colour that makes no run of three at (xPos, yPos) with the chips already around it.
    /// </summary>
    public int GetNextChipId(MatchBoard board, int xPos, int yPos, int areaIndex)
    {
        int n = ColoursCount(board);
        List<int> allowed = new List<int>();
        for (int colour = 1; colour <= n; colour++)
        {
            if (!WouldMatch(board, xPos, yPos, colour, areaIndex))
                allowed.Add(colour);
        }
        if (allowed.Count == 0)
            return Random.Range(1, n + 1);
        return allowed[Random.Range(0, allowed.Count)];
    }

    private static bool SameColour(MatchBoard board, int x, int y, int colour, int area)
    {
        Cell c = board.GetCell(x, y);
        return c != null && c.ChipType == colour && c.AreaIndex == area;
    }

    private static bool WouldMatch(MatchBoard board, int x, int y, int colour, int area)
    {
        for (int d = 0; d < 2; d++)
        {
            int dx = d == 0 ? 1 : 0, dy = d == 0 ? 0 : 1;
            int run = 1;
            for (int k = 1; k <= 2 && SameColour(board, x - dx * k, y - dy * k, colour, area); k++)
                run++;
            for (int k = 1; k <= 2 && SameColour(board, x + dx * k, y + dy * k, colour, area); k++)
                run++;
            if (run >= 3)
                return true;
        }
        return false;
    }

    //---------------------------------------------------------------------
    // Selection and swaps
    //---------------------------------------------------------------------
    public bool CanSelect(MatchBoard board, Cell cell)
    {
        if (cell == null)
            return false;
        return IsMovable(cell)
            && cell.FallingAction == null
            && cell.AreaIndex == board.MatchBoardData.ActiveArea
            && MatchHelperTools.IsPointInRect(cell.BoardPos, board.ActiveRect)
            && IsSettled(board, cell);
    }

    /// <summary>
    /// A swap starts on the board's next action update, after the refresh of that frame (which
    /// does not refill while a swap waits): a chip on its way out (a GetCellAction waits for it, a
    /// line blast runs) or that this refresh would take (already in a run) is not settled and
    /// can't be swapped.
    /// </summary>
    private static bool IsSettled(MatchBoard board, Cell cell)
    {
        foreach (ZAction a in board.GetAAction())
        {
            // A line blast runs along the board for a while and takes whatever it reaches.
            GetCellAction taking = a as GetCellAction;
            if (a is GetLineAction || (taking != null && taking.Takes(cell)))
                return false;
        }
        return !IsMatchable(cell) || LineLengthAt(board, cell, null) < 3;
    }

    public bool CanSwap(MatchBoard board, Cell cell1, Cell cell2)
    {
        if (cell1 == null || cell2 == null || cell1 == cell2)
            return false;
        int dist = Mathf.Abs(cell1.BoardPos.x - cell2.BoardPos.x) + Mathf.Abs(cell1.BoardPos.y - cell2.BoardPos.y);
        return dist == 1 && cell1.AreaIndex == cell2.AreaIndex && CanSelect(board, cell1) && CanSelect(board, cell2);
    }

    /// <summary>
    /// Looks for one move in rect: a swap that makes a run, or a glowing chip that can be swapped.
    /// aCell gets the two cells to swap, then the other cells of the run it makes. With mark the
    /// cells shake as a hint.
    /// </summary>
    public void GetCanMatch(MatchBoard board, List<Cell> aCell, Vector4 rect, bool mark = false)
    {
        int x1, y1, x2, y2;
        ClipRect(board, rect, out x1, out y1, out x2, out y2);
        List<Cell> found = null;
        for (int y = y1; y <= y2 && found == null; y++)
        {
            for (int x = x1; x <= x2 && found == null; x++)
            {
                Cell a = board.GetCell(x, y);
                if (a == null || !CanSelect(board, a))
                    continue;
                for (int d = 0; d < 2 && found == null; d++)
                {
                    Cell b = board.GetCell(x + (d == 0 ? 1 : 0), y + (d == 0 ? 0 : 1));
                    if (b == null || !CanSwap(board, a, b))
                        continue;
                    if (a.IsGlowingChip() || b.IsGlowingChip())
                    {
                        found = new List<Cell> { a, b };
                        break;
                    }
                    found = TrySwap(board, a, b);
                }
            }
        }
        if (found == null)
            return;
        aCell.AddRange(found);
        if (mark)
            MarkHint(found);
    }

    private List<Cell> TrySwap(MatchBoard board, Cell a, Cell b)
    {
        int t = a.ChipType;
        a.ChipType = b.ChipType;
        b.ChipType = t;
        List<Cell> lineA = new List<Cell>();
        List<Cell> lineB = new List<Cell>();
        int la = a.IsColorChip() ? LineLengthAt(board, a, lineA) : 0;
        int lb = b.IsColorChip() ? LineLengthAt(board, b, lineB) : 0;
        t = a.ChipType;
        a.ChipType = b.ChipType;
        b.ChipType = t;
        if (la < 3 && lb < 3)
            return null;
        List<Cell> result = new List<Cell> { a, b };
        // Cells of the run other than the two swapped ones (the run's chip then sits in the other
        // cell of the pair).
        foreach (Cell c in la >= 3 ? lineA : lineB)
        {
            if (!result.Contains(c))
                result.Add(c);
        }
        return result;
    }

    //---------------------------------------------------------------------
    // Hints and the no-move check
    //---------------------------------------------------------------------
    private void MarkHint(List<Cell> cells)
    {
        StopHint();
        foreach (Cell c in cells)
        {
            c.ChipTremble = new CellTremble();
            c.ChipTremble.StartTremble(HINT_TREMBLE_STRENGTH, HINT_TREMBLE_TIME);
            _hintCells.Add(c);
        }
    }

    private void StopHint()
    {
        foreach (Cell c in _hintCells)
        {
            if (c == null)
                continue;
            c.ChipTremble = null;
            if (c.ChipGameObject != null && !c.Locked)
                c.ChipGameObject.transform.localPosition = Vector3.zero;
        }
        _hintCells.Clear();
    }

    public void ResetHintValue()
    {
        _hintTimer = 0f;
        StopHint();
    }

    public void SetCheckNoMoreMove(bool value)
    {
        _checkNoMoreMove = value;
    }

    /// <summary>
    /// Once the board comes to rest it is refreshed. While it is still (nothing moving, no action,
    /// no pause), counts the time: after
    /// CheckMatchTime (CheckChallengeMatchTime in challenge levels) it reports BVT_NoMoreMove once
    /// if no move is left, and every HintTime it shakes a possible move. Holes that could be filled
    /// get a refresh.
    /// </summary>
    public void Update(MatchBoard board, float dt)
    {
        int area = board.MatchBoardData.ActiveArea;
        bool busy = FallCellAction.FallCount > 0 || board.PauseType != BoardPauseType.BPT_None || HasRunningActions(board);
        if (busy)
        {
            _idleTimer = 0f;
            _noMoreMoveSent = false;
            _settled = false;
            return;
        }

        // A board that has just come to rest gets one more refresh: the refreshes asked by the
        // last moves may have come while something still ran (a new chip's count, a squeeze), and
        // only a refresh of a still board reports the level's state (out of moves, goals done, the
        // glowing chips left before a win).
        if (!_settled)
        {
            _settled = true;
            board.SetMustRefresh(area, RefreshType.RT_Normal);
            return;
        }

        if (Fill(board, area, true) > 0)
        {
            board.SetMustRefresh(area, RefreshType.RT_Normal);
            return;
        }

        _idleTimer += dt;
        float checkTime = board.MatchBoardData.LevelType == LevelType.Challenge ? MatchConsts.CheckChallengeMatchTime : MatchConsts.CheckMatchTime;
        if (_checkNoMoreMove && !_noMoreMoveSent && _idleTimer >= checkTime)
        {
            List<Cell> move = new List<Cell>();
            GetCanMatch(board, move, board.ActiveRect, false);
            if (move.Count < 2)
            {
                _noMoreMoveSent = true;
                board.SetBoardValue(BoardValueType.BVT_NoMoreMove);
            }
        }

        if (board.MousePressed || board.GetSelectCell() != null)
        {
            _hintTimer = 0f;
            return;
        }
        _hintTimer += dt;
        if (_hintTimer >= MatchConsts.HintTime)
        {
            _hintTimer = 0f;
            List<Cell> move = new List<Cell>();
            GetCanMatch(board, move, board.ActiveRect, true);
        }
    }

    /// <summary>
    /// True while the board runs an action other than a chip's hover lift or selection pulse.
    /// </summary>
    private static bool HasRunningActions(MatchBoard board)
    {
        foreach (ZAction a in board.GetAAction())
        {
            if (!(a is MouseEnterCellAction) && !(a is MouseLeaveCellAction) && !(a is DefaultSelectCellAction))
                return true;
        }
        return false;
    }
}
