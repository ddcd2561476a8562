/*
 * Derives three star thresholds from a level's score target.
 */
using System;

[Serializable]
public class ScoresData
{
    public int     Stars;
    public int     StarPoints;
    public int[]   StarPointsNeeded;

    public ScoresData(int scores)
    {
        StarPoints        = 0;
        StarPointsNeeded  = new int[3];

        // A target of zero or less falls back to 2000.
        if (scores <= 0)
            scores = 2000;

        // first two star goals are rounded down to tens
        float firstStar   = scores * 0.65f;
        firstStar        /= 10f;
        float secondStar  = scores * 0.8f;
        secondStar       /= 10f;

        // Example: scores 1234 gives 802.1 / 10 = 80.21, truncated to 80, so 800, and 987.2 / 10 =
        // 98.72, so 980. The third star needs 1234.
        StarPointsNeeded[0] = (int)firstStar * 10;
        StarPointsNeeded[1] = (int)secondStar * 10;
        StarPointsNeeded[2] = scores;

        Stars             = 0;
    }
}
