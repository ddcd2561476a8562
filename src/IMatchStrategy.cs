/*
 * Contract for the match rules a MatchBoard uses. It finds matched cells, checks the board, picks
 * the next chip either by area or by cell position and area, and decides whether cells can be
 * selected or swapped. It also blows special chips, toggles the no-more-move check and resets
 * hints.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMatchStrategy
{
    bool CheckPowerUpChips(MatchBoard board, List<Cell> aCell);
    void GetMachedCells(MatchBoard board, List<Cell> aCell, bool bTestCheck = false);
    void CheckBoard(MatchBoard board, List<Cell> aDelCell);
    int GetNextChip(MatchBoard board, int areaIndex);
    bool CanSelect(MatchBoard board, Cell cell);
    bool CanSwap(MatchBoard board, Cell cell1, Cell cell2);
    int GetNextChipId(MatchBoard board, int xPos, int yPos, int areaIndex);
    void Update(MatchBoard board, float dt);
    void BlowSpecialChips(MatchBoard board, List<Cell> aCell);
    void GetCanMatch(MatchBoard board, List<Cell> aCell, Vector4 rect, bool mark = false);
    void SetCheckNoMoreMove(bool value);
    void ResetHintValue();
}
