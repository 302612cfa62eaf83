/*
 * Fills one ranking row from a RankingElement: rank, name, score with a "pt" suffix, and for ranks
 * 1 to 3 a rank icon loaded from Resources under RankIconLocator. A rank of 0 clears the row, and
 * SetOutOfRank shows a localized out-of-rank label in place of the number. ChangeFrameColor swaps
 * the row background between the normal and own-rank sprites. rankIcon tracks the row's only icon,
 * which every path releases before creating a new one.
 */
using UnityEngine;

public class RankingContents : MonoBehaviour
{

    public exSpriteFont Rank;
    public exSpriteFont Name;
    public exSpriteFont Score;

    public Transform RankIconLocator;

    private GameObject rankIcon; // 生成した

    // Setting.
    public void Set(RankingElement elem)
    {
        if (elem.userRanking == 0)
        {
            Clean();
            return;
        }

        // Ranks 1 to 3 load Ranking/Rank1 to Ranking/Rank3. Any other non-zero rank, negatives
        // included, drops the icon.
        if (0 < elem.userRanking && elem.userRanking <= 3)
            CreateIcon(elem.userRanking);
        else
            ReleaseIcon();

        // The number is hidden for every rank up to 3, where the icon stands in, and for negative
        // values. The text is still written in those cases.
        Rank.enabled = (elem.userRanking > 3);
        Rank.text = elem.userRanking.ToString();
        Name.text = elem.userName.ToString();
        Score.text = elem.userScore.ToString() + "pt";
    }


    private void CreateIcon(int rank)
    {
        // Releasing first keeps a single icon per row when Set is called again.
        ReleaseIcon();

        var p = Instantiate(Resources.Load("Ranking/Rank" + rank)) as GameObject;
        p.transform.parent = RankIconLocator.transform;
        p.transform.localPosition = Vector3.zero;

        rankIcon = p;
    }

    private void ReleaseIcon()
    {
        if (rankIcon != null)
        {
            Destroy(rankIcon);
            rankIcon = null;
        }
    }

    /// <summary>
    /// 情報クリア
    /// </summary>
    public void Clean()
    {
        this.Rank.text = string.Empty;
        this.Name.text = string.Empty;
        this.Score.text = "0pt";
        ReleaseIcon();
    }

    /// <summary>
    /// 圏外表示
    /// </summary>
    public void SetOutOfRank(RankingElement elem)
    {
        Rank.text = GameString.GetString("RANKING_OUT_OF_RANK");
        Name.text = elem.userName.ToString();
        Score.text = elem.userScore + "pt";

        ReleaseIcon();
    }

    /// <summary>
    /// ハイライト色変更
    /// </summary>
    public void ChangeFrameColor(bool isMyRank)
    {
        var sprite = gameObject.GetComponent<exSprite>();

        if (sprite != null)
        {
            var myRankBgIndex = sprite.atlas.GetIndexByName("rankbg_your");
            var rankBgIndex = sprite.atlas.GetIndexByName("rankbg");
            // Both sprite indices are looked up by name in the sprite's current atlas on each
            // call.
            sprite.SetSprite(sprite.atlas, isMyRank ? myRankBgIndex : rankBgIndex, false);
            sprite.Commit();
        }
    }
}
