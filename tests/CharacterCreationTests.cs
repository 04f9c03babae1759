using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// J17: character creation (scene 2).
public class CharacterCreationTests
{
    [Fact]
    public void AFemaleThenABeardedMaleHeroAreSentWithTheirNationClassPartsAndColours()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server, scene: 2, workingDirectory: Path.GetTempPath()))
        {
            // The catalogue goes out from its button, each part once; the scene reads it back when
            // it loads again, with an entry the server holds for both sexes.
            player.Click("Canvas/Publish");
            // The catalogue arrives at the server asynchronously, so its size is polled; male and
            // female asset names of one entry count separately towards the 28.
            Until(player, () => AssetNames(server) == 28);
            player.Do("wait 1");
            // Each catalogue entry must come from exactly one POST, so a part published twice
            // makes the request count exceed the entry count.
            lock (server.Server.Http.Requests) Assert.Equal(server.Server.Http.Appearances.Count, server.Server.Http.Requests.Count(r => r == "POST /assets/appearances"));
            // Adds entry 99 with the same cape prefab for both sexes, so the reloaded scene must
            // take an entry the server holds for either sex; the lock guards against the server
            // adding entries from its own thread.
            lock (server.Server.Http.Appearances) server.Server.Http.Appearances.Add(new JObject { ["id"] = 99, ["type"] = 8, ["assetmale"] = "assets/modular/cc_cape.prefab", ["assetfemale"] = "assets/modular/cc_cape.prefab" });
            player.Do("scene 2");
            // The helmet mesh showing means the scene has finished loading with the reread
            // catalogue.
            player.WaitFor("Character/Female/CC_Female_Guerrier_Helmet: maillage");

            player.Click("Canvas/Step1/Nations/South");
            player.Click("Canvas/Step1/Classes/Mage");
            player.Click("Canvas/Step1/Next");
            player.Click("Canvas/Step2/Appearance/Sex/Next");
            player.Click("Canvas/Step2/Appearance/Hair/Next");
            // The hex typed before choosing Hair goes to the skin, as the later line shows with
            // C08060 as skin; once Hair is clicked, the next hex becomes the hair colour.
            player.Type("Canvas/Step2/Colors/Picker/Hex", "C08060");
            player.Click("Canvas/Step2/Colors/Hair");
            player.Type("Canvas/Step2/Colors/Picker/Hex", "102030");
            player.WaitFor("Character/Female/CC_Female_Hair_02: maillage peau C08060 cheveux 102030");
            // The class part also takes both colours, not just the hair mesh.
            Assert.Contains("Character/Female/CC_Female_Mage_Cape: maillage peau C08060 cheveux 102030", player.Show());
            player.Click("Canvas/Step2/Validate");
            Until(player, () => server.Server.Http.Players.Count == 1);
            // The female is sex 1, her hair is the second variant after one Next, her head is the
            // first, and she has no beard, so 0.
            Sent(server, 0, 1, "cc_female_hair_02", "cc_female_head_01", null);

            // Previous on sex returns to the male, and the colours chosen for the female carry
            // over.
            player.Click("Canvas/Step2/Appearance/Sex/Previous");
            player.Click("Canvas/Step2/Appearance/HasBeard");
            player.Click("Canvas/Step2/Appearance/Beard/Next");
            player.WaitFor("Character/Male/CC_Male_Beard_02: maillage peau C08060");
            player.Click("Canvas/Step2/Validate");
            Until(player, () => server.Server.Http.Players.Count == 2);
            // The male gets his own first hair and head, because the Next click changed the
            // female's hair only.
            Sent(server, 1, 0, "cc_male_hair_01", "cc_male_head_01", "cc_male_beard_02");
        }
    }

    /// <summary>The player the server got: nation 2, class 2, its sex, the catalogue ids of its parts (0: none) and its colours.</summary>
    private static void Sent(TestServer server, int index, int sexe, string hair, string head, string beard)
    {
        // Players are indexed in the order the server received them.
        JObject p = server.Server.Http.Players[index];
        // Concatenates both asset paths of an entry and matches name plus ".prefab"; Single fails
        // the test if no entry or more than one entry matches, and a null name maps to 0, e.g. the
        // female's missing beard.
        Func<string, int> id = name => name == null ? 0 : (int)server.Server.Http.Appearances.Single(a => ((string)a["assetmale"] + (string)a["assetfemale"]).Contains(name + ".prefab"))["id"];
        // No eye colour is picked in the test, so 3A6EA5 is what the scene sends on its own.
        Assert.Equal(new object[] { 2, 2, sexe, id(hair), id(head), id(beard), "C08060", "102030", "3A6EA5" },
            new object[] { (int)p["idland"], (int)p["idhero"], (int)p["sexe"], (int)p["hairtype"], (int)p["headtype"], (int)p["beardtype"],
                (string)p["skincolorhexa"], (string)p["haircolorhexa"], (string)p["eyescolorhexa"] });
    }

    /// <summary>How many asset names the catalogue holds (the bundle has 28).</summary>
    private static int AssetNames(TestServer server)
    {
        // Counts non-empty asset strings in both fields, e.g. an entry with male and female paths
        // counts 2, one with only a male path counts 1.
        lock (server.Server.Http.Appearances) return server.Server.Http.Appearances.Sum(a => ((string)a["assetmale"]).Length > 0 ? 1 : 0) + server.Server.Http.Appearances.Sum(a => ((string)a["assetfemale"]).Length > 0 ? 1 : 0);
    }

    private static void Until(Player player, Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "the server never got it");
            // Waiting lets the game run, so its requests keep reaching the server while the
            // condition is polled.
            player.Do("wait 0.1");
        }
    }
}
