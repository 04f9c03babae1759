/// <summary>
/// Animations an entity plays; TRIGGER plays the animator trigger named by the animation instead.
/// </summary>
public enum AnimationTypeEnum
{
    TAKE_DAMAGE, TRIGGER
}
