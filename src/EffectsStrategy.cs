/*
 * Board strategy: board effects. An explosion (BVT_GlowChipExplosion) shakes the board: lightly
 * for a charged chip blowing its lines (whose line actions show the combo blows themselves), hard
 * for a bomb, an amphora or the bomb power-up; a cascade of CASCADE_SHAKE_COUNT matches in a row
 * shakes it lightly. A hidden item found plays its sound, and the cells still holding hidden items
 * give a short flash (CellHighlighter from the prefabs cache, destroyed after FLASH_TIME) when
 * the level's goal tiles are all cleared, as a pointer to what is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsStrategy : IBoardStrategy
{
    private const float FLASH_TIME = 1f;
    private const float BOMB_SHAKE_STRENGTH = 0.1f;
    private const float BOMB_SHAKE_TIME = 0.4f;
    private const float LIGHT_SHAKE_STRENGTH = 0.04f;
    private const float LIGHT_SHAKE_TIME = 0.2f;
    private const int CASCADE_SHAKE_COUNT = 4;
    private const string FLASH_EFFECT = "CellHighlighter";

    private int _cascade;

    public EffectsStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _cascade = 0;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
        _cascade++;
        if (_cascade == CASCADE_SHAKE_COUNT)
        {
            Shake(board, LIGHT_SHAKE_STRENGTH, LIGHT_SHAKE_TIME);
        }
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        switch (type)
        {
            case BoardValueType.BVT_GlowChipExplosion:
                if (id == MatchStrategy.EXPLOSION_LINES)
                {
                    Shake(board, LIGHT_SHAKE_STRENGTH, LIGHT_SHAKE_TIME);
                }
                else
                {
                    Shake(board, BOMB_SHAKE_STRENGTH, BOMB_SHAKE_TIME);
                }
                break;

            case BoardValueType.BVT_CascadesFinished:
                _cascade = 0;
                break;

            case BoardValueType.BVT_HiddenItemFound:
                MusicManager.playSound("item_found");
                break;

            case BoardValueType.BVT_AllLevelTilesCleared:
                FlashHiddenItems(board);
                break;
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private static void Shake(MatchBoard board, float strength, float time)
    {
        if (board.BoardShaker != null)
        {
            board.BoardShaker.ShakeBoard(strength, time);
        }
    }

    private static void FlashHiddenItems(MatchBoard board)
    {
        MatchPrefabsCache cache = Singleton<GameManager>.Instance.PrefabsCache;
        if (cache == null || cache.GetPrefab(FLASH_EFFECT) == null)
        {
            return;
        }
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.AreaIndex == board.MatchBoardData.ActiveArea && cell.HiddenItem != GameData.ItemType.None)
                {
                    GameObject effect = MatchAnimFabrik.InstantiateBoardEffect(board, FLASH_EFFECT, cell.gameObject);
                    Object.Destroy(effect, FLASH_TIME);
                }
            }
        }
    }
}
