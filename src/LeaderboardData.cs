/*
 * One leaderboard row: ids, name, points, avatar, place, and whether the row is the player's.
 */
using UnityEngine;

public struct LeaderboardData
{
    public int UniqueId;
    public string FacebookId;
    public string Name;
    public int Points;
    public int AvatarId;
    public bool IsPlayer;
    public int Place;
}
