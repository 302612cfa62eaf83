/*
 * Fills one row of the monster list from a group: the first member supplies the name, level and
 * thumbnail, and the count shows the group size. In the battle's last phase, the level text
 * becomes a red BOSS for the phase's main monster type and Lv??? for any other type.
 */
using UnityEngine;
using System;
using System.Linq;

public class MonsterListItem : MonoBehaviour
{

    [SerializeField]
    private TextMesh nameText;

    [SerializeField]
    private TextMesh levelText;

    [SerializeField]
    private TextMesh countText;

    [SerializeField]
    private exSprite enemyThumb;

    private CharacterBase owner;

    public void Initialize(Menu_MonsterList.MonsterGroup group)
    {
        // First throws on an empty group, so groups must have at least one member.
        owner = group.members.First();

        nameText.text = owner.DisplayName;
        levelText.text = "Lv" + (owner.Parameter as MonsterParameter).Level;
        countText.text = "x" + group.members.Count();
        SetEnemyThumbnail(owner.CharacterType);

        if (IsFinalPhase)
        {
            SetLastEnemiesText();
        }
    }

    private void SetEnemyThumbnail(CHARA_TYPE type)
    {
        // The thumbnail is looked up by type and variation; when none is found, the sprite keeps
        // its previous texture and size.
        var thumbnail = MonsterThumbnailHelper.I.GetThumbnail(type, (owner as Monster).VariationNo);
        if (thumbnail != null)
        {
            enemyThumb.renderer.material.mainTexture = thumbnail;
            enemyThumb.width = thumbnail.width;
            enemyThumb.height = thumbnail.height;
            enemyThumb.Commit();
        }
    }

    private bool IsFinalPhase
    {
        get
        {
            // Example: with 3 phases, only CurrentPhaseId 2 counts as final.
            if (BattleManager.I.CurrentPhaseId != BattleManager.I.BattleData.Phases.Count - 1)
            {
                return false;
            }

            return true;
        }
    }

    private void SetLastEnemiesText()
    {
        // Compares by type against the last phase's main monster, so every member of that type
        // shows BOSS.
        var unknown = BattleManager.I.BattleData.Phases.Last().MainMonster != owner.CharacterType;

        if (unknown)
        {
            levelText.text = "Lv???";
        }
        else
        {
            levelText.color = Color.red;
            levelText.text = "BOSS";
        }
    }
}
