/*
 * Board strategy: Portals that take gems off the board and carry the player to the next area.
 * Declared for the build; its work comes with the board issue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PortalStrategy : IBoardStrategy
{
    public PortalStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        throw new NotImplementedException("PortalStrategy.OnInit");
    }

    public void OnUnInit()
    {
        throw new NotImplementedException("PortalStrategy.OnUnInit");
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
        throw new NotImplementedException("PortalStrategy.OnMatch");
    }

    public void Update(MatchBoard board, float dt)
    {
        throw new NotImplementedException("PortalStrategy.Update");
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        throw new NotImplementedException("PortalStrategy.OnSetValue");
    }

    public void OnLevelComplete(MatchBoard board)
    {
        throw new NotImplementedException("PortalStrategy.OnLevelComplete");
    }
}
