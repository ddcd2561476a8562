/*
 * Board strategy: board effects. A charged chip that blows along its lines (BVT_GlowChipExplosion
 * with MatchStrategy.EXPLOSION_LINES) shows the horizontal and vertical combo blows, a bomb or an
 * amphora shakes the board; a cascade of four or more matches shakes it lightly. The effects are
 * made from the prefabs cache under the board's effects container and destroyed after
 * EFFECT_LIFE_TIME. An item found on the board plays its sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsStrategy : IBoardStrategy
{
    private const float EFFECT_LIFE_TIME = 1.5f;
    private const float BOMB_SHAKE_STRENGTH = 0.1f;
    private const float BOMB_SHAKE_TIME = 0.4f;
    private const float CASCADE_SHAKE_STRENGTH = 0.04f;
    private const float CASCADE_SHAKE_TIME = 0.2f;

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
        if (_cascade == 4)
        {
            Shake(board, CASCADE_SHAKE_STRENGTH, CASCADE_SHAKE_TIME);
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
                {
                    Cell cell = board.GetCell(boardPos);
                    if (cell == null)
                    {
                        break;
                    }
                    if (id == MatchStrategy.EXPLOSION_LINES)
                    {
                        SpawnEffect(board, "ComboBlowH", cell);
                        SpawnEffect(board, "ComboBlowV", cell);
                    }
                    else
                    {
                        Shake(board, BOMB_SHAKE_STRENGTH, BOMB_SHAKE_TIME);
                    }
                }
                break;

            case BoardValueType.BVT_CascadesFinished:
                _cascade = 0;
                break;

            case BoardValueType.BVT_HiddenItemFound:
                MusicManager.playSound("item_found");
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

    private static void SpawnEffect(MatchBoard board, string name, Cell cell)
    {
        MatchPrefabsCache cache = Singleton<GameManager>.Instance.PrefabsCache;
        if (cache == null || cache.GetPrefab(name) == null)
        {
            return;
        }
        GameObject effect = MatchAnimFabrik.InstantiateBoardEffect(board, name, cell.gameObject);
        if (board.EffectsContainer != null)
        {
            effect.transform.SetParent(board.EffectsContainer.transform, true);
        }
        Object.Destroy(effect, EFFECT_LIFE_TIME);
    }
}
