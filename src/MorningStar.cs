/*
 * Lets the player smash chosen cells one by one with a limited number of hits. Start shows the hit
 * counter. Each OnMouseDown spends a hit and schedules SmashCell 0.1 s later on the private
 * worker, which Update drives. SmashCell clears the cell as a bomb would and completes the
 * power-up once no hits remain. End hides the counter and reports the power-up as used, unless
 * Break ended it.
 */
using UnityEngine;
using System.Collections.Generic;


public class MorningStar : PowerUpsBase
{
    private ZActionWorker _worker = new ZActionWorker();
    /// <summary>
    /// Hits left: the upgrade level plus MORNING_STAR_START_HIT, lowered by one in each OnMouseDown
    /// that has a hit to spend.
    /// </summary>
    private int _hitsCount;
    /// <summary>
    /// Set by Break; End then skips the use report.
    /// </summary>
    private bool _breaked;

    public MorningStar()
    {
        _hitsCount = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT;
        _breaked = false;
        IsUsed = false;
    }

    /// <summary>
    /// Becomes true once a hit has been spent.
    /// </summary>
    public bool IsUsed { get; private set; }

    public override void Update(float dt)
    {
        base.Update(dt);
        _worker.UpdateActions(dt);
    }

    public override void End()
    {
        base.End();
        var data = new EventData("OnMorningstarCounterHideEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterHideEvent(data);

        // Если билаву сломали, онаа пропадаеат и не тратится!
        if (!_breaked)
        {
            // то бишь спец трата булавы
            data = new EventData("OnPowerUpUsedEvent");
            data.Data["type"] = (int)_type;

            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(data);
        }
    }

    public override void Start()
    {
        base.Start();
        var data = new EventData("OnMorningstarCounterShowEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterShowEvent(data);
        UpdateCounter();
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    /// <summary>
    /// Returns only the tapped cell, and only when it can be hit and is not CT_ItemInRock;
    /// otherwise the list is empty.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> ret = new List<Cell>();
        var startCell = board.GetCell(pos.x, pos.y);

        if (CanGetCell(board, startCell) &&
            startCell.CellType != CellType.CT_ItemInRock)
        {
            ret.Add(startCell);
        }

        return ret;
    }


    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a crate cell passes even when it is locked,
    /// disabled or holds no chip. Chips must be enabled, unlocked and movable. Both kinds must lie
    /// in the active rectangle.
    /// </summary>
    public static
    bool CanGetCell(MatchBoard board, Cell tc)
    {
        if ((bool)tc)
        {
            // Разбиваем блоки тоже
            if (tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) ||
                tc.CellType == CellType.CT_Crate)
            {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The return value tells whether another hit remains after this one. With one hit left, the
    /// smash is scheduled, the count drops to 0 and false is returned.
    /// </summary>
    public override bool OnMouseDown(Cell cell)
    {
        cell.Locked = true;

        if (_hitsCount > 0)
        {
            var data2 = new EventData("OnPlaySmashAnim");
            Singleton<GameManager>.Instance.EventManager.CallOnPlaySmashAnim(data2);

            _worker.AddParalelAction(new ExecuteAction(() =>
            {
                SmashCell(cell);
            }, 0.1f));

            _hitsCount--;
            IsUsed = true;
        }

        return _hitsCount >= 1;
    }

    private void UpdateCounter()
    {
        var data = new EventData("OnMorningstarCounterUpdateEvent");
        data.Data["count"] = _hitsCount;
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterUpdateEvent(data);
    }

    /// <summary>
    /// Clears one smashed cell. The cell is unlocked before OnMatch, and glowing chips are blown
    /// instead of refilled. The counter shows the count that OnMouseDown already lowered, because
    /// the smash runs 0.1 s later.
    /// </summary>
    public void SmashCell(Cell cell)
    {
        // Если это тайл нужно его с в конец!
        if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
        {
            ZAction action = new GetTileAction(_board, cell);
            _board.AddParalelAction(action);
        }

        _board.BoardShaker.ShakeBoard(0.03f, .2f);
        var screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        WaveExploPostProcessing.Get(Camera.main).StartIt(screenPos, 0.01f);

        var go = MatchAnimFabrik.InstantiateBoardEffect(_board, "Bulava_particle", cell.gameObject);
        GameObject.Destroy(go, 1.0f);

        MusicManager.playSound("morningstar_hit");

        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
        }

        cell.Locked = false;
        var cellsToMatch = new List<Cell>();
        cell.DestroyedWithBombOrPowerup = true;
        cellsToMatch.Add(cell);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cellsToMatch);

        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
        }
        else
        {
            _board.AddParalelAction(new GetCellAction(_board, cellsToMatch));
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);

        if (cell.IsGem())
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
        }

        UpdateCounter();

        // The count reaches zero in OnMouseDown, so the last scheduled smash is the one that
        // completes the power-up.
        if (_hitsCount == 0)
        {
            SetComplete();
        }

        _board.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);
        }, 0.25f));
    }

    /// <summary>
    /// Completes early; with _breaked set, End hides the counter but does not report a use.
    /// </summary>
    public override void Break()
    {
        _breaked = true;
        SetComplete();
    }
}
