using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J28–J31: the animation test, the trailer, the map tools and the scene effect scripts.
public class DevSceneTests
{
    private static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }

    /// <summary>
    /// FirstOrDefault gives null when no line starts with the prefix, so a missing object shows up
    /// as a null comparison rather than an exception.
    /// </summary>
    private static string Line(List<string> screen, string start) { return screen.FirstOrDefault(l => l.StartsWith(start)); }

    [Fact]
    public void AnimationTestCastsTheChosenSpellOnTheClickedTileAndMovesTheTestCharacters()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server, scene: 3))
        {
            // Cells can only be clicked once the 100-cell grid exists.
            player.WaitFor("Map: grille 100 cases");
            // Clicking tile x 3, z 4 spawns the first spell there at height 0.5 and makes both
            // targets and the hero play their animations.
            player.Do("cell 3 4");
            player.WaitFor("Spell1(Clone): TestAnimation position (3, 0.5, 4)");
            player.WaitFor("Target1: animation Hit");
            player.WaitFor("Target2: animation Hit");
            player.WaitFor("Hero: animation déclencheurs Attack1");

            // Alpha2 selects the second spell before the next tile click.
            player.Do("key Alpha2");
            player.Do("cell 5 5");
            List<string> screen = player.Show();
            Assert.Contains("Spell2(Clone): TestAnimation position (5, 0.5, 5)", screen.First(l => l.StartsWith("Spell2")));
            // Right after the cast, the second spell has dimmed the light to 0.25 and moved the
            // camera away from its resting position; the next two waits show both coming back.
            Assert.StartsWith("Directional Light: lumière 0.25", Line(screen, "Directional Light"));
            Assert.DoesNotContain("position (-2.57, 17.32, -2.57)", Line(screen, "CameraRig/Main Camera"));
            player.WaitFor("CameraRig/Main Camera", "position (-2.57, 17.32, -2.57)");
            player.WaitFor("Directional Light: lumière 1 ");
            player.Do("key Alpha3");
            player.Do("cell 4 4");
            // The third spell puts nothing on the clicked tile (4, 4).
            Assert.DoesNotContain(player.Show(), l => l.Contains("position (4, 0.5, 4)"));

            // Each D press toggles the body: the first adds a mage body clone, the second restores
            // the warrior body and removes the clone.
            player.Do("key D");
            player.WaitFor("Hero/Body2(Clone): corps corps_mage");
            player.Do("key D");
            player.WaitFor("Hero/Body: corps corps_guerrier");
            Assert.DoesNotContain(player.Show(), l => l.Contains("Body2"));

            player.Do("key RightArrow");
            // Fly Forward is already set when the key has been handled; it is cleared only after
            // the dragon arrives at (8, 0.5, 7) facing 90 degrees.
            Assert.Contains(player.Show(), l => l == "Dragon: animation Fly Forward=oui");
            player.WaitFor("Dragon: PlayerController position (8, 0.5, 7) rotation (0, 90, 0)");
            player.WaitFor("Dragon: animation Fly Forward=non");
            // The cube's line after 0.2 s must differ, which shows that TestMove keeps moving it.
            string cube = Line(player.Show(), "Cube: TestMove");
            player.Do("wait 0.2");
            Assert.NotEqual(cube, Line(player.Show(), "Cube: TestMove"));
        }
    }

    [Fact]
    public void TrailerPlaysItsAnimationEventsThenGoesBackToTheMenu()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server).Download())
        {
            // The trailer starts from the login screen and plays its animation events before the
            // title goes and the animation ends.
            player.Click("Canvas/LoginScreen/Trailer");
            player.WaitFor("Character: animation Trailer");
            player.WaitFor("Character/Model: animation déclencheurs Trailer1");
            player.WaitFor("Character/Model/Aura(Clone): lumière 2");
            player.WaitGone("Canvas/Title");
            player.WaitGone("Character: animation Trailer");
            // After the trailer, the fade stays at 1 with no animation running, and the login
            // screen's trailer button is back.
            player.WaitFor("Canvas/Fade: fondu 1");
            Assert.DoesNotContain(player.Show(), l => l.StartsWith("Canvas/Fade: animation"));
            player.WaitFor("Canvas/LoginScreen/Trailer/Text", "Bande-annonce");
        }
    }

    [Fact]
    public void MapToolsSnapTheTilesAndRemoveOnlyTrueDuplicates()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server, scene: 4))
        {
            // The scene is ready once the gizmo grid has drawn its 62 lines and the objects to
            // check are placed.
            player.WaitFor("~~ GIZMO GRID ~~: grille gizmo 62 lignes");
            player.WaitFor("Grid/ground_cube_grass (2): PlaceGridObject position (2, 0, 4)");
            player.WaitFor("Decorations/tree_1 (3): PlaceDecorationObject");
            // Duplicates are judged within one kind of object: grass (4) and tree_1 (2) share (1,
            // 1, 12), and grass (5) and tree_1 (3) share (11, 1, 2), yet all four stay.
            player.Click("Inspector/GridDuplicates");
            player.Click("Inspector/DecorationDuplicates");
            List<string> screen = player.Show();
            Assert.DoesNotContain(screen, l => l.StartsWith("Grid/ground_cube_grass (3):") || l.StartsWith("Decorations/tree_1 (1):"));
            foreach (string kept in new[] { "Grid/ground_cube_grass (1): PlaceGridObject position (1, 0, 0)", "Grid/ground_cube_grass (4): PlaceGridObject position (1, 1, 12)",
                "Grid/ground_cube_grass (5): PlaceGridObject position (11, 1, 2)", "Decorations/tree_1: PlaceDecorationObject position (3, 0.5, 3)",
                "Decorations/tree_1 (2): PlaceDecorationObject position (1, 1, 12)", "Decorations/tree_1 (3): PlaceDecorationObject position (11, 1, 2)" })
            {
                Assert.Contains(screen, l => l.StartsWith(kept));
            }
        }
    }

    [Fact]
    public void SceneEffectScriptsRunFrameByFrame()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server, scene: 5))
        {
            // Waiting for the combined mesh ensures the scene's start scripts have run before the
            // first snapshot.
            player.WaitFor("Map/Decor/New Game Object[0]: maillage combiné de 2");
            List<string> before = player.Show();
            foreach (string shown in new[] { "Map/Decor/New Game Object[1]: maillage combiné de 1", "Map/Decor/sign_1: PlaceDecorationObject",
                "Directional Light: lumière 0.8 RGBA(1.000, 0.900, 0.800, 1.000) rotation (50, 330, 0)", "Main Camera: caméra orthographique rect 0,0 1x1",
                "Compass: RotateCamera position (0, 0, 0) rotation (20, 30, 0)", "Canvas: ajustement largeur/hauteur 1", "Canvas/Panel/Content: taille du parent 300x420",
                "Effects/PortalLight: lumière", "Effects/Aura/Spark: RemoveAfterDelay position (0, 0, 0) rotation (0, 0, 0) échelle (2, 2, 2)", "FPS: compteur \"" })
            {
                Assert.Contains(before, l => l.StartsWith(shown));
            }
            // These objects must be gone or absent once the scene has started.
            Assert.DoesNotContain(before, l => l.StartsWith("MenuCamera") || l.Contains("rock_") || l.Contains("EmptyTile") || l.Contains("BreakPrefabConnection"));
            player.Do("wait 0.3");
            List<string> after = player.Show();
            // Each of these lines includes a value that moves, so a difference between the two
            // snapshots taken 0.3 s apart proves that its script runs every frame.
            foreach (string moving in new[] { "Map: ciel ciel_nuit rotation", "Map/Torch: lumière", "Map/Tree: WindSimulation", "Map/Crystal: Rotate360" })
            {
                Assert.NotEqual(Line(before, moving), Line(after, moving));
            }
            // The fireball is spawned with a removal delay, then has to disappear.
            player.WaitFor("Effects/Launcher/Fireball(Clone): RemoveAfterDelay");
            player.WaitGone("Effects/Launcher/Fireball(Clone)");
            // The main camera switches from orthographic to perspective, and MenuCamera appears
            // only after that.
            player.WaitFor("Main Camera: caméra perspective");
            after = player.Show();
            Assert.Contains(after, l => l.StartsWith("MenuCamera: caméra"));
            // These effects must have removed themselves by now.
            Assert.DoesNotContain(after, l => l.StartsWith("Effects/Effect11") || l.StartsWith("Effects/Glow") || l.StartsWith("Effects/Portal"));
            // The spark, scaled by 2 at start, is also removed after its delay.
            player.WaitGone("Effects/Aura/Spark");
        }
    }

    [Fact]
    public void FabrikSolverReachesATargetInReachAndStretchesTowardOneOutOfReach()
    {
        // The chain is stored end first: chain[0] is the end that follows the target, chain[2] is
        // the root at the origin, and the two bones of length 1 give a reach of 2.
        Vector3[] chain = { new Vector3(2, 0, 0), new Vector3(1, 0, 0), Vector3.zero };
        float[] bones = { 1, 1 };
        FABRIKSolver.SolveFabrik(ref chain, ref bones, new Vector3(1, 1, 0), 2, 10);
        // The target (1, 1, 0) lies about 1.41 from the root, within reach 2, so the end lands on
        // it while the root stays put and both bones keep length 1.
        Assert.True(Near(chain[0], new Vector3(1, 1, 0)) && Near(chain[2], Vector3.zero), string.Join(" ", chain));
        Assert.True(Mathf.Abs(Vector3.Distance(chain[0], chain[1]) - 1) < 0.01f && Mathf.Abs(Vector3.Distance(chain[1], chain[2]) - 1) < 0.01f);

        FABRIKSolver.SolveFabrik(ref chain, ref bones, new Vector3(0, 5, 0), 2, 10);
        // The target (0, 5, 0) lies at 5, beyond reach, so the chain straightens towards it: end
        // at (0, 2, 0), middle at (0, 1, 0).
        Assert.True(Near(chain[0], new Vector3(0, 2, 0)) && Near(chain[1], new Vector3(0, 1, 0)), string.Join(" ", chain));
    }
}
