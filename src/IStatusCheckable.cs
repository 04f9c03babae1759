/// <summary>
/// A connection whose state StatusTextDisplay shows (OK / NOK).
/// </summary>
public interface IStatusCheckable
{
    bool getStatus();
}
