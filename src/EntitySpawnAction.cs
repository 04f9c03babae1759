/// <summary>
/// Places a spawned entity described by a BattleEntityModel into the battle data and, when the
/// model names a parent, links parent and child to each other.
/// </summary>
public class EntitySpawnAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
    private BattleEntityModel model;

    public EntitySpawnAction(LoginEventManager gameEventManager, BattleEntityModel model){
        this.gameEventManager = gameEventManager;
        this.model = model;
    }

    public override void update()
    {
        gameEventManager.getBattleData().setEntityPosition(model);

        // A negative parentEntityId skips linking; for 0 or more, both entities are fetched by id
        // after setEntityPosition has run.
        if (model.parentEntityId >= 0)
        {
            ModelEntity entity = gameEventManager.getBattleData().getEntity(model.entityId);
            ModelEntity parentEntity = gameEventManager.getBattleData().getEntity(model.parentEntityId);
            parentEntity.addChildEntity(entity);
            entity.setParent(parentEntity);
        }
    }
}
