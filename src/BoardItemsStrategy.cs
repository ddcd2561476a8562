/*
 * Hides collectible items under board cells when a level starts, and hands them to the player when
 * those cells are cleared. OnInit first places fixed items taken from "putitem" properties on map
 * layers. It then sorts the remaining free cells into ground, silver chest, gold chest, rock and
 * crate pools, fills each pool through GenerateItemsForCells while steering picks toward the items
 * the settings list as needed, and finally rerolls artefacts. Later, OnSetValue starts the
 * CollectItem coroutine on a cleared cell; it may swap the item, grants it, plays an animation and
 * then routes it through StartFlyItemToPanel. OnInit must run before OnSetValue, because it sets
 * _board, _levelAlreadyPlayed and the artefact replacement list that collection reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using UnityEngine;
using X_UniTMX;

public class BoardItemsStrategy : IBoardStrategy
{
	public const float MINIMUM_HEIGHT_TO_FLY_ITEM = 140.0f;

	/// <summary>
	/// Batches built from map layer properties in OnInit; each one is processed there and the list
	/// is emptied before OnInit goes on.
	/// </summary>
	private List<ItemPlacingBatchData> _placingJobs;

	private MatchBoard _board;

	// were are insta-booster for this level. Only one on the board
	private GameData.ItemType _instaForThisLevel;

	/// <summary>
	/// Set in OnInit when the level's map point state is 2 or more. On such replays ground and
	/// crate items are cut, rock items may become resource pots, random rock artefacts stop and
	/// resource pot amounts are halved.
	/// </summary>
	private bool _levelAlreadyPlayed;

	// list of items which could be changed by artefact
	private List<GameData.ItemType> _itemToChangeArtefactInGTC;

	public BoardItemsStrategy()
	{
		_itemToChangeArtefactInGTC = new List<GameData.ItemType>();
		_placingJobs = new List<ItemPlacingBatchData>();
		_levelAlreadyPlayed = false;
	}

	public void OnUnInit()
	{

	}

	/// <summary>
	/// Searches the player's chest data for an entry whose Pos equals this cell's position. When
	/// nothing matches it falls back to silver, so a chest start cell without data counts as a
	/// silver chest.
	/// </summary>
	private TreasureChestType GetTreasureChestTypeByCell(Cell cell)
	{
		foreach (TreasureChest tc in Singleton<GameManager>.Instance.Player.MatchBoardData.TreasureChestsData)
		{
			if (tc.Pos == cell.BoardPos)
			{
				return tc.Type;
			}
		}

		return TreasureChestType.TCT_ItemSilver;
	}

	/// <summary>
	/// Gives every cell one item and returns the filled cells. Candidates are the source minus
	/// other insta-chargers, ordered by how many the player owns (fewest first). Needed items are
	/// then pulled to the front, one unit per item per call and at most one per cell. The candidate
	/// list must hold at least as many entries as there are cells. Each type may appear only once
	/// after filtering, because Dictionary.Add throws on a repeated key.
	/// </summary>
	private List<Cell> GenerateItemsForCells(List<GameData.ItemType> itemsSource, List<Cell> cells, Dictionary<GameData.ItemType, int> itemsNeededDict)
	{
		List<Cell> filledCells = new List<Cell>();
		int cellsLeft = cells.Count;

		if (cellsLeft > 0)
		{
			List<GameData.ItemType> list = new List<GameData.ItemType>();
			list.AddRange(itemsSource);
			foreach (GameData.ItemType itemType in itemsSource)
			{
				// Only the level's chosen insta-charger survives the filter; after it has been
				// placed, _instaForThisLevel is None and every insta-charger is dropped.
				if (GameData.IsItemInstaCharger(itemType) && itemType != _instaForThisLevel)
				{
					list.Remove(itemType);
				}
			}
			// OrderBy is a stable sort, so shuffling first leaves items with equal owned counts in
			// random order.
			SharpTools.Shuffle<GameData.ItemType>(list);

			Dictionary<GameData.ItemType, int> dictionary = new Dictionary<GameData.ItemType, int>();

			foreach (GameData.ItemType key in list)
			{
				dictionary.Add(key, Singleton<GameManager>.Instance.Player.GetItemsCount(key));
			}

			list.Clear();

			// check for player item count
			// pre-sort to make 'randomness' in similar counts
			foreach (KeyValuePair<GameData.ItemType, int> keyValuePair in dictionary.OrderBy<KeyValuePair<GameData.ItemType, int>, int>(key => key.Value))
			{
				list.Add(keyValuePair.Key);
			}

			List<GameData.ItemType> resultList = new List<GameData.ItemType>();

			// order needed items by the amount still needed
			foreach (KeyValuePair<GameData.ItemType, int> keyValuePair in itemsNeededDict.OrderByDescending<KeyValuePair<GameData.ItemType, int>, int>(key => key.Value))
			{
				resultList.Add(keyValuePair.Key);
			}

			// set chance of getting needed item by quest
			int chance = 85;
			// On the first two levels a needed item is always promoted; from level 3 on the chance
			// is 85%.
			if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber < 3)
			{
				chance = 100;
			}

			// compare to items by player quantity. if the list contains the item and quest need the item, then get this item
			foreach (GameData.ItemType itemType in resultList)
			{
				for (int j = 0; j < list.Count; ++j)
				{
					if (list[j] == itemType)
					{
						// Stops promoting once every cell already has a needed item reserved, so
						// the needed counts are not lowered for items that get no cell.
						if (itemsNeededDict[itemType] > 0 && MatchHelperTools.GetChance(chance) && cellsLeft > 0)
						{
							GameData.ItemType itemType2 = list[j];
							list.RemoveAt(j);
							list.Insert(0, itemType2);
							itemsNeededDict[itemType]--;
							cellsLeft--;
						}

						// Only the first match in the candidate list is considered, whether or not
						// the roll succeeds.
						break;
					}
				}
			}

			foreach (Cell cell in cells)
			{
				cell.HiddenItem = list[0];

				// Clearing the level's insta-charger here makes later calls filter out all
				// insta-chargers.
				if (GameData.IsItemInstaCharger(cell.HiddenItem))
				{
					_instaForThisLevel = GameData.ItemType.None;
				}

				list.RemoveAt(0);
				filledCells.Add(cell);
			}
		}

		return filledCells;
	}

	/// <summary>
	/// Returns a shuffled copy of the source with floor(artefactCount * percent) artefacts removed,
	/// chosen in the shuffled order. Example: 5 artefacts at 0.8 gives 4 removed and 1 kept; at 1.0
	/// all are removed.
	/// </summary>
	private List<GameData.ItemType> RemoveArtefactsFromList(List<GameData.ItemType> sourceList, float percent)
	{
		List<GameData.ItemType> resultList = new List<GameData.ItemType>();
		resultList.AddRange(sourceList);

		List<GameData.ItemType> artefactsList = new List<GameData.ItemType>();
		SharpTools.Shuffle<GameData.ItemType>(resultList);

		foreach (GameData.ItemType itemType in resultList)
		{
			if (GameData.IsItemArtefact(itemType))
			{
				artefactsList.Add(itemType);
			}
		}

		int removeCount = (int)(artefactsList.Count * percent);

		for (int j = 0; j < removeCount; ++j)
		{
			resultList.Remove(artefactsList[j]);
		}

		return resultList;
	}

	/// <summary>
	/// Placement runs in this order: fixed layer items, silver chests, gold chests, rocks, ground
	/// (normal levels only), crates, then the artefact reroll. Each step only considers cells whose
	/// HiddenItem is still None, and all pools share one needed-items dictionary that each call
	/// lowers.
	/// </summary>
	public void OnInit(MatchBoard board)
	{
		_board = board;
		_instaForThisLevel = MatchHelperTools.GetRandomInstaCharger();
		// The random insta-charger is drawn first and then discarded up to level 4.
		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber <= 4)
		{
			// no insta before level 5
			_instaForThisLevel = GameData.ItemType.None;
		}

		List<Cell> chestAndRockCells = new List<Cell>();
		bool artefactAllowed = true;

		artefactAllowed = !Singleton<GameManager>.Instance.Player.IsAllArtifactsCollected();

		MapPointData data = null;
		// Map point data is keyed by the level number as a string.
		if (Singleton<GameManager>.Instance.Player.MapPointsData.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), out data))
		{
			if (data.State >= 2)
			{
				_levelAlreadyPlayed = true;
			}
		}

		int putItemCount = 0;

		foreach (Layer layer in board.MapData.Layers)
		{
			if (layer.Properties != null)
			{
				if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New" || layer.NameWithoutIndex == "HiddenArea")
				{
					List<string> list = new List<string>();
					foreach (Property property in layer.Properties)
					{
						// Every property whose name starts with "putitem" adds one item name, so a
						// layer may list several.
						if (property.Name.StartsWith("putitem"))
						{
							// a plain treasure_chest_key means the silver chest key
							string key = property.RawValue;
							if (key == "treasure_chest_key")
							{
								key = "silver_treasure_chest_key";
							}

							list.Add(key);
							++putItemCount;
						}
					}

					if (list.Count > 0)
					{
						ItemPlacingBatchData itemPlacingBatchData = new ItemPlacingBatchData();
						itemPlacingBatchData.AreaIndex = layer.Index;
						if (layer.NameWithoutIndex == "HiddenArea")
						{
							// HiddenArea batches use -2 as their area index; this is matched
							// against cell.AreaIndex below.
							itemPlacingBatchData.AreaIndex = -2;
						}

						foreach (string key in list)
						{
							GameData.ItemType inventoryItemFromString = GameData.GetInventoryItemFromString(key);
							// Names that map to no item are logged and skipped, so the batch gets
							// fewer items.
							if (inventoryItemFromString != GameData.ItemType.None)
							{
								itemPlacingBatchData.ItemsList.Add(inventoryItemFromString);
							}
							else
							{
								Debug.LogError("BoardItemsStrategy: ItemPlacingBatchData error item name <" + key + ">");
							}
						}
						_placingJobs.Add(itemPlacingBatchData);
					}
				}
			}
		}

		// calculate fixed items first
		if (_placingJobs.Count > 0)
		{
			for (int i = 0; i < board.BoardSize.x; i++)
			{
				for (int j = 0; j < board.BoardSize.y; j++)
				{
					Cell cell = board.GetCell(i, j);
					// need ground cell with Hidden item == None
					// need crate cell with None data
					if (IsGroundCellForItem(board, cell) || (cell != null && cell.CellType == CellType.CT_Crate && cell.TileType == TileType.TT_Crate))
					{
						foreach (ItemPlacingBatchData itemPlacingBatchData in _placingJobs)
						{
							if (itemPlacingBatchData.AreaIndex == cell.AreaIndex)
							{
								itemPlacingBatchData.CellsList.Add(cell);
							}
						}
					}
				}
			}
			foreach (ItemPlacingBatchData itemPlacingBatchData in _placingJobs)
			{
				ProcessPlacementBatch(itemPlacingBatchData);
				// The badge total grows by the number of listed items, even when the batch had
				// fewer cells than items.
				board.MatchBoardData.BadgeStatistic.TotalItems += itemPlacingBatchData.ItemsList.Count;
				if (_board.MatchBoardData.AreaData.ContainsKey(itemPlacingBatchData.AreaIndex))
				{
					_board.MatchBoardData.AreaData[itemPlacingBatchData.AreaIndex].BadgeStatistic.TotalItems += itemPlacingBatchData.ItemsList.Count;
				}
			}
			_placingJobs.Clear();
		}

		// process trasure chest
		List<Cell> cellListGround = new List<Cell>();
		List<Cell> cellListSilverTC = new List<Cell>();
		List<Cell> cellListGoldTC = new List<Cell>();
		List<Cell> cellListGroundRock = new List<Cell>();
		List<Cell> cellListCrate = new List<Cell>();

		// create chest containers
		for (int x = 0; x < board.BoardSize.x; ++x)
		{
			for (int y = 0; y < board.BoardSize.y; ++y)
			{
				Cell cell = board.GetCell(x, y);
				if (cell != null)
				{
					// get all cells for items stripe
					if (cell.HiddenItem == GameData.ItemType.None)
					{
						//get the cells without obstacles
						if (IsGroundCellForItem(board, cell))
						{
							cellListGround.Add(cell);
						}

						if (cell.TileAttributes.ContainsAttr(CellAttribute.CA_TC_Start))
						{
							if (GetTreasureChestTypeByCell(cell) == TreasureChestType.TCT_ItemSilver)
							{
								cellListSilverTC.Add(cell);
							}
							else
							{
								cellListGoldTC.Add(cell);
							}
						}

						if (cell.CellType == CellType.CT_ItemInRock)
						{
							cellListGroundRock.Add(cell);
						}

						if (cell.TileType == TileType.TT_Crate)
						{
							cellListCrate.Add(cell);
						}
					}
				}
			}
		}

		Dictionary<GameData.ItemType, int> itemsNeededDict = Singleton<GameManager>.Instance.Settings.GetItemsNeeded();

		bool blacksmithItemsNeeded = false;
		UserData player = Singleton<GameManager>.Instance.Player;
		// On level 2, a player with no arcane_cinders, no coal and no Blacksmith upgrade gets
		// exactly one of each as the needed list. Later, exactly two ground items are placed for
		// them.
		if (player.CurrentLevelNumber == 2 && player.GetItemsCount(GameData.ItemType.arcane_cinders) <= 0 && player.GetItemsCount(GameData.ItemType.coal) <= 0)
		{
			if (!player.UpgradesProgress.ContainsKey("Blacksmith") || player.UpgradesProgress["Blacksmith"] <= 0)
			{
				itemsNeededDict.Clear();
				itemsNeededDict.Add(GameData.ItemType.arcane_cinders, 1);
				itemsNeededDict.Add(GameData.ItemType.coal, 1);
				blacksmithItemsNeeded = true;
			}
		}
		string msg = "Needed items befor placement: ";
		List<GameData.ItemType> neededItems = new List<GameData.ItemType>();
		if (itemsNeededDict.Count > 0)
		{
			foreach (KeyValuePair<GameData.ItemType, int> keyValuePair in itemsNeededDict)
			{
				for (int i = 0; i < keyValuePair.Value; ++i)
				{
					neededItems.Add(keyValuePair.Key);
					msg = msg + keyValuePair.Key.ToString() + ", ";
				}
			}
		}

		CollectibleItemsData collectableItems = Singleton<GameManager>.Instance.GameData.XMLItemsData;
		// Silver chest cells are not added to chestAndRockCells, so the artefact reroll at the end
		// never touches them.
		GenerateItemsForCells(collectableItems.ItemsInSilverTreasureChest, cellListSilverTC, itemsNeededDict);

		// Percent is 1.0 (all gold chest artefacts removed) when no artefact may drop or on a
		// replay, and 0.8 (about a fifth kept) on a first play.
		float percent = 1.0f;
		if (artefactAllowed)
		{
			if (_levelAlreadyPlayed)
			{
				percent = 1.0f;
			}
			else
			{
				percent = 0.8f;
			}
		}

		List<GameData.ItemType> goldChestItems = RemoveArtefactsFromList(collectableItems.ItemsInGoldTreasureChest, percent);
		chestAndRockCells.AddRange(GenerateItemsForCells(goldChestItems, cellListGoldTC, itemsNeededDict));

		// This scans the full gold list, not the filtered one; any artefact in it turns off the
		// single random rock artefact below.
		foreach (GameData.ItemType itemType in collectableItems.ItemsInGoldTreasureChest)
		{
			// if the item it's not an artefact, put it to replace candidates
			if (!GameData.IsItemArtefact(itemType))
			{
				_itemToChangeArtefactInGTC.Add(itemType);
			}
			else
			{
				// if currently artefact was in treasure
				// chest, then decrease chance of getting more in current level
				artefactAllowed = false;
			}

		}

		// Rock items are filled without artefacts; artefacts can only come in through the rule
		// below, and only ones the player does not own yet.
		List<GameData.ItemType> rockItems = new List<GameData.ItemType>();
		rockItems.InsertRange(0, collectableItems.ItemsInRocks);
		List<GameData.ItemType> rockArtefacts = new List<GameData.ItemType>();
		List<Cell> rockCells = new List<Cell>();

		foreach (GameData.ItemType itemType in rockItems)
		{
			if (GameData.IsItemArtefact(itemType))
			{
				rockArtefacts.Add(itemType);
			}
		}

		foreach (GameData.ItemType itemType in rockArtefacts)
		{
			rockItems.Remove(itemType);
		}

		SharpTools.Shuffle<Cell>(cellListGroundRock);
		foreach (KeyValuePair<GameData.ItemType, int> ownedArtefact in Singleton<GameManager>.Instance.Player.ArtefactItems)
		{
			rockArtefacts.Remove(ownedArtefact.Key);
		}
		SharpTools.Shuffle<GameData.ItemType>(rockArtefacts);

		// Only the cells that got an item are walked below, and every one of them is disabled and
		// has its rock view refreshed.
		rockCells.InsertRange(0, GenerateItemsForCells(rockItems, cellListGroundRock, itemsNeededDict));
		foreach (Cell cell in rockCells)
		{
			// if level already replayed, set resource pot instead of one of the artefacts
			if (_levelAlreadyPlayed && MatchHelperTools.GetChance(60))
			{
				cell.HiddenItem = MatchHelperTools.GetRandomResourcePot();
			}

			bool placeArtefact = true;

			// disable random artefacts if level already replayed
			if (_levelAlreadyPlayed)
			{
				placeArtefact = false;
			}
			else
			{
				placeArtefact = MatchHelperTools.GetChance(15);
			}

			if (!artefactAllowed)
			{
				placeArtefact = false;
			}

			if (placeArtefact)
			{
				// Clearing the flag lets at most one rock cell per level advance the counter.
				artefactAllowed = false;
				++Singleton<GameManager>.Instance.Player.RockArtefactsCounter;

				// The counter is kept on the player across levels. Example: at 3, one more
				// successful roll makes it 4, an unowned rock artefact replaces the cell's item
				// (if any is left), and the counter goes back to 0.
				if (Singleton<GameManager>.Instance.Player.RockArtefactsCounter == 4)
				{
					if (rockArtefacts.Count > 0)
					{
						cell.HiddenItem = rockArtefacts[0];
						rockArtefacts.RemoveAt(0);
					}
					Singleton<GameManager>.Instance.Player.RockArtefactsCounter = 0;
				}
			}
			cell.Enabled = false;
			cell.UpdateItemInRock();
		}

		chestAndRockCells.AddRange(rockCells);

		// cells on the ground
		if (_board.MatchBoardData.LevelType == LevelType.Normal)
		{
			// One ground item per 40 free ground cells, rounded down and capped at 20. Example:
			// 200 cells give 5, 39 cells give 0, and 1000 cells give 20.
			int groundItemCount = Mathf.FloorToInt(Mathf.Min(20f, cellListGround.Count * 0.025f));

			if (blacksmithItemsNeeded)
			{
				groundItemCount = 2;
			}

			SharpTools.Shuffle<Cell>(cellListGround);

			List<Cell> groundItemCells = new List<Cell>();

			for (int i = 0; i < groundItemCount; ++i)
			{
				Cell cell = cellListGround[0];
				cellListGround.RemoveAt(0);
				// clear neighbours
				for (int j = -1; j <= 1; ++j)
				{
					for (int k = -1; k <= 1; ++k)
					{
						Cell cell2 = board.GetCell(cell.BoardPos.x + j, cell.BoardPos.y + k);
						if (cell2 != null)
						{
							cellListGround.Remove(cell2);
						}
					}
				}

				groundItemCells.Add(cell);
			}

			if (_levelAlreadyPlayed)
			{
				// Replays drop a third of the picks, rounded down. Example: 5 picks lose 1 and
				// keep 4.
				int droppedCount = groundItemCells.Count / 3;
				if (droppedCount > 0)
				{
					groundItemCells.RemoveRange(0, droppedCount);
				}
			}

			GenerateItemsForCells(collectableItems.ItemsInGroundTiles, groundItemCells, itemsNeededDict);
		}

		// One crate item per 20 crate cells, capped at 20, and divided by 3 on replays. Example:
		// 100 crates give 5, or 1 on a replay.
		int crateItemCount = Mathf.FloorToInt(Mathf.Min(20f, cellListCrate.Count * 0.05f));
		if (_levelAlreadyPlayed)
		{
			crateItemCount /= 3;
		}

		List<Cell> crateItemCells = new List<Cell>();
		SharpTools.Shuffle<Cell>(cellListCrate);
		for (int i = 0; i < crateItemCount; ++i)
		{
			Cell cell = cellListCrate[0];
			cellListCrate.RemoveAt(0);
			crateItemCells.Add(cell);
		}
		GenerateItemsForCells(collectableItems.ItemsInCrates, crateItemCells, itemsNeededDict);

		msg = "Needed items after placement: ";
		neededItems = new List<GameData.ItemType>();
		if (itemsNeededDict.Count > 0)
		{
			foreach (KeyValuePair<GameData.ItemType, int> keyValuePair in itemsNeededDict)
			{
				for (int i = 0; i < keyValuePair.Value; ++i)
				{
					neededItems.Add(keyValuePair.Key);
					msg = msg + keyValuePair.Key.ToString() + ", ";
				}
			}
		}

		PrioritizeArtifactsCollection(chestAndRockCells);
	}

	// Sometimes get one of the artifacts, which player didn't open, because of exist chest's
	private void PrioritizeArtifactsCollection(List<Cell> cells)
	{
		List<GameData.ItemType> invalidItems = new List<GameData.ItemType>();

		foreach (Cell cell in cells)
		{
			if (GameData.IsItemArtefact(cell.HiddenItem))
			{
				cell.HiddenItem = Singleton<GameManager>.Instance.Player.GenerateRandomArtefact(invalidItems);
				if (cell.CellType == CellType.CT_ItemInRock)
				{
					cell.UpdateItemInRock();
				}

				// always change next time
				invalidItems.Add(cell.HiddenItem);
			}
		}
	}

	/// <summary>
	/// These name checks sort items by prefix or exact name; StartFlyItemToPanel and CollectItem
	/// use them to choose a collection path.
	/// </summary>
	public static bool IsResourcePot(string itemName)
	{
		return itemName.StartsWith("RP_");
	}

	public static bool IsInstaCharge(string itemName)
	{
		return itemName.StartsWith("Insta_");
	}

	public static bool IsObstacleItem(string itemName)
	{
		return itemName.StartsWith("OB_");
	}

	public static bool IsMapItem(string itemName)
	{
		return itemName == "map";
	}

	public static bool IsJournalItem(string itemName)
	{
		return itemName == "journal";
	}

	/// <summary>
	/// Accepts only the listed ground tile types, and only when none of the 3x3 block around the
	/// cell (the cell included) holds a HiddenItem with an enum value of zero or more. A null cell
	/// is rejected.
	/// </summary>
	private bool IsGroundCellForItem(MatchBoard board, Cell cell)
	{
		bool ground = cell != null && (cell.TileType == TileType.TT_Ground || cell.TileType == TileType.TT_Grass || cell.TileType == TileType.TT_Sand || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt);
		if (ground)
		{
			for (int j = -1; j <= 1; j++)
			{
				for (int k = -1; k <= 1; k++)
				{
					Cell tmp = board.GetCell(cell.BoardPos.x + j, cell.BoardPos.y + k);
					if (tmp != null && tmp.HiddenItem >= 0)
					{
						return false;
					}
				}
			}
		}
		return ground;
	}

	/// <summary>
	/// Each listed item goes to a random remaining cell, and that cell's neighbours are then
	/// removed from the pool. When cells run out, the remaining items are left unplaced. Example:
	/// three items over a 2x2 block place only one, because the first pick removes the other three
	/// cells.
	/// </summary>
	private void ProcessPlacementBatch(ItemPlacingBatchData batchData)
	{
		if (batchData.CellsList.Count > 0)
		{
			foreach (GameData.ItemType itemType in batchData.ItemsList)
			{
				if (batchData.CellsList.Count == 0)
				{
					break;
				}
				Cell cell = batchData.CellsList[UnityEngine.Random.Range(0, batchData.CellsList.Count)];
				batchData.CellsList.Remove(cell);
				cell.HiddenItem = itemType;
				RemoveNeighboursCells(batchData.CellsList, cell);
			}
		}
	}

	private void RemoveNeighboursCells(List<Cell> cells, Cell cell)
	{
		for (int j = -1; j <= 1; j++)
		{
			for (int k = -1; k <= 1; k++)
			{
				// The centre offset finds nothing, because the caller has already removed that
				// cell.
				RemoveCellFromList(cells, cell.BoardPos + new BoardPos(j, k));
			}
		}
	}

	private void RemoveCellFromList(List<Cell> cells, BoardPos cellPos)
	{
		foreach (Cell target in cells)
		{
			if (target.BoardPos == cellPos)
			{
				cells.Remove(target);
				// Breaking right after Remove keeps the foreach from going on over a list that has
				// just been changed, which would throw.
				break;
			}
		}
	}

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, System.Collections.Generic.List<Cell> aDellCell)
	{
	}

	public void Update(MatchBoard board, float dt)
	{
	}

	/// <summary>
	/// Value carries the tile type of the cleared cell. Clearing an item rock reports the find with
	/// -1, any other tile with 1. The item is copied before the coroutine starts on the cell,
	/// because collection later resets cell.HiddenItem.
	/// </summary>
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_TileGet || type == BoardValueType.BVT_CollectItem)
		{
			Cell cell = board.GetCell(boardPos.x, boardPos.y);
			if (cell != null && cell.HiddenItem >= 0)
			{
				float mult = 1;
				TileType tileType = (TileType)value;
				if (tileType == TileType.TT_ItemRock)
				{
					mult = -1;
				}
				GameData.ItemType tmpHiddenItem = cell.HiddenItem;
				board.SetBoardValue(BoardValueType.BVT_HiddenItemFound, (int)tmpHiddenItem, mult, cell.BoardPos);
				cell.StartCoroutine(CollectItem(board, tmpHiddenItem, boardPos));
			}
		}
	}

	/// <summary>
	/// Matches by cell position against every cell of every chest in the board's data and returns
	/// null when there is no match. Unlike GetTreasureChestTypeByCell, it reads the board's data
	/// rather than the player's.
	/// </summary>
	private TreasureChest GetTreasureChestByCell(Cell cellToTest)
	{
		if (cellToTest)
		{
			foreach (TreasureChest data in _board.MatchBoardData.TreasureChestsData)
			{
				foreach (Cell cell in data.Cells)
				{
					if (cell.BoardPos == cellToTest.BoardPos)
					{
						return data;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Order matters: first the item may be swapped, then it is granted and the stats are counted,
	/// then the cell is cleared, then the popup is shown, and only after COLLECT_ANIMATION_TIME
	/// does the item fly to the panel.
	/// </summary>
	private IEnumerator CollectItem(MatchBoard board, GameData.ItemType itemId, BoardPos boardPos)
	{
		Cell cell = board.GetCell(boardPos.x, boardPos.y);

		if (itemId != GameData.ItemType.None)
		{
			string itemName = GameData.GetStringFromInventoryItem(itemId);

			// if artefact in the treasure chest and artefact already collected, then get any other item instead
			if ((GameData.IsItemArtefact(itemName)) && (cell.CellType == CellType.CT_TreasureChest) && (Singleton<GameManager>.Instance.Settings.User.ArtefactItems.ContainsKey(itemId)))
			{
				itemId = _itemToChangeArtefactInGTC[UnityEngine.Random.Range(0, _itemToChangeArtefactInGTC.Count)];
				itemName = GameData.GetStringFromInventoryItem(itemId);
			}

			// replace resource pot random
			if (IsResourcePot(itemName) ||
			    (itemId == GameData.ItemType.silver_treasure_chest_key &&
					Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) >= 6))
			{
				itemId = MatchHelperTools.GetRandomResourcePot();
				itemName = GameData.GetStringFromInventoryItem(itemId);
				cell.HiddenItem = itemId;
			}
			else if (IsInstaCharge(itemName))
			{
				List<GameData.ItemType> neededInstaCharges = MatchHelperTools.GetNeededInstaCharges();
				if (neededInstaCharges.Count <= 0)
				{
					// With no insta-charge needed, the coroutine ends without granting the item or
					// clearing the cell.
					yield break;
				}

				itemId = neededInstaCharges[UnityEngine.Random.Range(0, neededInstaCharges.Count)];
			}

			// Market stuff
			int count = 1;

			if (cell.CellType == CellType.CT_TreasureChest)
			{
				TreasureChest chest = GetTreasureChestByCell(cell);

				// random reward for silver chest
				if (chest.Type == TreasureChestType.TCT_ItemSilver)
				{
					if (itemId != GameData.ItemType.treasure_map && itemId != GameData.ItemType.eye_of_all_seeing && !GameData.IsItemArtefact(itemId) &&
						!IsResourcePot(itemName))
					{
						// The integer Random.Range excludes its upper bound, so a silver chest
						// gives 1 or 2 of an ordinary item; gold chests always give 1.
						count = UnityEngine.Random.Range(1, 3);
					}
				}
			}

			if (itemId == GameData.ItemType.PhoenixFeather)
			{
				Singleton<GameManager>.Instance.Settings.User.Feathers += count;
				// add analytics
				MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), count, "FoundInLevel", GameData.ShopItemType.PhoenixFeather.ToString());
			}
			else if (itemId == GameData.ItemType.SlotToken)
			{
				Singleton<GameManager>.Instance.Settings.User.SlotTokens += count;
				MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), count, "FoundInLevel", GameData.ShopItemType.SlotToken.ToString());
			}
			else if (itemId == GameData.ItemType.TradeTicket)
			{
				Singleton<GameManager>.Instance.Settings.User.TradeTickets += count;
				MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), count, "FoundInLevel", GameData.ShopItemType.SlotToken.ToString());
			}
			else if (itemId == GameData.ItemType.None)
			{
				// add gold
				count = UnityEngine.Random.Range(6, 10);
				MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), count, "FoundInLevel", ItemSlotUIController.ShopRewardType.Gold.ToString());
			}
			else if (GameData.IsItemArtefact(itemId))
			{
				// An artefact is added once, whatever the count.
				Singleton<GameManager>.Instance.Settings.User.AddArtefactItem(itemId, 1);
				_board.MatchBoardData.FlyingItemToInventory = true;
			}
			else if (!IsObstacleItem(itemName))
			{
				for (int i = 0; i < count; i++)
				{
					Singleton<GameManager>.Instance.Settings.User.AddItem(itemId, 1);
				}
			}
			board.MatchBoardData.BadgeStatistic.CollectedItems += 1;
			_board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.CollectedItems += 1;

			MusicManager.playSound("collect_item");

			cell.HiddenItem = GameData.ItemType.None;
			cell.UpdateItemInRock();

			Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);

			bool moveUp = true;

			EventData eventData = new EventData("OnItemCollectedShowAnimaion");
			eventData.Data["x"] = screenPos.x;
			eventData.Data["y"] = screenPos.y;
			eventData.Data["item"] = itemId;
			// moveUp is always true here, so the flight starts MIN_ITEM_POSITION_TO_FLY above the
			// cell.
			eventData.Data["moveup"] = moveUp;
			eventData.Data["count"] = count;
			Singleton<GameManager>.Instance.EventManager.CallOnItemCollectedShowAnimaion(eventData);

			yield return new WaitForSeconds(Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME);

			Vector3 endPos = screenPos;

			if (moveUp)
			{
				endPos += new Vector3(0, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0);
			}

			StartFlyItemToPanel(itemId, endPos, count);
		}

		yield return null;
	}

	/// <summary>
	/// Picks the collection path by checking, in this order, resource pot, obstacle, None (gold),
	/// insta-charger and then ordinary inventory item.
	/// </summary>
	private void StartFlyItemToPanel(GameData.ItemType itemId, UnityEngine.Vector3 screenPos, int count)
	{
		_board.UpdateBoardStatistic(false);

		string itemName = GameData.GetStringFromInventoryItem(itemId);

		if (IsResourcePot(itemName))
		{
			CollectResourcePotItem(itemName, itemId, screenPos);
		}
		else if (IsObstacleItem(itemName))
		{
			CollectObstacleItem(itemName, screenPos);
		}
		else if (itemId == GameData.ItemType.None)
		{
			CollectGoldBar(itemName, screenPos, count);
		}
		else if (IsInstaCharge(itemName))
		{
			CollectInstaCharger(itemName, screenPos, count);
		}
		else
		{
			CollectInventoryItem(itemName, screenPos);
		}
	}

	private void CollectInstaCharger(string itemName, UnityEngine.Vector3 pos, int count)
	{
		EventData eventData = new EventData("OnInstaChargeCollectedEvent");
		eventData.Data["x"] = pos.x;
		eventData.Data["y"] = pos.y;
		eventData.Data["itemName"] = itemName;
		eventData.Data["count"] = count;
		Singleton<GameManager>.Instance.EventManager.CallOnInstaChargeCollectedEvent(eventData);

		GameData.ItemType insta = GameData.GetInventoryItemFromString(itemName);
		GameData.PowerUpType matchingPowerup = MatchHelperTools.GetPowerUpForInsta(insta);

		// The power-up is added 1.2 times the fly tween time later, once the effect has landed.
		LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME * 1.2f, () =>
		   {
			   AddPowerUpFromInstacharge(matchingPowerup, count);
		   });
	}

	private void AddPowerUpFromInstacharge(GameData.PowerUpType powerup, int count)
	{
		// Adds to the player's power-up count, fires the change event and queues tutorial "15" if
		// it has not been shown yet.
		Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup] += count;

		EventData eventDataObstacle = new EventData("OnPowerUpChangedEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventDataObstacle);

		if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("15"))
		{
			Singleton<GameManager>.Instance.ShowTutorialDelayed("15", 0.5f, false);
		}
	}

	/// <summary>
	/// Food is the default type when the pot is neither stone nor wood. The amount is 50 to 99,
	/// halved with integer division on replays (75 becomes 37), and it is delivered through the
	/// board value BVT_ReceiveResource.
	/// </summary>
	private void CollectResourcePotItem(string itemName, GameData.ItemType itemId, UnityEngine.Vector3 pos)
	{
		ResourceType type = ResourceType.Food;
		if (itemId == GameData.ItemType.RP_stone)
		{
			type = ResourceType.Stone;
		}
		else if (itemId == GameData.ItemType.RP_wood)
		{
			type = ResourceType.Wood;
		}

		int count = UnityEngine.Random.Range(50, 100);
		if (_levelAlreadyPlayed)
		{
			count /= 2;
		}

		// give resources
		_board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)type, count, BoardPos.Zero);

		EventData eventData = new EventData("OnResourcePotCollectedEvent");
		eventData.Data["x"] = pos.x;
		eventData.Data["y"] = pos.y;
		eventData.Data["type"] = itemName;
		eventData.Data["count"] = count;
		Singleton<GameManager>.Instance.EventManager.CallOnResourcePotCollectedEvent(eventData);
	}

	private void CollectGoldBar(string itemName, UnityEngine.Vector3 pos, int count)
	{
		EventData eventData = new EventData("OnGoldBarCollectedEvent");
		eventData.Data["x"] = pos.x;
		eventData.Data["y"] = pos.y;
		eventData.Data["itemName"] = itemName;

		Singleton<GameManager>.Instance.EventManager.CallOnGoldBarCollectedEvent(eventData);

		// Gold is added only after the fly tween time has passed, and the event itself carries no
		// amount.
		LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME, () =>
		  {
			  AddGoldBar(count);
		  });
	}

	private void AddGoldBar(int count)
	{
		Singleton<GameManager>.Instance.Settings.User.AddGold(count);
	}

	private void CollectInventoryItem(string itemName, UnityEngine.Vector3 pos)
	{
		// Only the animation event is raised here; the item was already added to the inventory in
		// CollectItem.
		EventData eventData = new EventData("OnInvenoryItemCollectedEvent");
		eventData.Data["x"] = pos.x;
		eventData.Data["y"] = pos.y;
		eventData.Data["itemName"] = itemName;

		Singleton<GameManager>.Instance.EventManager.CallOnInvenoryItemCollectedEvent(eventData);
	}

	private void CollectObstacleItem(string itemName, UnityEngine.Vector3 pos)
	{
		// On level 3, picking up OB_pickaxe also fires the tutorial 8 event.
		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 3 &&
			itemName.Equals("OB_pickaxe"))
		{
			Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor8Event(new EventData("OnNeedTutor8Event"));
		}

		Singleton<GameManager>.Instance.Player.ObstacleItems.Add(GameData.GetInventoryItemFromString(itemName));

		EventData eventData = new EventData("OnObstacleItemCollectedEvent");
		eventData.Data["x"] = pos.x;
		eventData.Data["y"] = pos.y;
		eventData.Data["itemName"] = itemName;
		Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemCollectedEvent(eventData);

	}

	public void OnLevelComplete(MatchBoard board)
	{
	}
}
