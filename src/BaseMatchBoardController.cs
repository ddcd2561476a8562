/*
 * Board-wide limits shared by the statistic windows: a level gives at most MAX_STARS stars.
 */
public class BaseMatchBoardController
{
    public const int MAX_STARS = 3;
}
