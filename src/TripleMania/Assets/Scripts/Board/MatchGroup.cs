/*
 * Groups board cells in a list, paired with a separate matchCount integer.
 */
using System.Collections.Generic;

public class MatchGroup
{
    public List<BoardCell> list = new List<BoardCell>();
    public int matchCount;
}
