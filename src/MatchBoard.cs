/*
 * Runs one match-three board: it turns a tiled map into cells and per-area bounds, sets up the
 * moves counter, and handles selection and swaps. Each frame it refreshes the areas that are
 * scheduled for a refresh, so matches, cascades and end-of-level checks get resolved. Visible work
 * is queued as ZAction objects on the inherited action worker. Every registered IBoardStrategy is
 * told about init, matches, updates and each SetBoardValue notification. Board data lives on the
 * game manager's player, and strategies must be added before Init so that they receive OnInit.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class MatchBoard : ZActionWorker
{
	/// <summary>
	/// Public default duration for board moves; the camera moves in this file take their own
	/// moveTime argument instead.
	/// </summary>
	public const float      BOARD_MOVE_TIME = 1f;
	private Camera          _camera         = null;
	/// <summary>
	/// Currently selected cell; it is cleared after a swap is queued, by a failed selection and in
	/// UnInit.
	/// </summary>
	private Cell            _selCell        = null;
	/// <summary>
	/// Board position of the first cell of the last accepted swap; Refresh passes it to OnMatch as
	/// the last cell.
	/// </summary>
	private BoardPos        _lastSelCel;
	/// <summary>
	/// Selection highlight action; it is completed and dropped whenever the selection changes, so
	/// only one highlight runs at a time.
	/// </summary>
	private ZAction         _selectAction   = null;
	/// <summary>
	/// Number of OnMatch calls since the last reset. It picks the match sound and tells Refresh
	/// that a cascade has ended once the board settles.
	/// </summary>
	private int				_cascadeCounter = 0;
	/// <summary>
	/// Area indices that Update refreshes once and then clears; being a set, an area scheduled
	/// several times in one frame is refreshed only once.
	/// </summary>
	private HashSet<int>	_refreshBoardSchedule;

	public GameBoardState				BoardState;
	private List<IBoardStrategy>        _strategiesList;
	/// <summary>
	/// Finish command kept between calls so that FinishLevel can be run again from Refresh once all
	/// bombs have gone off.
	/// </summary>
	private BoardValueType				_finishBoardCommand;

	private Canvas						_canvas;
	private int							_prevFallCount;
	public bool 						DoNotUpdate = false;
	public int							RemovedChipsCount;

	public MatchStrategy 				MatchCore;
	public bool							MousePressed = false;
	public RefreshType 					RefreshType;
	public Vector3 						MousePos;
	public X_UniTMX.Map 					MapData;
	public Vector2						BoardSize { get; private set; }
	public bool							MatchHandled;
	public int							ActiveRectExtender = 1;
	public BoardMouseStateBase			MouseState;
	public BoardPauseType				PauseType;
	public Vector4						ActiveRect;
	public Cell							CellOnMouse;
	public List<Cell>					JustSwapedCells;
	public bool 						ClearSwappedCells;
	public GameObject					EffectsContainer;
	/// <summary>
	/// State of the counter-driven hint sequence: -3 idle, -2 or -1 when only one of its two
	/// triggers has happened, 0 to 4 counting matches, -4 hint shown, -5 done.
	/// </summary>
	private long			_movesCounter_37 = -3;
	private ArrowScript		_arrow_tutor_37;
	/// <summary>
	/// Forwards to the player's board data, so assigning here replaces the data that the player
	/// object holds.
	/// </summary>
	public MatchBoardData				MatchBoardData
	{ 
		get { return GameManager.Instance.Player.MatchBoardData; }
		set { GameManager.Instance.Player.MatchBoardData = value; }
	}
	public GameData.PowerUpType			ActivePowerUp = GameData.PowerUpType.None;
	public bool							IsPowerupDragging = false;
	public ZActionWorker				PowerUpWorker;
	public MatchBoardShaker				BoardShaker;



	//---------------------------------------------------------------------
	public Camera  GetCamera()
	{
		return _camera;
	}

	//---------------------------------------------------------------------
	public void     AddScorePoints(Cell cell, int points, bool useOffset = false)
	{
		Vector3 pos = cell.transform.position;
		pos = ConvertPositionFromLocalToScreenSpace(pos);
		

		EventData eData = new EventData("OnAddScorePoints");
		eData.Data["x"]         = (int)pos.x;
		eData.Data["y"]         = (int)pos.y;
		eData.Data["points"]    = points;
		eData.Data["useOffset"] = useOffset;
		GameManager.Instance.EventManager.CallOnAddScorePoints(eData);
	}

	//---------------------------------------------------------------------
	private void InitChipForChallenge(Cell cell)
	{
		// In challenge levels, map cells that hold the marker chip value get -1 instead of the
		// falling-chip setup that other level types use.
		if (cell != null && cell.ChipType == MatchConsts.ChipAvailableValue)
		{
			cell.ChipType = -1;
		}
	}

	//---------------------------------------------------------------------
	public void BlowSpecialChip(Cell bomb)
	{
		bomb.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
		if (!JustSwapedCells.Contains(bomb))
		{
			JustSwapedCells.Add(bomb);
		}
		SetSelectCell(null);
		SetMustRefresh(bomb.AreaIndex, RefreshType.RT_Normal);
	}

	//---------------------------------------------------------------------
	public MatchBoard()
	{
		MatchBoardData			= new MatchBoardData();
		MatchCore				= new MatchStrategy();
		_selCell				= null;
		_cascadeCounter			= 0;
		RefreshType				= RefreshType.RT_None;
		_refreshBoardSchedule	= new HashSet<int>();
		_strategiesList			= new List<IBoardStrategy>();
		BoardState				= GameBoardState.GBS_StartLevelAnimation;
		JustSwapedCells			= new List<Cell>();
		MouseState				= new BoardMouseMatchingState(this);
		PauseType				= BoardPauseType.BPT_None;
		MousePressed			= false;
		EffectsContainer = new GameObject();
		EffectsContainer.name = "BoardEffectsAndIcons";
        PowerUpWorker = new ZActionWorker();
		MatchHandled = false;
		_finishBoardCommand		= BoardValueType.BVT_AllLevelStuffCleared;
		RemovedChipsCount		= 0;
		ClearSwappedCells		= false;
	}

	//---------------------------------------------------------------------
	public void Init(X_UniTMX.Map mapData, Camera camera, Canvas canvas,LevelType levelType)
	{
		DoNotUpdate     = false;
		_prevFallCount  = 0;
		_camera         = camera;
		_canvas			= canvas;
		MapData			= mapData;
		BoardSize		= new Vector2(MapData.Width, MapData.Height);
		//----Init board data
	
		MatchBoardData.InitData(mapData.GetPropertyAsInt("scores"));
        GameManager.Instance.Player.ObstacleItems.Clear();

        GameManager.Instance.ServerStatistic.StartLevelSession();
        GameManager.Instance.ServerStatistic.SetSessionData("levelname", mapData.MapObject.name);
        GameManager.Instance.ServerStatistic.SetSessionData("levelnumber", GameManager.Instance.Player.CurrentLevelNumber.ToString());
        GameManager.Instance.ServerStatistic.SetSessionData("iswin", "0");

		bool startLevel = true;
		EventData eData = new EventData("OnChangeMovesEvent");
		eData.Data["start"] = startLevel;

		int levelLimitMoves = mapData.GetPropertyAsInt("moveslimit");
	    eData.Data["start_moves"] = levelLimitMoves;

		// Bonus moves are only computed for a fresh start; a saved level supplies its own move
		// counts through the event data instead.
		int extraMoves = 0;
		if (!GameManager.Instance.Player.IsCurrentLevelSaved())
        {
			extraMoves = GetExtraMoves(levelType);
			MatchBoardData.ExtraMoveCount = extraMoves;
		}
        GameData.HorseState horseState = GameManager.Instance.Settings.User.HorseCurrentState;
		eData.Data["horse_state"] = horseState;
		eData.Data["extra_moves"] = extraMoves;
		eData.Data["level_type"] = levelType;
		MatchBoardData.MoveCount = levelLimitMoves + extraMoves;
        // Challenge levels always get exactly one move, which UseMove never decrements, and they
        // skip the moves counter widget.
        if (levelType == LevelType.Challenge)
        {
			MatchBoardData.MoveCount = 1;
			MatchBoardData.FewestMoves = mapData.GetPropertyAsInt("FewestMoves");
        }
        else
		{
			if (GameManager.Instance.Player.IsCurrentLevelSaved())
			{
				eData.Data["loaded_moves"] = GameManager.Instance.Player.SavedLevelData.BoardData.MoveCount;
				eData.Data["loaded_extramoves"] = GameManager.Instance.Player.SavedLevelData.BoardData.ExtraMoveCount;
			}
			TryInitMovesCounter(eData);
		}

		MatchBoardData.LevelType	= levelType;
		
		//----Init cells
		for (int y = 0; y < BoardSize.y; ++y)
		{
			for (int x = 0; x < BoardSize.x; ++x)
			{
				var cell = MapData.GetCell(x, y);
				if (levelType != LevelType.Challenge)
					MatchCore.InitChipAsFalling(this, cell);
				else
					InitChipForChallenge(cell);
				
				if (cell.AreaIndex >= 0)
				{
					if  (cell.IsChip() || cell.IsBlocker() || cell.TileType != TileType.TT_None)
					{
						if (!MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
							MatchBoardData.AreaData[cell.AreaIndex] = new FieldAreaData();
						FieldAreaData areaData = MatchBoardData.AreaData[cell.AreaIndex];
						areaData.Index = cell.AreaIndex;
						// area data init
						areaData.BoundRectTL.x = Mathf.Min(cell.BoardPos.x, areaData.BoundRectTL.x);
						areaData.BoundRectTL.y = Mathf.Min(cell.BoardPos.y, areaData.BoundRectTL.y);
						areaData.BoundRectRB.x = Mathf.Max(cell.BoardPos.x, areaData.BoundRectRB.x);
						areaData.BoundRectRB.y = Mathf.Max(cell.BoardPos.y, areaData.BoundRectRB.y);
						areaData.CalcCenter();
					}
				}
			}
		}
		
		//----Apply init strategies
		foreach (var strategy in _strategiesList)
        {
			strategy.OnInit(this);
        }
				
		//---- Show active area and camera at the start
		if (!GameManager.Instance.Player.IsCurrentLevelSaved())
		{
			if (levelType != LevelType.Normal)
			{
				MoveCameraToArea(0, false, 1f);
			}
			else
			{
				if (GameManager.Instance.Player.MatchBoardData.AreaData.Count == 1)
				{
					MoveCameraToArea(0, false, 1f);
				}
				else
				{
					MoveCameraToPos(new BoardPos(4, 3), false, new Vector3(), 1f);
					MoveCameraToArea(0, true, 1f);
				}
			}
		}

		if (levelType == LevelType.Challenge)
			TryChangeCameraSizeInChallangeLevel();

		SetBoardValue(BoardValueType.BVT_CheckLevel);

		// The hint sequence listens for obstacle events only on this one level number and only
		// while its tutorial key is not marked as shown.
		if (GameManager.Instance.Settings.User.CurrentLevelNumber == 3
            && !GameManager.Instance.Settings.User.IsTutorialShowed("37"))
        {
			EventManager.OnObstacleItemCollectedEvent	+= OnObstacleItemCollected;
			EventManager.OnObstacleItemUsedEvent		+= OnObstacleItemUsed;
		}
	}

	/// <summary>
	/// Scans columns 14 down to 11 within rows 4 down to 2 for any chip. The first chip found
	/// widens the main camera to 1.1 times the current size and sets a fixed height, then both
	/// loops stop, so the change is applied at most once.
	/// </summary>
	private void TryChangeCameraSizeInChallangeLevel()
	{
        bool found = false;
        for (int j = 4; j >= 2; j--)
		{
			for (int i = 14; i >= 11; i--)
			{
				Debug.Log("    " + i + " / " + j);
				var cell = MapData.GetCell(i, j);
				if (cell && cell.IsChip())
				{
					found = true;
					Camera.main.orthographicSize = BoardCameraScaler.CURRENT_FOV * 1.1f;
					var pos = Camera.main.transform.position;
					pos.y = -3.7f;
					Camera.main.transform.position = pos;
					break;
				}
			}

			if (found)
				break;
		}
	}

	//---------------------------------------------------------------------
	private void TryInitMovesCounter(EventData eData)
	{
		GameObject formForm = null;
		if (GameManager.Instance.GameFlow != null)
			formForm = GameManager.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
		if (formForm)
		{
			formForm.transform.Find("MovesCounter").GetComponent<MovesCounter>().StartInit(eData);
		}
		else
		{
			LeanTween.delayedCall(0.1f, () =>
			{
				TryInitMovesCounter(eData);
			});
		}
	}

	//---------------------------------------------------------------------
	public int GetExtraMoves(LevelType levelType)
	{
		if (levelType == LevelType.Normal)
		{
			if (GameManager.Instance.Settings.User.HorseType >= 0)
			{
				if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Healthy)
				{
					return MatchConsts.HORSE_HEALTHY_MOVES_BONUS;
				}
				else if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Normal)
				{
					return MatchConsts.HORSE_NORMAL_MOVES_BONUS;
				}
				else if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Malnourished)
				{
					return MatchConsts.HORSE_MALNOURISHED_MOVES_BONUS;
				}
				else
				{
					return MatchConsts.HORSE_DYING_MOVES_BONUS;
				}
			}
		}
		else if (levelType == LevelType.Cave)
		{
			int countOilCans = GameManager.Instance.Settings.User.GetItemsCount(GameData.ItemType.OilCan);
			if (countOilCans > 0)
			{
				return MatchConsts.OIL_CAN_MOVES_BONUS * countOilCans;
			}
		}
		return 0;
	}

	//---------------------------------------------------------------------
	public void QuickRestart()
	{
	}

	//---------------------------------------------------------------------
	public void MatchOnCheat()
	{
		// Asks the match strategy for swappable cells in the active rectangle and swaps the first
		// two when more than two come back.
		List<Cell> cellList = new List<Cell>();
		MatchCore.GetCanMatch(this, cellList, ActiveRect, false);
		if (cellList.Count > 2)
		{
			SwapCell(cellList[0], cellList[1]);
		}
	}

	//---------------------------------------------------------------------
	public void		UnInit()
	{
		EventManager.OnMatchSwapEvent						-= OnMatchEvent;
		EventManager.OnObstacleItemCollectedEvent			-= OnObstacleItemCollected;
		EventManager.OnObstacleItemUsedEvent				-= OnObstacleItemUsed;
		BoardState              = GameBoardState.GBS_Unloading;
		ResetActions();
		SetBoardValue(BoardValueType.BVT_UnloadLevel);
		foreach (var strategy in _strategiesList)
		{
		    strategy.OnUnInit();
		}
		for (int y = 0; y < BoardSize.y; ++y)
		{
			for (int x = 0; x < BoardSize.x; ++x)
			{
				MapData.TryUninitCell(x, y);
			}
		}
		_camera = null;
		_selectAction = null;
		_selCell = null;
		MatchCore = null;
		MapData = null;
		MouseState = null;
		JustSwapedCells.Clear();
		_strategiesList.Clear();
		GameObject.Destroy(EffectsContainer);
		EffectsContainer = null;
	}

	//---------------------------------------------------------------------
	public void   UpdateBoardStatistic(bool checkLevelTileOnly = false)
	{
		// Only normal levels track badges. levelTilesNum adds the uncleared level tiles of every
		// area: an area with 10 of 8 cleared plus one with 5 of 4 cleared gives 2 + 1 = 3.
		if (MatchBoardData.LevelType == LevelType.Normal)
		{
			BadgeStatistic bs = MatchBoardData.ActiveAreaData.BadgeStatistic;
			bs.CheckBadge();
			
			int levelTilesNum = 0;
			bool allBadgedFields = true;
			foreach (KeyValuePair<int, FieldAreaData> areaItem in MatchBoardData.AreaData)
			{
				if (areaItem.Value.BadgeStatistic.Badge == false)
					allBadgedFields = false;
				levelTilesNum += areaItem.Value.BadgeStatistic.TotalLevelTiles - areaItem.Value.BadgeStatistic.ClearedLevelTiles;
            }
			// The active area just earned its badge while other areas have not and moves remain:
			// show the board-cleared notice, then refresh the active area two seconds later. The
			// sound plays once per area.
			if (bs.Badge == true && !MatchCore.IsFieldContainsPortalGems(this) && allBadgedFields == false && MatchBoardData.MoveCount > 0)
            {
				EventData eData = new EventData("OnShowLevelTilesClearedNotify");
				eData.Data["Type"] = ClearedTilesNotification.NotifyType.BoardCleared;
				GameManager.Instance.EventManager.CallOnShowLevelTilesClearedNotify(eData);
				PreRefresh();
				AddParalelAction(new ExecuteAction(delegate()
				{
					Refresh(MatchBoardData.ActiveArea);
				}, 2.0f));
                if (MatchBoardData.ActiveAreaData.PlayedBoardClearedSound == false)
                {
                    MusicManager.playSound("board_cleared");
                    MatchBoardData.ActiveAreaData.PlayedBoardClearedSound = true;
                }
			}
			else if (bs.ContainsLevelTile() == false && checkLevelTileOnly == true && allBadgedFields == false && MatchBoardData.MoveCount > 0)
            {
				EventData eData = new EventData("OnShowLevelTilesClearedNotify");
				eData.Data["Type"] = ClearedTilesNotification.NotifyType.LevelTilesCleared;
				GameManager.Instance.EventManager.CallOnShowLevelTilesClearedNotify(eData);
                if (MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound == false)
                {
                    MusicManager.playSound("all_red_tiles_cleared");
					MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound = true;
				}
			}

			// Once three or fewer level tiles remain across all areas, every remaining level tile
			// gets a particle spawner; AddedLastLevelTilesHint keeps this to once per level.
			if (checkLevelTileOnly && levelTilesNum <= 3
				&& MatchBoardData.LevelType == LevelType.Normal && MatchBoardData.AddedLastLevelTilesHint == false)
            {
				MatchBoardData.AddedLastLevelTilesHint = true;
				for (int i = 0; i < BoardSize.x; i++)
				{
					for (int j = 0; j < BoardSize.y; j++)
					{
						Cell cell = GetCell(i, j);
						if (cell.TileType == TileType.TT_LevelTile)
						{
							LastLevelTilesParticleSpawner system = cell.TileGameObject.AddComponent<LastLevelTilesParticleSpawner>();
							system.Init(this);
						}
					}
				}
			}
		}
	}

	//---------------------------------------------------------------------
	public Vector4 GetRectForArea(int areaIndex)
	{
		FieldAreaData fieldData = MatchBoardData.AreaData[areaIndex];
		Vector4 activeRect = new Vector4(
			fieldData.Center.x - MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
			fieldData.Center.y - MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender,
			fieldData.Center.x + MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
			fieldData.Center.y + MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender);
		return activeRect;
	}

	//---------------------------------------------------------------------
	public void RecalcActiveArea()
	{
		ActiveRect = GetRectForArea(MatchBoardData.ActiveArea);
	}

	//---------------------------------------------------------------------
	public void MoveCameraToArea(int area, bool animated = true, float moveTime = 1f)
	{
		// Also switches the active area and remembers the previous one, so every camera move to an
		// area changes which area the board updates.
		Vector3 offset = Vector3.zero;
		FieldAreaData areaData = MatchBoardData.AreaData[area];
		MatchBoardData.PrevArea = MatchBoardData.ActiveArea;
		MatchBoardData.ActiveArea = area;
		RecalcActiveArea();
        if (MatchBoardData.LevelType != LevelType.Cave)
		{
			// An area with an even row count has no middle row, so the camera is moved down half a
			// cell: top row 2 and bottom row 9 give 9 + 1 - 2 = 8 rows. Dividing by 100 turns
			// pixel sizes into world units.
			if ((areaData.BoundRectRB.y + 1 - areaData.BoundRectTL.y) % 2 == 0)
			{
				offset.y = -MatchConsts.HALF_CELL_SIZE.y / 100f;
			}
		}

		if (MatchBoardData.LevelType != LevelType.Normal)
		{
			offset.x += MatchConsts.HALF_CELL_SIZE.x / 100f;
		}
		MoveCameraToPos(areaData.Center, animated, offset, moveTime);
	}

	//---------------------------------------------------------------------
	public void MoveCameraToPos(BoardPos pos, bool animated = true, Vector3 offset = new Vector3(), float moveTime = 1f)
	{
		// Targets the world position of the cell at pos plus the offset, rounded to two decimals,
		// for example 1.2345 gives 123.45, which rounds to 123 and then back to 1.23. Z is fixed
		// at -5.
		Cell cell = MapData.GetCell(pos);
		Vector3 deltaCamera = cell.transform.position + offset;
		deltaCamera.x = Mathf.Round(deltaCamera.x * 100f) / 100f;
		deltaCamera.y = Mathf.Round(deltaCamera.y * 100f) / 100f;
		deltaCamera.z = -5;

		if (animated)
		{
			// Any running tween on the camera is cancelled first, so a new move replaces an
			// unfinished one. Strategies are told about the move either way, with the animated
			// flag passed as the id.
			LeanTween.cancel(_camera.gameObject);
			LeanTween.move(_camera.gameObject, deltaCamera, moveTime)
				.setEase(LeanTweenType.easeInOutSine)
				.setOnComplete(CameraMovedToBoard);
		}
		else
		{
			_camera.transform.position = deltaCamera;
			CameraMovedToBoard();
		}
		SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
	}

	//---------------------------------------------------------------------
	void	CameraMovedToBoard()
	{
	}

	//---------------------------------------------------------------------
	public void GoToNextArea()
	{
		// Cycles through areas: with 3 areas and area 2 active, 3 is not a valid index, so the
		// camera wraps to area 0.
		int nextArea = MatchBoardData.ActiveArea + 1;
		if (nextArea >= MatchBoardData.AreaData.Count)
		{
			nextArea = 0;
		}
		MoveCameraToArea(nextArea);
	}

	//---------------------------------------------------------------------
	public bool SwapCell(Cell cell1, Cell cell2)
	{
		// Swaps are refused while any pause is active, and in non-challenge levels when no moves
		// remain. Once a swap action is queued the method returns true, even for a swap that makes
		// no match.
		if (PauseType != BoardPauseType.BPT_None)
			return false;

		bool canSwap = MatchCore.CanSwap(this, cell1, cell2);
		if (canSwap)
		{
			if (MatchBoardData.MoveCount > 0 || MatchBoardData.LevelType == LevelType.Challenge)
			{
				bool isMatch = false;
				_lastSelCel = cell1.BoardPos;
				// Chip types are swapped, tested for matches and swapped back, so the board is
				// unchanged and only the queued CCellSwapAction changes it visibly.
				int tChipType = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = tChipType;
				List<Cell> aDellCell = new List<Cell>();
				MatchCore.GetMachedCells(this, aDellCell, true);
				tChipType = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = tChipType;
				if (aDellCell.Exists(delegate (Cell c){ return c.GetUniqueId() == cell1.GetUniqueId(); })
					|| aDellCell.Exists(delegate (Cell c) { return c.GetUniqueId() == cell2.GetUniqueId(); }))
					isMatch = true;
				
				// A glowing chip always counts as a real move, even without a match, and is
				// recorded in JustSwapedCells.
				bool isBomb = cell1.IsGlowingChip() || cell2.IsGlowingChip();
				if (isBomb)
				{
					if (cell1.IsGlowingChip())
					{
						JustSwapedCells.Add(cell1);
					}
					if (cell2.IsGlowingChip())
					{
						JustSwapedCells.Add(cell2);
					}
				}

				ZAction act = null;
				// A swap with no match involving either cell and no glowing chip gets the action
				// flag set to true and costs no move. Otherwise a move is spent, MatchHandled is
				// reset, and each swapped cell that is part of the match is recorded.
				if ((aDellCell.Count == 0 || !isMatch) && !isBomb)
				{
					act = new CCellSwapAction(this, cell1, cell2, true, true);
				}
				else
				{
					MatchHandled = false;
					UseMove();
					act = new CCellSwapAction(this, cell1, cell2, false, true);
					if (aDellCell.Contains(cell1))
					{
						JustSwapedCells.Add(cell1);
					}
					if (aDellCell.Contains(cell2))
					{
						JustSwapedCells.Add(cell2);
					}
				}
				AddParalelAction(act);
				_selCell = null;
				if (_selectAction != null)
				{
					_selectAction.SetComplete();
					_selectAction = null;
				}
				return true;
			}
		}

		return false;
	}

	//---------------------------------------------------------------------
	public void	UseMove()
	{
		if (MatchBoardData.LevelType != LevelType.Challenge)
		{
			MatchBoardData.MoveCount--;
            GameManager.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
		}
		MatchBoardData.MovesUsed++;
	}
	
	//---------------------------------------------------------------------
	public void			ResetCascadeCounter() {
		_cascadeCounter = 0;
	}	

	//---------------------------------------------------------------------
	public void    OnMatch(RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		foreach (var strategy in _strategiesList)
		{
			strategy.OnMatch(this, type, lastCell, aDellCell);
		}	
		_cascadeCounter++;

		MusicManager.playSound("match_create_" + Mathf.Min(_cascadeCounter, 8).ToString());
	}

	//---------------------------------------------------------------------
	public void FinishLevel(BoardValueType finishCommand)
	{
		MouseState.MouseDown(Vector2.zero, 1);

		{
			EventData eData = new EventData("OnFreePowerUpClickedEvent");
			eData.Data["FinishLevel"] = true;
			GameManager.Instance.EventManager.CallOnFreePowerUpClickedEvent(eData);
		}
		if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
		{
			EventData eData = new EventData("OnShowGoalAchievedPopup");
			eData.Data["HideButton"] = true;
			GameManager.Instance.EventManager.CallOnShowGoalAchievedPopup(eData);
		}
		_finishBoardCommand = finishCommand;
		bool isBombs = MatchCore.IsFieldContainsBombsOrAmphoras(this);
		if (BoardState == GameBoardState.GBS_BlowingAllBeforeFinish && isBombs == false)
		{
			PauseType = BoardPauseType.BPT_Input;
			// Only a full clear becomes a win, and the finish notice reaches strategies 0.7
			// seconds later. Input stays paused for any other command.
			if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
			{
				BoardState = GameBoardState.GBS_Win;
				GameManager.Instance.Player.LastLevelWinTrigger = true;
				AddParalelAction(new ExecuteAction(delegate()
				{
					SetBoardValue(finishCommand);
				}, 0.7f));
			}
		}
		else
		{
			BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
			GameManager.Instance.Player.LastLevelWinTrigger = true;
			PauseType = BoardPauseType.BPT_Input;
			if (isBombs)
			{
				MatchCore.BlowAllBombsBeforeFinish(this);
			}
			else
			{
				FinishLevel(_finishBoardCommand);
			}
		}
	}

	/// <summary>
	/// Normal levels regenerate only the active rectangle, with the right and bottom edges
	/// excluded; other level types regenerate the whole board.
	/// </summary>
	private void   ReshuffleChips()
	{
		if (MatchBoardData.LevelType == LevelType.Normal)
		{
			for(int i=(int)ActiveRect.x; i<ActiveRect.z; i++)
				for (int j = (int)ActiveRect.y; j < ActiveRect.w; j++)
				{
					GenerateNewChipForReshuffle(i, j);
				}
		}
		else
		{
			for (int j = 0; j < BoardSize.y; j++)
			{
				for (int i = 0; i < BoardSize.x; i++)
				{
					GenerateNewChipForReshuffle(i, j);
				}
			}
		}	
	}
	
	/// <summary>
	/// Regenerates chips and repeats while GetCanMatch returns fewer than two cells, for at most
	/// five rounds. Then it queues a new chip animation for each eligible cell in the active
	/// rectangle and lifts any pause.
	/// </summary>
	public void     Reshuffle()
	{
		bool hasMatch = false;
		int countReshuffle = 0;
		do
		{
			ReshuffleChips();
			List<Cell> cellList = new List<Cell>();
			// Copy of ActiveRect passed to the strategy, so the strategy works on a separate
			// Vector4 rather than the field itself.
			var rect = new Vector4();
			rect.x = ActiveRect.x;
			rect.y = ActiveRect.y;
			rect.w = ActiveRect.w;
			rect.z = ActiveRect.z;
			
			MatchCore.GetCanMatch(this, cellList, rect, false);

			hasMatch = cellList.Count < 2;
				
			countReshuffle++;
		}while(hasMatch && countReshuffle<5);
		
		for (int j = (int)ActiveRect.y; j < ActiveRect.w; j++)
		{
			for (int i = (int)ActiveRect.x; i<ActiveRect.z; i++)
			{
				Cell cell = GetCell(i, j);
				if (cell != null && cell.IsChip() && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle) && cell.IsGem() == false && cell.ChipGameObject != null)
				{
					AddParalelAction(new NewCellAction(this, cell.ChipType, cell, MatchConsts.NewCellOffset.y, false));
				}
			}
		}
		PauseType = BoardPauseType.BPT_None;
	}
	
    /// <summary>
    /// Only plain or obstacle cells holding a non-gem chip with a live chip object get a new chip
    /// id.
    /// </summary>
    private void GenerateNewChipForReshuffle(int col, int row)
	{
		Cell cell = GetCell(col, row);
		if (cell != null && cell.IsChip() && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle) && cell.IsGem() == false && cell.ChipGameObject != null)
		{
			cell.ChipType = MatchCore.GetNextChipId(this, col, row, cell.AreaIndex);
			cell.UpdateChipObject();
		}
	}
	//---------------------------------------------------------------------
	public void Refresh(int areaBoard)
	{
		int prevArea = MatchBoardData.ActiveArea;
		bool resetRefreshType = areaBoard == prevArea;
		MatchBoardData.ActiveArea = areaBoard;
		RecalcActiveArea();
		List<Cell> aDellCell = new List<Cell>();
		if (MatchCore != null)
		{
			MatchCore.CheckBoard(this, aDellCell);
		}
		// Found matches go to OnMatch. A human-caused refresh also sets MatchHandled.
		if (aDellCell.Count > 0)
		{
			OnMatch(RefreshType, _lastSelCel, aDellCell);
            if (RefreshType == RefreshType.RT_Humman)
            {
                MatchHandled = true;
            }
        }
		else if (FallCellAction.FallCount == 0 && resetRefreshType)
		{
			bool isBadgedBefore = MatchBoardData.BadgeStatistic.Badge;
			MatchBoardData.CheckBadge();
			if (BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
			{
				if (MatchCore.IsFieldContainsBombsOrAmphoras(this) == false)
				{
					FinishLevel(_finishBoardCommand);
				}
				else
				{
					MatchCore.BlowAllBombsBeforeFinish(this);
				}
			}
			else if (MatchBoardData.BadgeStatistic.Badge && !isBadgedBefore)
			{
				if (MatchBoardData.LevelType == LevelType.Normal)
				{
					FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
				}
			}
			else if (MatchBoardData.BadgeStatistic.ClearedLevelTiles >= MatchBoardData.BadgeStatistic.TotalLevelTiles
				&& BoardState == GameBoardState.GBS_Default
				&& MatchBoardData.LevelType == LevelType.Normal)
            {
				if (MatchBoardData.LevelType == LevelType.Normal)
				{
                    BoardState = GameBoardState.GBS_LevelTilesCleared;
					if (MatchBoardData.MoveCount > 0)
						SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
				}
			}
			else if (_cascadeCounter > 0)
			{
				SetBoardValue(BoardValueType.BVT_CascadesFinished);
				// Out of moves ends the level only when input is not paused. In the default state
				// it is a failure, announced after 0.7 seconds; once the level tiles are cleared,
				// it is a win instead.
				if (MatchBoardData.MoveCount <= 0 && MatchBoardData.LevelType != LevelType.Challenge)
				{
					if (BoardState == GameBoardState.GBS_Default || BoardState == GameBoardState.GBS_LevelTilesCleared)
					{
						if (PauseType == BoardPauseType.BPT_None)
						{
							if (BoardState == GameBoardState.GBS_Default)
							{
								MouseState.MouseDown(Vector2.zero, 1);
								{
									EventData eData = new EventData("OnFreePowerUpClickedEvent");
									eData.Data["FinishLevel"] = true;
									GameManager.Instance.EventManager.CallOnFreePowerUpClickedEvent(eData);
								}
								MusicManager.playSound("ran_out_of_moves");
								BoardState = GameBoardState.GBS_Failed;
								AddParalelAction(new ExecuteAction(delegate()
								{
									SetBoardValue(BoardValueType.BVT_OutOfMoves);
								}, 0.7f));
							}
							else if (BoardState == GameBoardState.GBS_LevelTilesCleared)
							{
								FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
							}
						}
					}
				}
				// The cascade count resets only here, after the board settles following at least
				// one match.
				_cascadeCounter = 0;
			}
			
			//---------- Challange check cleard field
			if (MatchBoardData.LevelType == LevelType.Challenge)
			{
				// A challenge level is won when no chip remains inside the active rectangle; the
				// inner loop condition stops the scan at the first chip found.
				bool isClear = true;
				for (int i = (int)ActiveRect.x; i < ActiveRect.z && isClear; i++)
				{
					for (int j = (int)ActiveRect.y; j < ActiveRect.w && isClear; j++)
					{
						var c = GetCell(i, j);
						if (c != null && c.IsChip())
						{
							isClear = false;
						}
					}
				}
				if (isClear)
				{
					PauseType = BoardPauseType.BPT_Input;
					BoardState = GameBoardState.GBS_Win;
					AddParalelAction(new ExecuteAction(delegate ()
					{
						SetBoardValue(BoardValueType.BVT_AllChipsCleared);
					}, 1.0f));
				}
			}
		}
		if (resetRefreshType)
		{
			RefreshType = RefreshType.RT_None;
			_prevFallCount = FallCellAction.FallCount;
		}
		
		MatchBoardData.ActiveArea = prevArea;
		RecalcActiveArea();
	}

	/// <summary>
	/// When the badge has just been earned, it is set back to false and the win trigger is set, so
	/// that the badge can count as newly earned again when a later Refresh runs its own CheckBadge
	/// comparison.
	/// </summary>
	public void PreRefresh()
	{
		bool isBadgedBefore = MatchBoardData.BadgeStatistic.Badge;
		MatchBoardData.CheckBadge();
		if (MatchBoardData.BadgeStatistic.Badge && !isBadgedBefore)
		{
			MatchBoardData.BadgeStatistic.Badge = false;
			GameManager.Instance.Player.LastLevelWinTrigger = true;
		}
	}
	
	//---------------------------------------------------------------------
	public void    Update(float dt)
	{
 		// Hover handling: when the cell under the mouse changes, the old cell gets a leave notice
 		// and the new one an enter notice, or position (-1, -1) when the mouse is off the board.
 		// Hover actions are queued only for unlocked, enabled chips that are not ice or chain, and
 		// only while the button is up.
 		Cell newCell = GetCellOnPoint(MousePos);
		if (newCell != CellOnMouse)
		{
			if (CellOnMouse != null && CellOnMouse != newCell)
			{
				SetBoardValue(BoardValueType.BVT_OnCellMouseLeave, 0, 0, CellOnMouse.BoardPos);
				if (!CellOnMouse.Locked && CellOnMouse.Enabled && CellOnMouse.IsChip()
					&& !CellOnMouse.IsIce() && !CellOnMouse.IsChain()
					&& MousePressed == false)
				{
					if (CellOnMouse.MouseOverAction != null)
					{
						CellOnMouse.MouseOverAction.SetComplete();
					}
					AddParalelAction(new MouseLeaveCellAction(CellOnMouse));
				}
			}
			CellOnMouse = newCell;
			if (newCell != null)
			{
				if (!newCell.Locked && newCell.Enabled && newCell.IsChip()
					&& !newCell.IsIce() && !newCell.IsChain()
					&& MousePressed == false)
				{
					if (newCell.MouseOverAction != null)
					{
						newCell.MouseOverAction.SetComplete();
					}
					if (MousePressed == false)
					{
						AddParalelAction(new MouseEnterCellAction(newCell)); 
					}
				}
				SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0, newCell.BoardPos);
			}
			else
			{
				SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0, new BoardPos(-1, -1));
			}
		}

		// A strategy pause freezes refreshes, match logic, strategies and cell animations; an
		// action pause freezes only the queued actions.
		if (PauseType != BoardPauseType.BPT_Strategys)
		{
			int activeBoard = MatchBoardData.ActiveArea;
			// While chips are falling, the active area is refreshed every frame even if it was not
			// scheduled.
			if (!_refreshBoardSchedule.Contains(activeBoard) && FallCellAction.FallCount > 0) {
				Refresh(activeBoard);
			}
			foreach (int areaIndex in _refreshBoardSchedule) {
				Refresh(areaIndex);
			}
			_refreshBoardSchedule.Clear();
			
			if (MatchCore != null)
			{
				MatchCore.Update(this, dt);
			}
			
                foreach (var strategy in _strategiesList) {
                    strategy.Update (this, dt);
                }
			
			// The animation pass uses inclusive bounds and starts one row above the active
			// rectangle.
			for (int i = (int)ActiveRect.x; i <= ActiveRect.z; i++)
			{
				for (int j = (int)ActiveRect.y-1; j <= ActiveRect.w; j++)
				{
					Cell cell = GetCell(i, j);
					if(cell != null)
						cell.UpdateAnimations (dt);
				}
			}
		}
		
		if (PauseType != BoardPauseType.BPT_Actions)
		{
            UpdateActions(dt);
            PowerUpWorker.UpdateActions(dt);
		}
	}
    public bool IsCellInActiveRect(Cell cell)
    {
        // Inclusive on all four edges of ActiveRect.
        var pos = cell.BoardPos;
        return (pos.x >= ActiveRect.x && pos.x <= ActiveRect.z && pos.y >= ActiveRect.y && pos.y <= ActiveRect.w);
    }
	//---------------------------------------------------------------------
	public void		AddBoardStrategy(IBoardStrategy strategy)
	{
		_strategiesList.Add(strategy);
	}
	//---------------------------------------------------------------------
	public Vector3	ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
	{
        // Viewport coordinates (0 to 1) are scaled to the canvas size and shifted by its pivot.
        // With a canvas 1080 wide and pivot 0.5, viewport x 0.5 becomes 540 - 540 = 0, so the
        // screen center maps to 0.
        Vector3 viewportPosition = _camera.WorldToViewportPoint(localPos);
        RectTransform canvasRect = _canvas.GetComponent<RectTransform>();
		
        viewportPosition.x *= canvasRect.sizeDelta.x;
        viewportPosition.y *= canvasRect.sizeDelta.y;

        viewportPosition.x -= canvasRect.sizeDelta.x * canvasRect.pivot.x;
        viewportPosition.y -= canvasRect.sizeDelta.y * canvasRect.pivot.y;

		return viewportPosition;
	}

	//---------------------------------------------------------------------
    public Vector3	GetBoardPos()
	{
        if(_camera != null)
        {
            // Scales the camera position by 100, the same factor that GetCellOnPoint uses to turn
            // world units into pixels.
            return _camera.transform.position * 100f;
        }
        return Vector3.zero;
	}
	//---------------------------------------------------------------------
	public int		GetRandomChipForCell(Cell cell)
	{
		return MatchCore.GetNextChipId(this, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
	}

	//---------------------------------------------------------------------
	public int		GetCellId(int x, int y)
	{
		var cell = GetCell(x, y);
		if (cell && cell.IsChip())
		    return cell.ChipType;
		return -1;
	}
	
	//---------------------------------------------------------------------
	public Cell	GetCell(int x, int y) 
	{
		return MapData.GetCell(x, y);
	}
	
	//---------------------------------------------------------------------
	public Cell	GetCell(BoardPos pos) 
	{
		return MapData.GetCell(pos);
	}
	
	//-------------------------------------------------------------------
	public Cell	GetCellOnPoint(Vector2 pos)
	{
		// World units times 100 give pixels. A half cell is added to x and subtracted from y after
		// the y flip, so cell centers map to the middle of a cell and rows grow downward. Dividing
		// by the cell size and casting to int truncates toward zero to get the column and row.
		Vector3 v3Pos = _camera.ScreenToWorldPoint(pos) * 100f;
        v3Pos.x += MatchConsts.HALF_CELL_SIZE.x;
        v3Pos.y *= -1;
        v3Pos.y -= MatchConsts.HALF_CELL_SIZE.y;
		v3Pos.x /= MatchConsts.CELL_SIZE.x;
		v3Pos.y /= MatchConsts.CELL_SIZE.y;
		return GetCell((int)v3Pos.x, (int)v3Pos.y);
	}
	
	//---------------------------------------------------------------------
	public Cell		GetSelectCell()
	{
		return _selCell;
	}

	//---------------------------------------------------------------------
	public void		SetMustRefresh(int boardArea = -1, RefreshType type = RefreshType.RT_Normal)
	{
		// -1 means the active area. A pending human refresh type is never downgraded by later
		// calls; it stays until Refresh resets it.
		if (boardArea == -1) {
			boardArea = MatchBoardData.ActiveArea;
		}
		if (RefreshType != RefreshType.RT_Humman)
		{
			RefreshType = type;
		}
		_refreshBoardSchedule.Add(boardArea);
	}

	//---------------------------------------------------------------------
	public void			SetBoardValue(BoardValueType type)
	{
		SetBoardValue(type, 0, 0, BoardPos.Zero);
	}

	//---------------------------------------------------------------------
	public void			SetBoardValue(BoardValueType type, int id, float value, BoardPos boardPos)
	{
		foreach (var strategy in _strategiesList)
		{
			strategy.OnSetValue(this, type, id, value, boardPos);
		}
	}

	//--------------------------------------------------------------------
	public bool		SetSelectCell(Cell cell)
	{
		// While paused, neither the selection nor its highlight changes. A cell that CanSelect
		// rejects clears the selection and its highlight. An accepted null clears the highlight
		// and returns true.
		if (PauseType != BoardPauseType.BPT_None)
			return false;

		if (MatchCore != null && MatchCore.CanSelect(this, cell) == true)
		{
			_selCell = cell;
			if (_selectAction != null)
			{
				_selectAction.SetComplete();
				_selectAction = null;
			}
			if (_selCell)
			{
				_selectAction = new DefaultSelectCellAction(_selCell);
				AddParalelAction(_selectAction);
			}
			return true;
		}
		else
			_selCell = null;
		if (_selectAction != null)
		{
			_selectAction.SetComplete();
			_selectAction = null;
		}
		return false;
	}

	//---------------------------------------------------------------------
	public void SaveCurrentLevel()
    {
        // Records which level is saved and gives it fresh data, which strategies then fill when
        // they receive BVT_SaveLevel.
        GameManager.Instance.Settings.User.SavedLevel = GameManager.Instance.Settings.User.CurrentLevelNumber;
        GameManager.Instance.Settings.User.SavedLevelData = new SavedLevelData();
        SetBoardValue(BoardValueType.BVT_SaveLevel);
    }

	//---------------------------------------------------------------------
	public void		ShowHintForTutor8( int show )
	{
		if( show==1 )
			ShowHintForTutor8();
		else
			HideHintForTutor8();
	}

	//---------------------------------------------------------------------
	void		ShowHintForTutor8()
	{
		// The effect is given a fixed name so that HideHintForTutor8 can find it under the same
		// cell and destroy it.
		var cell = GetCell(12, 16);
		var eBoard = MatchAnimFabrik.InstantiateBoardEffect(this, "BaseTile_tutor_8_outlinr", cell.gameObject);
		eBoard.name = "tutor_8_effect";
	}

	//---------------------------------------------------------------------
	void	HideHintForTutor8()
	{
		var cell = GetCell(12, 16);
		var e = cell.transform.Find("tutor_8_effect");
		if( e!=null )
			GameObject.Destroy(e.gameObject);
	}

	
	//---------------------------------------------------------------------
	public void		TryStartTutor37Sequence()
    {
        // One of the two triggers that start counting matches. Whichever of this call and the
        // first collected obstacle item comes second moves the counter to 0 and subscribes
        // OnMatchEvent.
        if (_movesCounter_37 == -3)
            _movesCounter_37 = -2;
        else if (_movesCounter_37 == -1)
        {
            _movesCounter_37 = 0;
            EventManager.OnMatchSwapEvent		+= OnMatchEvent;
        }
    }

	
	private void	OnObstacleItemCollected(EventData e)
	{
		// Unsubscribes itself, so only the first collected item counts.
		EventManager.OnObstacleItemCollectedEvent	-= OnObstacleItemCollected;
		if (_movesCounter_37 == -3)
			_movesCounter_37 = -1;
		else if (_movesCounter_37 == -2)
		{
			_movesCounter_37 = 0;
			EventManager.OnMatchSwapEvent			+= OnMatchEvent;
		}
	}
	
	private void	OnObstacleItemUsed(EventData e)
	{
		// With the hint showing (-4), using an item closes it, hides the arrow and ends the
		// sequence, but the handlers stay subscribed. In every other state, the tutorial is marked
		// as shown and all three handlers are removed.
		if (_movesCounter_37 == -4)
		{
			var eDataClose = new EventData("OnNeedTutor37Event");
			eDataClose.Data["close"] = true;
			GameManager.Instance.EventManager.CallOnNeedTutor37Event(eDataClose);
			_movesCounter_37 = -5;
			HideArrowAtTutor37();
			return;
		}

		GameManager.Instance.Settings.User.SetTutorialShowed("37");
		_movesCounter_37						= -5;
		EventManager.OnObstacleItemCollectedEvent	-= OnObstacleItemCollected;
		EventManager.OnObstacleItemUsedEvent		-= OnObstacleItemUsed;
		EventManager.OnMatchSwapEvent				-= OnMatchEvent;
	}

	private void	OnMatchEvent(EventData e)
	{
		// Counts matches only in states 0 or higher; the fifth match sets state -4 and stops
		// listening. When the user has tutorials turned off, the tutorial is marked as shown
		// instead of being displayed.
		if (_movesCounter_37 >= 0)
		{
			_movesCounter_37++;
			if (_movesCounter_37 == 5)
			{
				_movesCounter_37						= -4;
				EventManager.OnMatchSwapEvent			-= OnMatchEvent;

				if (!GameManager.Instance.Settings.User.Tutorials)
                {
					// do not show tutorial, just mark as showed
					_movesCounter_37					= -5;
					GameManager.Instance.Settings.User.SetTutorialShowed("37");
					return;
                }

				var eDataOpen = new EventData("OnNeedTutor37Event");
				GameManager.Instance.EventManager.CallOnNeedTutor37Event(eDataOpen);

				ShowArrowForTutor37();
			}
		}
	}



	
	private void ShowArrowForTutor37()
	{
		// The arrow is created and placed once and then reused. Each show puts its "TID" child at
		// the world origin.
		if (_arrow_tutor_37 == null)
		{
			_arrow_tutor_37	= Tutor.CreateArrowTutor37();
			_arrow_tutor_37.transform.localPosition		= new Vector3(384, 240, 0);
		}
		
		_arrow_tutor_37.ShowArrow();

		Transform target		= _arrow_tutor_37.transform.Find("TID");
		target.position			= Vector3.zero;
	}

	private void HideArrowAtTutor37()
	{
		if (_arrow_tutor_37 != null)
		{
			_arrow_tutor_37.HideArrow();
		}
	}

	public bool	IsTutor37()
	{
		// True only while the hint is showing, that is, between the fifth counted match and the
		// next item use.
		return _movesCounter_37 == -4;
	}

}
