/// <summary>
/// An instant action that, when updated, writes the received turn number into the battle data held
/// by the given event manager.
/// </summary>
public class TurnNumberSynchronization : NoDurationAction
{
    private LoginEventManager gameEventManager;
    private int turnNumber;
    public TurnNumberSynchronization(LoginEventManager gameEventManager, int turnNumber)
    {
        this.gameEventManager = gameEventManager;
        this.turnNumber = turnNumber;
    }
    public override void update()
    {
        gameEventManager.getBattleData().setTurnNumber(turnNumber);
    }
}
