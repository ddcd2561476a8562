/*
 * Keeps one score entry's rank, value, score id, user name and game name.
 */
using UnityEngine;

namespace LeaderBoard
{
    /// <summary> A leader board background score object used to store user details and rang. </summary>
    public struct UserRangObject
    {
        public int rank;
        /// <summary>
        /// The score is a double here, unlike the int Points in LeaderboardData.
        /// </summary>
        public double value;
        public string scoreId;
        public string userName;
        public string gameName;
    }
}
