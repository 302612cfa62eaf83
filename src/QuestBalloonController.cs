/*
 * Spawns one balloon prefab under each locator and fills it from the quest group whose list index
 * equals the number in the locator's name, then animates it in. OpenBalloons removes earlier
 * balloons and works out each balloon's group id and whether its labels are held back. It then
 * runs a staggered scale-in; when the last balloon finishes, every balloon not in group 1 starts a
 * looping bob and shadow pulse. Held-back labels collect in m_LateActiveLabelList, and
 * SetActiveLabels switches them later and may play an unlock sound flagged during OpenBalloons.
 * Spawned balloons are tracked in m_BalloonListItems and removed by DestryBalloons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestBalloonController : MonoBehaviour
{
    // Prefab
    [SerializeField]
    private GameObject m_ListItemBalloonPrefab;

    // 吹き出しのoriginal名
    private string bln_name_suffix = "ButtonBalloon";

    // 待機動作
    private float m_NewIconSec = 1.5f;
    /// <summary>
    /// Both idle tweens use this ease, with m_NewIconSec as the one-way duration of their
    /// ping-pong.
    /// </summary>
    private iTween.EaseType m_NewIconEaseType = iTween.EaseType.easeInCubic;

    // 生成された吹き出し配列
    private List<GameObject> m_BalloonListItems = new List<GameObject>();

    // Animationハッシュ
    private GameObject m_AnimationHash = null;

    // 後から表示するラベル
    private List<GameObject> m_LateActiveLabelList = new List<GameObject>();

    // ラベルを開放した時の音再生
    private bool m_IsBalloonSe = false;

    /// <summary>
    /// 吹き出し表示
    /// </summary>
    /// <param name="locators"></param>
    /// <param name="balloonModelList"></param>
    /// <param name="locNameSfx"></param>
    /// <param name="callback"></param>
    public void OpenBalloons(List<Transform> locators, List<QuestBalloonModel> balloonModelList, string locNameSfx, Action callback = null)
    {
        // Reset before building, so only balloons created in this call can request the unlock
        // sound.
        m_IsBalloonSe = false;

        // 吹き出し削除
        DestryBalloons();

        // ラベル初期化
        if (m_LateActiveLabelList == null)
            m_LateActiveLabelList = new List<GameObject>();

        // Labels from an earlier call are dropped, so SetActiveLabels only touches the new
        // balloons.
        m_LateActiveLabelList.Clear();

        // 吹き出し生成
        foreach (var t in locators)
        {
            // The locator is switched on first and switched off again below if no quest group
            // matches it.
            t.gameObject.SetActive(true);

            // 吹き出し生成
            GameObject bln = Instantiate(m_ListItemBalloonPrefab) as GameObject;
            if (bln == null) continue;

            // init
            bln.SetActive(true);

            // DestryBalloons only destroys objects that carry exactly this name.
            bln.name = bln_name_suffix;

            // Locator配下のプラス座標へ格納
            bln.transform.parent = t;
            bln.transform.ClearLocal();

            // 伸ばす
            bln.transform.localScale = new Vector3(0, 0, 1);

            // 本当のServer-side-ID
            var lcID = int.Parse(t.name.Replace(locNameSfx, string.Empty));

            // QuestGroupID
            var questGrpId = 0;
            // sum adds userStatus over every quest in the matched group and decides the group id
            // and label handling below.
            var sum = 0;
            var showLabels = true;

            var curBalloon = (QuestBalloonModel)null;

            // lcID is the locator name with locNameSfx removed. For example, suffix "Loc" and name
            // "Loc3" give 3, and the loop picks balloonModelList[3]. An index below 0 or at or
            // past Count leaves curBalloon null, and a name that is not a number makes int.Parse
            // throw.
            for (var i = 0; i < balloonModelList.Count; i++)
            {
                var balloon = balloonModelList[i];
                if (i == lcID)
                {
                    curBalloon = balloon;
                    break;
                }
            }

            if (curBalloon == null)
            {
                t.gameObject.SetActive(false);
            }
            else
            {
                foreach (var q in curBalloon.quests)
                    sum += q.userStatus;

                // Group id 1 is chosen when the sum equals nine times the quest count, for example
                // 27 for three quests.
                if (sum == curBalloon.quests.Count * 9)
                {
                    questGrpId = 1;
                }
                else
                {
                    questGrpId = 0;

                    // In group 0, showLabels always ends false. Either this comparison fails, or
                    // it matches and is cleared after the labels are queued for SetActiveLabels.
                    // The match needs nine times one less than the count, for example 18 for three
                    // quests or 0 for one quest. Only group 1 passes true to SetData.
                    showLabels = (sum == (curBalloon.quests.Count - 1) * 9);

                    if (showLabels)
                    {
                        showLabels = false;

                        var listItemComponent = bln.GetComponent<ListItemQuestBalloon>();
                        foreach (var label in listItemComponent.Labels)
                        {
                            if (label == null)
                                continue;

                            // テキスト表示で参照するラベル
                            m_LateActiveLabelList.Add(label);
                        }

                        // テキスト表示で開放動作のSE再生
                        if (!m_IsBalloonSe)
                        {
                            // The sound is flagged only for a one-quest group with no quest at a
                            // non-zero status, and only when CheckTutorial for QUEST returns true.
                            // It is flagged at most once per OpenBalloons.
                            var openedQuests = curBalloon.quests.FindAll(m => { return (m.userStatus != 0); });

                            if (curBalloon.quests.Count == 1)
                            {
                                if (openedQuests == null || openedQuests.Count <= 0)
                                {
                                    if (Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.QUEST))
                                    {
                                        m_IsBalloonSe = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // 吹き出し内部ステート設定
                bln.GetComponent<ListItemQuestBalloon>().SetData(lcID, questGrpId, showLabels);

                // Only balloons that matched a quest group are tracked, so only they are scaled
                // in, animated and later destroyed by DestryBalloons.
                m_BalloonListItems.Add(bln);
            }
        }


        // サイズアニメーション
        CellAnimation(m_BalloonListItems, "ScaleIn", () => 
        {
            // Runs once, from the oncomplete of the last balloon's scale-in.
            m_BalloonListItems.ForEach(bln => {
                // 待機動作の基準位置
                Vector3 basepos = bln.transform.localPosition;

                // Group 1 balloons stay still. All others get the bob and the shadow pulse.
                ListItemQuestBalloon itemBln = bln.GetComponent<ListItemQuestBalloon>();

                // NEWのも完全開放状態(アップダウンしない)
                if (itemBln.CurrentGrp.id != 1)
                {
                    // Random.value gives an offset between 0 and 1 second, which puts the balloons
                    // out of step. A balloon's bob and shadow share the offset, so they stay in
                    // step with each other.
                    float pbInt = UnityEngine.Random.value; // わずかに時間をずらす

                    // 待機動作
                    StartCoroutine(LocalPosUpdown(itemBln.FloatTarget, basepos, pbInt));
                    StartCoroutine(LocalScaleUpdown(itemBln.ShadowObj, Vector3.one, pbInt));
                }
            });
            
            // The caller's callback runs right after the idle coroutines are started, before their
            // offsets have elapsed.
            if (callback != null)
            {
                // コールバック
                callback();
            }
        });
    }

    /// <summary>
    /// Destroys tracked balloons that still exist and still carry the name set in OpenBalloons,
    /// then empties the list in every case.
    /// </summary>
    public void DestryBalloons()
    {
        if (m_BalloonListItems.Count > 0)
        {
            foreach (var bln in m_BalloonListItems)
            {
                if (bln != null)
                {
                    // Objects under a different name are left in the scene but are still dropped
                    // from the list.
                    if (bln.name.Equals(bln_name_suffix))
                        Destroy(bln);
                }
            }
        }

        m_BalloonListItems.Clear();
    }

    public void SetActiveBalloons(bool state)
    {
        m_BalloonListItems.ForEach(bln =>
        {
            // The null test uses Unity's overloaded equality, so balloons that were already
            // destroyed are skipped.
            if (bln != null && bln.gameObject != null)
            {
                bln.gameObject.SetActive(state);

                var balloon = bln.GetComponent<ListItemQuestBalloon>();

                // 3Dモデル・他の子オブジェクト管理を吹き出しに一任
                balloon.SetActive(state);
            }
        });
    }

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield at once. With a delay of zero or
    /// less and queued labels, the change happens within this call.
    /// </summary>
    public void SetActiveLabels(bool state, float delay)
    {
        StartCoroutine(SetActiveLabelsDelay(state, delay));
    }

    private IEnumerator SetActiveLabelsDelay(bool state, float delay)
    {
        // With no queued labels the coroutine ends before the sound check, so a flagged unlock
        // sound stays pending.
        if (0 >= m_LateActiveLabelList.Count)
            yield break;
        

        if (delay > 0)
            yield return new WaitForSeconds(delay);
        
        m_LateActiveLabelList.ForEach(label =>
        {
            if (label != null)
                label.SetActive(state);
        });

        // テキスト表示中に音再生
        if (m_IsBalloonSe)
        {
            // The flag is cleared before playing, so the sound plays at most once per OpenBalloons
            // however often this runs.
            m_IsBalloonSe = false;

            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.BalloonUnlock, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Coroutine overload. It does nothing unless started with StartCoroutine, and it then destroys
    /// the balloons after the delay.
    /// </summary>
    public IEnumerator DestryBalloons(float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        DestryBalloons();
    }

    // 吹き出しアニメーション
    private void CellAnimation(List<GameObject> cells, string mode, Action callback = null)
    {
        // With no cells nothing is tweened and callback is never called, so OpenBalloons' idle
        // motion and caller callback are skipped too.
        if (cells == null || cells.Count == 0) return;

        var cnt = 0;
        // All cells share one time, and each cell's delay grows with its position, so the last
        // cell finishes last. For four cells the delays are 0.05, 0.10, 0.15 and 0.20 seconds, and
        // the last ends at 0.70 seconds, which is when callback fires.
        m_AnimationHash = cells[cells.Count - 1];

        cells.ForEach(obj =>
        {
            switch (mode)
            {
                case "ScaleIn":
                    // Each cell restarts from zero width and height with depth 1 before growing to
                    // 1 on x and y.
                    obj.transform.localScale = new Vector3(0, 0, 1);
                    cnt++;

                    iTween.ScaleTo(obj, iTween.Hash(
                        "x", 1.0f,
                        "y", 1.0f,
                        "time", 0.5f,
                        "delay", cnt * 0.05f,
                        "oncomplete", (Action)(() =>
                        {
                            // Only the oncomplete of the remembered last cell passes this check,
                            // so callback runs once.
                            if (m_AnimationHash.Equals(obj))
                            {
                                if (callback != null)
                                    callback();
                            }
                        })
                    ));

                    break;
            }
        });
    }

    // 吹き出し待機動作
    private IEnumerator LocalPosUpdown(GameObject obj, Vector3 basepos, float delay)
    {

        // Waits out the random offset, then gives up if the target was destroyed in the meantime.
        yield return new WaitForSeconds(delay);

        if (obj == null)
            yield break;

        iTween.ValueTo(obj, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", m_NewIconSec,
            "looptype", iTween.LoopType.pingPong,
            "easetype", m_NewIconEaseType,
            "onupdate", new Action<float>((float value) =>
            {
                // value ping-pongs between 0 and 1, so the object rises up to 10 units above
                // basepos and back. basepos was read after the scale-in finished.
                obj.transform.localPosition = basepos + (Vector3.up * value * 10);
            })
        ));
    }

    // 吹き出し影待機動作
    private IEnumerator LocalScaleUpdown(GameObject obj, Vector3 basescale, float delay)
    {

        yield return new WaitForSeconds(delay);

        if (obj == null)
            yield break;

        iTween.ValueTo(obj, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", m_NewIconSec,
            "looptype", iTween.LoopType.pingPong,
            "easetype", m_NewIconEaseType,
            "onupdate", new Action<float>((float value) =>
            {
                // Adds value/5 to x and y only. With basescale one, the shadow swings between 1
                // and 1.2 on x and y while z stays 1.
                obj.transform.localScale = basescale + new Vector3(1, 1, 0) * value / 5;
            })
        ));
    }
}
