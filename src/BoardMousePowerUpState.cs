/*
 * Handles pointer input while a power-up is being aimed. MouseMove finds the cell one cell height
 * above the pointer and highlights it together with the power-up's area of effect. MouseDown
 * sticks the cursor on a cell and records that cell. MouseUp fires the power-up on a second
 * release at the same recorded cell, or, once a drag onto another cell has begun, right away
 * unless a running action claims the click. Firing returns the board to BoardMouseMatchingState,
 * and ClearHighlightedCells undoes highlights, spawned objects and chip trembling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardMousePowerUpState : BoardMouseStateBase
{

    /// <summary>
    /// Last hovered cell; HighlightCells does nothing while the hovered cell stays the same.
    /// </summary>
    private Cell _prevMouseOverCell;
    /// <summary>
    /// Cell the power-up would hit. It is set only when the active type's CanGetCell check accepts
    /// the hovered cell, and UsePowerUp aims at it.
    /// </summary>
    private Cell _highlightedCell;
    // store previuos highlighted area while mouse still over same cell
    private List<Cell> _prevHighlightedCell;
    /// <summary>
    /// Highlighter objects spawned for area cells, destroyed by ClearHighlightedCells.
    /// </summary>
    private List<GameObject> _highlighters;
    /// <summary>
    /// Cells recorded by the latest press and the one before it; BoardPos.Zero means none. Two
    /// equal non-zero values on a release confirm the power-up.
    /// </summary>
    private BoardPos  _powerupPlacedPos;
    private BoardPos  _prevPowerupPlacedPos;
	
    public BoardMousePowerUpState(MatchBoard board) : base(board)
    {
        _type = BoardMouseStateType.BMST_PowerUp;
        _prevHighlightedCell    = new List<Cell>();
        _highlighters           = new List<GameObject>();
        _highlightedCell        = null;
        _prevMouseOverCell      = null;
        _powerupPlacedPos       = BoardPos.Zero;
        _prevPowerupPlacedPos   = BoardPos.Zero;
    }

    public override void OnDestroy()
    {
        ClearHighlightedCells();
    }
	
    public override void MouseUp(Vector2 pos, int button)
    {
        if (button == (int)PointerEventData.InputButton.Left)
        {
            if (_highlightedCell                       && 
                _highlightedCell.Highlighted)
            {
                // MouseMove sets IsPowerupDragging once the pointer leaves the recorded cell, so a
                // release then fires at once.
                if (_board.IsPowerupDragging)
                {
                    // Every action from the worker is asked through OnMouseDown, even after one of
                    // them has claimed the click.
                    bool   skipMouseDown = false;

                    foreach (ZAction action in _board.PowerUpWorker.GetAAction())
                    {
                        if (action == null)     continue;
                        PowerUpsBase    powerup = (PowerUpsBase)action;
                        // check actions if skip default mouse down behaviour
                        if (powerup != null && powerup.OnMouseDown(_highlightedCell))
                        {
                            skipMouseDown = true;
                        }
                    }

                    // skip default mouse down behaviour if any action ask for it
                    if (!skipMouseDown)
                    {
                        UsePowerUp();
                    }
                }
                // check if user tried to place powerup second time in the same place
                else if (_prevPowerupPlacedPos != BoardPos.Zero && _prevPowerupPlacedPos == _powerupPlacedPos)
                {
                    UsePowerUp();
                }
                else
                {
                    // Example: a press on cell A records A, and this first release copies A into
                    // _prevPowerupPlacedPos and records the highlighted cell, A again. A second
                    // press and release on A then find both values equal and use the power-up.
                    _prevPowerupPlacedPos = _powerupPlacedPos;
                    if (_highlightedCell != null)
                    {
                        _powerupPlacedPos   = _highlightedCell.BoardPos;
                    }
                    else
                    {
                        _powerupPlacedPos   = BoardPos.Zero;
                    }
                }
            }
            else
            {
                // Released with no accepted target: the power-up is handed back through
                // BVT_ReturnPowerUp and the highlights are removed.
                _board.SetBoardValue(BoardValueType.BVT_ReturnPowerUp);
                ClearHighlightedCells();
            }
        }
        else if (button == (int)PointerEventData.InputButton.Right)
        {
            // The right button always hands the power-up back.
            _board.SetBoardValue(BoardValueType.BVT_ReturnPowerUp);
            ClearHighlightedCells();
        }
    }

    public override void MouseMove(Vector2 pos)
    {
        // The lookup point is raised by one cell height, and MouseDown uses the same offset, so
        // both pick the same cell for a given pointer position.
        Cell cell = _board.GetCellOnPoint(pos + new Vector2(0, MatchConsts.CELL_SIZE.y));
        // highlight area of cells under mouse
        HighlightCells(cell);

        // Moving onto a different cell after a press switches to drag mode and sends stucked =
        // false with the cursor update. Later releases then take the dragging branch of MouseUp.
        if (_powerupPlacedPos != BoardPos.Zero &&
            cell != null &&
            _powerupPlacedPos != cell.BoardPos)
        {
            // change flag of dragging
            _board.IsPowerupDragging = true;
            EventData   eventData    = new EventData("OnUpdateMatch3Cursor");
            eventData.Data["stucked"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(eventData);
        }
    }

    public override void MouseDown(Vector2 pos, int button)
    {
        Debug.Log("PowerupMouseState MOUSE DOWN ==================");
        // Ignored while dragging or when no power-up is active.
        if (_board.ActivePowerUp != GameData.PowerUpType.None &&
            !_board.IsPowerupDragging                       )
        {
            Cell cell     = _board.GetCellOnPoint(pos + new Vector2(0, MatchConsts.CELL_SIZE.y));
            if (cell != null)
            {
                // The cursor is attached only on the first press, while neither position is
                // recorded yet.
                if (_prevPowerupPlacedPos == BoardPos.Zero && _powerupPlacedPos == BoardPos.Zero)
                {
                    Debug.Log("PowerupMouseState (MouseDown): PowerupAttached================"+ _board.ActivePowerUp);
                    PowerUpsBase.AttachPowerUpCursor(_board.ActivePowerUp);
                }

                Vector3 posCell  = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
                                    
                // try to stuck cursor
                EventData   eventData    = new EventData("OnUpdateMatch3Cursor");
                eventData.Data["posX"]   = posCell.x;
                eventData.Data["posY"]   = posCell.y;
                Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(eventData);
                _powerupPlacedPos = cell.BoardPos;
            }
            else
            {
                // A press outside any cell clears the recorded cell.
                _powerupPlacedPos = BoardPos.Zero;
            }
        }
    }

    /// <summary>
    /// Decrements the player's stock of this power-up by one and announces the change.
    /// </summary>
    private void DecreasePowerupCounter(GameData.PowerUpType powerType)
    {
        // check counters from player
        Singleton<GameManager>.Instance.Player.PowerUpCounter[powerType] -= 1;
        EventData eventData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
    }

    private void UsePowerUp()
    {
        // If Create returns null, nothing else happens: the highlights and this state stay as they
        // are.
        ZAction   powerUp = PowerUpsBase.Create(_board.ActivePowerUp, _highlightedCell.BoardPos, _board);
        if (powerUp != null)
        {
            ClearHighlightedCells();
            // Every type except Morningstar is paid for, announced and queued on PowerUpWorker
            // before the state switches at once. For Morningstar this method neither decrements
            // the counter nor queues the action, and the switch back waits 0.2 seconds through a
            // board action.
            if (_board.ActivePowerUp != GameData.PowerUpType.Morningstar)
            {
                DecreasePowerupCounter(_board.ActivePowerUp);
                // generate used powerup event
                EventData eventData = new EventData("OnPowerUpUsedEvent");
                eventData.Data["type"] = (int)_board.ActivePowerUp;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eventData);
                _board.PowerUpWorker.AddParalelAction(powerUp);
                ReturnToMatchingState();
            }
            else
            {
                _board.AddParalelAction(new ExecuteAction(() =>
                {
                    ReturnToMatchingState();
                }, 0.2f));
            }
        }
    }

    public void ReturnToMatchingState()
    {
        // Detach runs before ActivePowerUp is reset to None because it takes the active type. The
        // new matching state then replaces this one as the board's MouseState.
        PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
        _board.ActivePowerUp = GameData.PowerUpType.None;
        ClearHighlightedCells();
        _board.MouseState = new BoardMouseMatchingState(_board);
    }

    private void HighlightCells(Cell selCell)
    {
        List<Cell> highlightedCells = new List<Cell>();
		
        // Work happens only when the hovered cell changes, so repeated moves over one cell keep
        // the existing highlights and trembling.
        if (selCell != _prevMouseOverCell)
        {
            _prevMouseOverCell  = selCell;

            bool mustUpdate     = false;
            if (_highlightedCell &&
                _highlightedCell != selCell)
            {
                _highlightedCell.Highlighted = false;
                _highlightedCell             = null;
            }

            // Eligibility starts from the generic check and is replaced by the type's own check:
            // Bomb's for Bomb and Tornado, MorningStar's, or Fire's. Other types, such as
            // Lightning, keep the generic check.
            bool     bCanHighlightCell          = PowerUpsBase.CanGetCell(_board, selCell);
            GameData.PowerUpType type           = _board.ActivePowerUp;
            if (type == GameData.PowerUpType.Bomb || type == GameData.PowerUpType.Tornado)
            {
                bCanHighlightCell = Bomb.CanGetCell(_board, selCell);
            }
            if (type == GameData.PowerUpType.Morningstar)
            {
                bCanHighlightCell = MorningStar.CanGetCell(_board, selCell);
            }
            if (type == GameData.PowerUpType.Fire)
            {
                bCanHighlightCell = Fire.CanGetCell(_board, selCell);
            }

            // Only when the hovered cell is not the current target is the old area cleared and a
            // new one drawn.
            if (_highlightedCell != selCell)
            {
                mustUpdate = true;
            }
            if (mustUpdate)
            {
                ClearHighlightedCells();
            }
            if (bCanHighlightCell)
            {
                // Only Bomb, Morningstar, Lightning and Fire fetch an area list; for other types,
                // Tornado included, only the target cell is marked.
                _highlightedCell             = selCell;
                _highlightedCell.Highlighted = true;
                //get cells
                if (type == GameData.PowerUpType.Bomb)
                {
                    highlightedCells = Bomb.GetCells(GameData.PowerUpType.Bomb, _board, selCell.BoardPos);
                }
                if (type == GameData.PowerUpType.Morningstar)
                {
                    highlightedCells = MorningStar.GetCells(GameData.PowerUpType.Morningstar, _board, selCell.BoardPos);
                }
                if (type == GameData.PowerUpType.Lightning)
                {
                    highlightedCells = Lightning.GetCells(GameData.PowerUpType.Lightning, _board, selCell.BoardPos);
                }
                if (type == GameData.PowerUpType.Fire)
                {
                    highlightedCells = Fire.GetCells(GameData.PowerUpType.Fire, _board, selCell.BoardPos);
                }

                // Each area cell is marked, starts trembling and gets a CellHighlighter object.
                // Both the object and the cell are recorded so that ClearHighlightedCells can undo
                // them.
                if (highlightedCells.Count > 0 && mustUpdate)
                {
                    foreach (Cell cell in highlightedCells)
                    {
                        cell.Highlighted = true;
                        cell.ChipTremble = new CellTremble();
                        cell.ChipTremble.StartTremble(.02f, 100000.0f);
                        GameObject go = MatchAnimFabrik.InstantiateObjectWithName("CellHighlighter", cell.gameObject);
                        if (cell.IsBlocker())
                        {
                            //set different sortingLayerName
                            go.GetComponent<SpriteRenderer>().sortingLayerName = "Blockers";  
                        }
                        _highlighters.Add(go);
                        _prevHighlightedCell.Add(cell);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Undoes HighlightCells: it destroys the spawned highlighters and unmarks each recorded area
    /// cell. For a trembling cell it puts the chip back at local zero before dropping the tremble.
    /// </summary>
    private void ClearHighlightedCells()
    {
        foreach (GameObject obj in _highlighters)
        {
            UnityEngine.Object.Destroy(obj);
        }
        _highlighters.Clear();
        foreach (Cell cell in _prevHighlightedCell)
        {
            cell.Highlighted = false;
            //reset chips if they're get tromble
            if (cell.ChipTremble != null)
            {
                if (cell.ChipGameObject != null)
                {
                    cell.ChipGameObject.transform.localPosition = Vector3.zero;
                }
                cell.ChipTremble = null;
            }
        }

        _prevHighlightedCell.Clear();
    }
    /// <summary>
    /// Double clicks have no effect while a power-up is being aimed.
    /// </summary>
    public override void MouseDoubleClick(Vector2 pos)
    {
		
    }
}
