using UnityEngine;

/// <summary>
/// What a spell cast needs to know about its launcher: a battle entity or the animation test's entity.
/// </summary>
public interface ISpellLauncher
{
    bool isSpellLauncherAlive();
    Characteristics getSpellLauncherCharacteristics();
    int getTeamId();
    bool isMob();
    GameObject getVisualPrefab();
    int getX();
    int getY();
    int getClassId();
}
