/// <summary>
/// Told by a BattleActionToAnimate when it has finished, with the frame time it did not use.
/// </summary>
public interface IActionAnimationEventListener
{
    void onAnimationFinished(float remainingTime);
}
