/*
 * Tornado power-up that knocks out part of the blocker, ice and chain cells in the active area.
 * Start picks and locks the cells and schedules a staggered tremble for each. Update ramps each
 * tremble, then flies the blocker object away and destroys it, and completes the action after
 * Duration seconds. End clears chain and ice, destroys any remaining blocker objects, refills and
 * unlocks each cell, refreshes the area, and raises the end-bonus and power-up-used events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-cell tremble state; Timer drives the shake-strength ramp.
/// </summary>
public class WindData
{
	public float Timer = 0f;
	public CellTremble Tremble = null;
}

public class Tornado : PowerUpsBase
{
	/// <summary>
	/// Seconds after which Update marks the action complete.
	/// </summary>
	public static float Duration = 4f;

	private float _time = 0f;
	private List<Cell> _cells = new List<Cell>();
	private ZActionWorker _worker = new ZActionWorker();
	/// <summary>
	/// Filled only as each cell's scheduled tremble start fires.
	/// </summary>
	private Dictionary<Cell, WindData> _windDatas = new Dictionary<Cell, WindData>();

	public override void Start()
	{
		base.Start();
		BoardArea = _board.MatchBoardData.ActiveArea;
		// ActiveRect holds inclusive bounds: x..z for columns and y..w for rows.
		for (int row = (int)_board.ActiveRect.y; row <= (int)_board.ActiveRect.w; ++row)
		{
			for (int col = (int)_board.ActiveRect.x; col <= (int)_board.ActiveRect.z; ++col)
			{
				Cell cell = _board.GetCell(col, row);
				if (cell != null)
				{
					if (cell.IsBlocker() || cell.IsIce() || cell.IsChain())
						_cells.Add(cell);
				}
			}
		}

		// Removes n/2 random cells, so 7 candidates leave 4.
		int count = _cells.Count / 2;
		for (int i = 0; i < count; ++i)
			_cells.RemoveAt(UnityEngine.Random.Range(0, _cells.Count));

		GameObject wind_effect = MatchAnimFabrik.InstantiateBoardEffect(_board, "WindPowerup", _board.EffectsContainer);
		Vector3 wind_design_res = UIConsts.DESIGN_RESOLUTION / 2f;
		wind_design_res.y *= -1;
		// The effect is placed at the board position minus half the design resolution (y flipped),
		// divided by 100, and removed after 5 s.
		wind_effect.transform.position = (_board.GetBoardPos() - wind_design_res) / 100f;
		GameObject.Destroy(wind_effect, 5f);

		for (int i = 0; i < _cells.Count; ++i)
		{
			Cell cell = _cells[i];
			// Locked cells fail CanGetCell until End unlocks them.
			cell.Locked = true;
			// The random 0.2–2 value staggers when each cell's tremble starts.
			_worker.AddParalelAction(new ExecuteAction(() => StartTremblingAndFly(cell), UnityEngine.Random.Range(0.2f, 2f)));
		}

		MusicManager.playSound("tornado");
	}

	public override void End()
	{
		_windDatas.Clear();
		foreach (var cell in _cells)
		{
			// Chain is checked before ice and blocker, so each cell gets only one of these
			// clearings.
			bool destroy_cell = false;
			if (cell.IsChain())
			{
				cell.Chain = 0;
				cell.UpdateChainObject(_board, false);
				destroy_cell = true;
			}
			else if (cell.IsIce())
			{
				cell.Ice = 0;
				cell.UpdateIceObject(_board, false);
				destroy_cell = true;
			}
			else if (cell.IsBlocker())
			{
				destroy_cell = true;
			}

			if (destroy_cell)
			{
				GameObject.Destroy(cell.BlockerGameObject);
				cell.BlockerGameObject = null;
				// Each cleared cell gets a new tile and a crate check at its position.
				_board.AddParalelAction(new GetTileAction(_board, cell));
				_board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0f, cell.BoardPos);
			}

			cell.Locked = false;
		}

		// The refresh is deferred by 0.25 s, behind the tile actions just queued.
		_board.AddParalelAction(new ExecuteAction(() => { _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal); }, 0.25f));
		_board.SetBoardValue(BoardValueType.BVT_EndBonus, (int)GameData.PowerUpType.Tornado, 0f, BoardPos.Zero);
		_cells.Clear();

		EventData eventData = new EventData("OnPowerUpUsedEvent");
		eventData.Data["type"] = (int)_type;
		Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eventData);
		base.End();
	}

	public override void Update(float dt)
	{
		_time += dt;
		if (_time > Duration)
			SetComplete();
		else
		{
			_worker.UpdateActions(dt);

			foreach (var pair in _windDatas)
			{
				Cell cell = pair.Key;
				WindData data = pair.Value;
				// Cells whose blocker object is already gone are skipped.
				if (!data.Tremble.IsDone() && cell.BlockerGameObject != null)
				{
					data.Timer += dt;
					// Strength grows with time since the tremble started: 0.06 * timer / 1, so
					// 0.03 at 0.5 s.
					float strength_multiplier = data.Timer / BLOCKER_SHAKE_TIME;

					data.Tremble.SetStrength(BLOCKER_SHAKE_STRENGTH * strength_multiplier);
					data.Tremble.Update(dt);

					GameObject cell_object = cell.BlockerGameObject;
					if (data.Tremble.IsDone())
					{
						SpriteRenderer render = cell_object.GetComponent<SpriteRenderer>();					
						if (render)
						{
							// Add score points
							_board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE, false);

							// Move to upper layer.
							render.sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
							// Drops the tremble offset before the fly-off tween.
							cell_object.transform.localPosition = Vector3.zero;

							_board.BoardShaker.ShakeBoard(0.01f, 0.1f);

							if (cell.CellType == CellType.CT_Crate)
							{
								MusicManager.playSingleSound("crate_destroy");
							}
							else if (cell.IsIce())
							{
								MusicManager.playSingleSound("ice_crack");
							}
							else if (cell.IsChain())
							{
								MusicManager.playSingleSound("chain_break");
							}

							// Flies 12 units along local x over 0.7 s, then destroys the object
							// and clears the cell's reference.
							LeanTween.moveLocal(cell_object, new Vector3(12, 0, 0), 0.7f).setEase(LeanTweenType.easeInOutSine).
								setOnComplete(() =>
							{
								GameObject.Destroy(cell.BlockerGameObject);
								cell.BlockerGameObject = null;
							});

							LeanTween.rotateAroundLocal(cell_object, Vector3.forward, UnityEngine.Random.Range(5f, 180f), 1f);
						}
					}
					else
					{
						// While trembling, the object sits at the tremble offset.
						cell_object.transform.localPosition = (Vector3)data.Tremble.Offset;
					}
				}
			}		
		}
	}

	public override bool CanRunBonus()
	{
		return true;
	}

	private void StartTremblingAndFly(Cell cell)
	{
		WindData wind_data = new WindData();
		CellTremble tremble = new CellTremble();
		wind_data.Tremble = tremble;
		// A cell already present is replaced, restarting its timer at 0.
		_windDatas[cell] = wind_data;
		wind_data.Tremble.StartTremble(BLOCKER_SHAKE_STRENGTH, 0.7f);
	}

	// Shake values
	private static float BLOCKER_SHAKE_STRENGTH = 0.06f;
	private static float BLOCKER_SHAKE_TIME = 1f;
}
