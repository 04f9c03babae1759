/// <summary>
/// Which entity a MovedEntityAnimation moves.
/// </summary>
public enum MovedEntityAnimationType
{
    LAUNCHER, TARGET
}
