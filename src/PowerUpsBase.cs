/*
 * Base action for board power-ups, plus a factory and shared helpers. Create builds the subclass
 * for a type and fills in board, position and type. It returns null when the type is unknown, the
 * subclass refuses to run, or the board is paused. Power-ups whose CanFinishBonus is true stay in
 * a static list until their End, so FinishRunPowerUps can force them complete. Start records each
 * use on the board, and the static helpers test cells and raise cursor events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpsBase : ZAction
{
	/// <summary>
	/// Shared by every instance; End removes this instance from it.
	/// </summary>
	protected static List<PowerUpsBase> _powerUps = new List<PowerUpsBase>();

	protected float _timer =0f;
	protected GameData.PowerUpType _type;
	protected BoardPos _pos;
	protected MatchBoard _board;

	public PowerUpsBase()
	{
	}

	public GameData.PowerUpType GetPowerUpType()
	{
		return _type;
	}

	public static PowerUpsBase Create(GameData.PowerUpType type, BoardPos pos, MatchBoard board)
	{
		PowerUpsBase powerUp = null;

		if (type == GameData.PowerUpType.Bomb)
		{
			// While the bomb tutorial state is 2, a bomb is accepted only on columns 11..13 and
			// rows 16..18. Elsewhere Create returns null and the tutorial keeps waiting.
			if (PowerUpsDock._tutor_8_state == 2)
			{
				if (pos.x < 11 || pos.x > 13 || pos.y < 16 || pos.y > 18)
				{
					return null;
				}

				// Accepting the bomb ends this tutorial step: the hint is hidden, the main menu is
				// re-enabled and the next two tutorials are queued.
				PowerUpsDock._tutor_8_state = 0;
				EventData eventData = new EventData("Tutor8HintEvent");
				eventData.Data["hide"] = true;
				Singleton<GameManager>.Instance.EventManager.CallTutor8HintEvent(eventData);

				GameObject baseForm = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
				Match3MainMenuWindowUIController controller = baseForm.GetComponent<Match3MainMenuWindowUIController>();
				controller.EnableMenu();

				Singleton<GameManager>.Instance.ShowTutorialDelayed("34", 1.5f, false);
				Singleton<GameManager>.Instance.ShowTutorialDelayed("35", 1.6f, false);
				powerUp = new Bomb();
			}
			else
			{
				powerUp = new Bomb();
			}
		}
		else if (type == GameData.PowerUpType.Lightning)
		{
		    powerUp = new Lightning();
		}
		else if (type == GameData.PowerUpType.Tornado)
		{
		    powerUp = new Tornado();
		}
		else if (type == GameData.PowerUpType.Morningstar)
		{
		    powerUp = new MorningStar();
		}
		else if (type == GameData.PowerUpType.Boots)
		{
			powerUp = new Boots();
		}
		else if (type == GameData.PowerUpType.Fire)
		{
			powerUp = new Fire();
		}

		if (powerUp != null)
		{
			powerUp._board = board;
			powerUp._pos = pos;
			powerUp._type = type;

			// Checked after the fields are set, so CanRunBonus overrides can read board and
			// position.
			if (!powerUp.CanRunBonus() || board.PauseType != BoardPauseType.BPT_None)
				return null;

		    if (powerUp.CanFinishBonus())
		        _powerUps.Add(powerUp);
		}

		return powerUp;
	}

	public override void Start()
	{
		if (_board != null)
		{
			_board.MatchBoardData.UsedPowerupsHistory.Add(_type);
			_board.SetBoardValue(BoardValueType.BVT_PowerUpUsed, (int)_type, 0, BoardPos.Zero);
		}
	}

	public override void End()
	{
		_powerUps.Remove(this);
	}

	public override void Update(float dt)
	{
	}

	public virtual bool CanRunBonus()
	{
		return true;
	}

	public virtual bool CanFinishBonus()
	{
		return false;
	}

	public virtual bool OnMouseDown(Cell cell)
	{
		return false;
	}

	public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
	{
		return null;
	}

	protected void InitTimerAndIcon(float time)
	{
		// Adds one second on top of the requested time.
		_timer = time + 1f;
	}

    #region static functions

	public static void FinishRunPowerUps()
	{
	    // Entries that are already complete are left as they are.
	    foreach (var powerUp in _powerUps)
	    {
	        if (!powerUp.IsComplete())
	            powerUp.SetComplete();
	    }
	}

	public static bool CanGetCell(MatchBoard board, Cell tc)
	{
		// The cell must pass its own bool test and be an enabled, unlocked chip without the
		// don't-move attribute, lying inside the board's active rect.
		return tc && tc.Enabled && tc.IsChip() && !tc.Locked && 
			!tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) && 
			MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect);
	}

	public static void DetachPowerUpCursor(GameData.PowerUpType type)
	{
		EventData eventData = new EventData("OnRemoveMatch3Cursor");
		eventData.Data["cursor"] = type.ToString();
		// Only Morningstar asks for the original cursor to be shown again, matching the hide flag
		// set when attaching.
		if (type == GameData.PowerUpType.Morningstar)
		{
			eventData.Data["show_original"] = true;
		}
		Singleton<GameManager>.Instance.EventManager.CallOnRemoveMatch3Cursor(eventData);
	}

	public static void AttachPowerUpCursor(GameData.PowerUpType type, bool stuckedCursor = false)
	{
		EventData eventData2 = new EventData("OnSetMatch3Cursor");
		eventData2.Data["cursor"] = type.ToString();
		eventData2.Data["powerup"] = true;
		eventData2.Data["stucked"] = stuckedCursor;
		if (type == GameData.PowerUpType.Morningstar)
		{
			eventData2.Data["hide_original"] = true;
		}
		Singleton<GameManager>.Instance.EventManager.CallOnSetMatch3Cursor(eventData2);
	}	
	#endregion
}
