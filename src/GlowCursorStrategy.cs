/*
 * Board strategy: the dowsing rod at the cursor, which glows as the cursor nears a hidden item.
 * The board has it only when the player owns the rod. OnInit shows the rod; each cell the cursor
 * enters sets the rod's alpha (OnDownsonRodEvent "alpha") from the distance, in cells, to the
 * nearest item still hidden in the active area: 1 on it, falling to MIN_ALPHA at GLOW_RADIUS and
 * beyond. The rod is hidden when the level ends or unloads.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlowCursorStrategy : IBoardStrategy
{
    private const float GLOW_RADIUS = 4f;
    private const float MIN_ALPHA = 0.2f;

    private float _alpha;

    public GlowCursorStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _alpha = -1f;
        EventData eData = new EventData("OnDownsonRodEvent");
        eData.Data["enable"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(eData);
        SetAlpha(MIN_ALPHA);
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        switch (type)
        {
            case BoardValueType.BVT_OnCellMouseEnter:
                SetAlpha(AlphaAt(board, boardPos));
                break;

            case BoardValueType.BVT_AllLevelStuffCleared:
            case BoardValueType.BVT_OutOfMoves:
            case BoardValueType.BVT_UnloadLevel:
                OnLevelComplete(board);
                break;
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        EventData eData = new EventData("OnDownsonRodEvent");
        eData.Data["disable"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(eData);
    }

    /// <summary>
    /// 1 on a hidden item, MIN_ALPHA at GLOW_RADIUS cells or more, or off the board.
    /// </summary>
    public static float AlphaAt(MatchBoard board, BoardPos pos)
    {
        if (pos.x < 0 || pos.y < 0)
        {
            return MIN_ALPHA;
        }
        float nearest = float.MaxValue;
        Vector4 rect = board.ActiveRect;
        for (int x = Mathf.Max(0, (int)rect.x); x <= Mathf.Min(board.BoardSize.x - 1, rect.z); x++)
        {
            for (int y = Mathf.Max(0, (int)rect.y); y <= Mathf.Min(board.BoardSize.y - 1, rect.w); y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.HiddenItem != GameData.ItemType.None)
                {
                    float d = Vector2.Distance(new Vector2(x, y), new Vector2(pos.x, pos.y));
                    nearest = Mathf.Min(nearest, d);
                }
            }
        }
        if (nearest >= GLOW_RADIUS)
        {
            return MIN_ALPHA;
        }
        return Mathf.Lerp(1f, MIN_ALPHA, nearest / GLOW_RADIUS);
    }

    private void SetAlpha(float alpha)
    {
        if (Mathf.Abs(alpha - _alpha) < 0.01f)
        {
            return;
        }
        _alpha = alpha;
        EventData eData = new EventData("OnDownsonRodEvent");
        eData.Data["alpha"] = alpha;
        Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(eData);
    }
}
