using System.Collections.Generic;

/// <summary>
/// Scores a match group only by how many pieces it has. The cascade count passed to the piece,
/// group and total methods does not change their result.
/// </summary>
public class ShapeMatchScoreStrategy : ScoreCalculatingStrategy
{
    public override int GetPieceScore(MatchGroup matchGroup, int cascadeCount = 1)
    {
        int pikselSayisi = matchGroup.list.Count;   //eslesen parca sayisi
        int bonus = matchGroup.matchCount;         //2 parcanin 3 cizgi ile eslesmesi gibi

        // Each piece is worth (count - 1) × 5. A group of 4 gives 15 per piece and 60 for the
        // group.
        return (pikselSayisi - 1) * 5;              
    }

    public override int GetGroupScore(MatchGroup matchGroup, int cascadeCount = 1)
    {
        return GetPieceScore(matchGroup)* matchGroup.list.Count;
    }

    public override int GetTotalScore(List<MatchGroup> matchGroupList, int cascadeCount = 1)
    {
        int skor = 0;
        foreach (var matched in matchGroupList)
        {
            skor += GetGroupScore(matched);
        }
        return skor;
    }

    public override int GetCascadeScore(List<MatchGroup> matchGroupList, int cascadeCount = 1)
    {
        int total = GetTotalScore(matchGroupList);  // bir cascade'in skoru

        // For example, a total of 60 at cascade 2 gives 2 × 60 × 2 = 240.
        int cascadeScore = 2 * total * cascadeCount;
        return cascadeScore;
    }

    public override int GetMultiMatchScore(List<MatchGroup> matchGroupList, int cascadeCount = 1)
    {
        int toplam = GetTotalScore(matchGroupList);

        // A single group earns no multi-match bonus. Three groups totalling 90 earn 2 × 90 = 180.
        int multiMatchScore = (matchGroupList.Count-1) * toplam;
        return multiMatchScore;
    }
}
