/*
 * Contract for a behaviour attached to a MatchBoard. It gets init and uninit calls, per-frame
 * updates with elapsed time, match results, BoardValueType events and level completion.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBoardStrategy
{
    void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell);
    void Update(MatchBoard board, float dt);
    void OnInit(MatchBoard board);
    void OnUnInit();
    void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos);
    void OnLevelComplete(MatchBoard board);
}
