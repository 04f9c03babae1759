using System.Collections.Generic;

/// <summary>
/// What the target calculation needs to know about the battle: the map and who stands where.
/// </summary>
public interface IMapBattleKnowledge
{
    ISpellLauncher getCharacterAtPosition(int x, int y);
    ModelMapRuntime getMap();
    List<ModelEntity> getAliveAllies(ISpellLauncher referenceEntity);
    List<ModelEntity> getAliveEnemies(ISpellLauncher referenceEntity);
}
