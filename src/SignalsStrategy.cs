/*
 * Board strategy: Signals on the board that point the player at what to do next.
 * Declared for the build; its work comes with the board issue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SignalsStrategy : IBoardStrategy
{
    public SignalsStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        throw new NotImplementedException("SignalsStrategy.OnInit");
    }

    public void OnUnInit()
    {
        throw new NotImplementedException("SignalsStrategy.OnUnInit");
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
        throw new NotImplementedException("SignalsStrategy.OnMatch");
    }

    public void Update(MatchBoard board, float dt)
    {
        throw new NotImplementedException("SignalsStrategy.Update");
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        throw new NotImplementedException("SignalsStrategy.OnSetValue");
    }

    public void OnLevelComplete(MatchBoard board)
    {
        throw new NotImplementedException("SignalsStrategy.OnLevelComplete");
    }
}
