/// <summary>
/// Told by ModelEntity when an entity moves.
/// </summary>
public interface IModelEntityEventListener
{
    void onPositionChanged(ModelEntity entity, int newX, int newY, bool forceClear);
    void onMovementStart(ModelEntity entity);
    void onMovementFinished(ModelEntity entity);
}
