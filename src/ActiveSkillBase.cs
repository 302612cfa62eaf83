/*
 * Abstract base for an active skill component: the two-argument Init stores the owning Player
 * before calling the subclass's Init, so subclasses can already read Owner there.
 */
using UnityEngine;

public abstract class ActiveSkillBase : MonoBehaviour
{
  protected Player Owner;

  public void Init(Player player, ActiveSkillParameter param)
  {
    Owner = player;
    Init(param);
  }

  public abstract void Init(ActiveSkillParameter param);

  public abstract void UpdateIndicator(Vector3 dir, float Power);

  public abstract Vector3 GetTargetPos(Vector3 dir, float Power);

  public abstract void Slingshot(Vector3 targetPos, System.Action onComplete = null);

  public abstract bool IsSlingShoting();
}
