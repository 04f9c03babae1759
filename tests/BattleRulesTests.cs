using System.Collections.Generic;
using System.Linq;
using Xunit;

// The battle rules, on entities the game itself builds (scene 0 in this process).
public class BattleRulesTests : IClassFixture<InProcessGame>
{
    /// <summary>A w×h map of walkable cells, team 1 starting on the left column, team 2 on the right.</summary>
    private static ModelBattle Battle(int w, int h, params BattleEntityModel[] entities)
    {
        SessionInfoModel.getInstance().setPseudo("Tester");
        ModelMap map = new ModelMap();
        for (int x = 0; x < w; x++)
        {
            for (int y = 0; y < h; y++)
            {
                map.modelGridObjects.Add(new ModelGridObject(x * 100 + y, 1, x, 0, y, "prefabs_maps_base", "grass", ModelGridObject.IsAccessibleEnum.yes, x == 0 ? 1 : x == w - 1 ? 2 : 0, 0, 0, 0));
            }
        }
        ModelBattle battle = new ModelBattle(UnityEngine.Object.FindObjectOfType<LoginEventManager>());
        battle.setMap(map);
        battle.setEntitiesPosition(entities.ToList());
        return battle;
    }

    private static string Path(ModelBattle battle, int moverId, int x, int y, List<Obstacle> obstacles)
    {
        ModelEntity mover = battle.getEntity(moverId);
        return string.Join(" ", Pathfinder.findShortestPath(mover, battle.getMap(), battle, mover.getX(), mover.getY(), x, y, obstacles).Select(n => n.X + "," + n.Y));
    }

    [Fact]
    public void PathsGoAroundTheCellsAnEnemyTacklesFrom()
    {
        // A Bouftou (team 1, 6 PM) walks to (2,2) past an enemy Bouftou. Leaving a cell next to the
        // enemy costs the PM the tackle takes, so the shortest path keeps clear of it; the cells
        // first queued through the dear route are re-prioritised when the cheap one reaches them.
        foreach (var (enemyY, expected) in new[] { (1, "2,2 1,2 0,2 0,1 0,0"), (0, "2,2 1,2 1,1 0,1 0,0") })
        {
            ModelBattle battle = Battle(4, 3, new BattleEntityModel(1, true, 1, 1, 0, 0, -1, ""), new BattleEntityModel(2, true, 1, 2, 2, enemyY, -1, ""));
            battle.getEntity(1).getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.PM).setCurrentValue(6);
            Assert.Equal(expected, Path(battle, 1, 2, 2, new List<Obstacle> { new Obstacle(2, enemyY, true) }));
        }
    }

    [Fact]
    public void ASpellWithoutATargetLimitIsCastAgainOnTheSameTarget()
    {
        ModelBattle battle = Battle(3, 1, new BattleEntityModel(1, true, 1, 1, 0, 0, -1, ""), new BattleEntityModel(2, true, 1, 2, 2, 0, -1, ""));
        SpellState state = new SpellState(battle.getEntity(1), new ModelSpell { nbbyturn = 0, nbbytarget = 0 }, 1);
        state.applyLaunchOnTarget(battle.getEntity(2));
        Assert.True(state.canLaunchOnTarget(battle.getEntity(2), false));
    }

    [Fact]
    public void TheHeightBetweenTwoCellsStaysBetweenTheirHeights()
    {
        ModelBattle battle = Battle(2, 2);
        battle.getMap().getMapData(1, 1).y = 2;
        Assert.Equal(1f, battle.getMap().getElevationInterpolation(0.5f, 0.5f));
    }
}
