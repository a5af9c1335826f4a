/*
 * Abstract set of scoring rules that turn match groups into points, with an optional cascade count
 * that defaults to 1.
 */
using System.Collections.Generic;

public abstract class ScoreCalculatingStrategy
{
    public abstract int GetPieceScore(MatchGroup matchGroup, int cascadeCount = 1);
    public abstract int GetTotalScore(List<MatchGroup> matchGroupList, int cascadeCount = 1);
    public abstract int GetGroupScore(MatchGroup matchGroup, int cascadeCount = 1);
    public abstract int GetCascadeScore(List<MatchGroup> matchGroupList, int cascadeCount = 1);
    public abstract int GetMultiMatchScore(List<MatchGroup> matchGroupList, int cascadeCount = 1);
}
