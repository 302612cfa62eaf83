/// <summary>
/// Ranking entry of rank, name and score. The parameterless constructor zeroes it, and
/// RankingContents.Set shows that as an empty row.
/// </summary>
public class RankingElement
{
    public int userRanking;
    public string userName;
    public int userScore;

    public RankingElement(int rank, string name, int score)
    {
        userRanking = rank;
        userName = name;
        userScore = score;
    }

	public RankingElement()
	{
		Clear ();
	}

	public void Clear()
	{
		userRanking = 0;
		userName = string.Empty;
		userScore = 0;
	}
}
