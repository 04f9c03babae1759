/*
 * A fixed ISpellLauncher for playing spell animations on a bare GameObject: it reports class -1,
 * team 2, a living mob with no characteristics, and takes its grid coordinates from the object's
 * position.
 */
using UnityEngine;

public class EntityForAnimationTest : ISpellLauncher
{
    private GameObject appearance;

    

    public EntityForAnimationTest(GameObject appearance)
    {
        this.appearance = appearance;
    }

    public int getClassId()
    {
        return -1;
    }

    public Characteristics getSpellLauncherCharacteristics()
    {
        return null;
    }

    public int getTeamId()
    {
        return 2;
    }

    public GameObject getVisualPrefab()
    {
        return appearance;
    }

    public int getX()
    {
        return (int)appearance.transform.position.x;
    }

    /// <summary>
    /// The grid's second coordinate is the world z, truncated to int.
    /// </summary>
    public int getY()
    {
        return (int)appearance.transform.position.z;
    }

    public bool isMob()
    {
        return true;
    }

    public bool isSpellLauncherAlive()
    {
        return true;
    }
}
