/// <summary>
/// Starts and stops the bull's charge animation by setting the IsMoving and Attack animator flags
/// together; EndRun clears them in reverse order.
/// </summary>
public class Logic_Bull_Animation : CharacterAnimation
{
    public void BeginRun()
    {
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
    }

    public void EndRun()
    {
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), false);
    }
}
