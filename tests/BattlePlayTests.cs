/*
 * Drives real clients through a battle against the test server and checks the screen lines each
 * client shows. Each test first builds a lobby, then logs players in, drafts and places their
 * heroes. It then acts through clicks, keys, hovers, wheel steps and drags. Lines sent to a player
 * through server.Server.Send inject what only the battle server decides, and the test waits for
 * the client to show their effect. Ready and Dungeon fix the set-up order: Lobby, login, Draft,
 * placement, Ready, then waiting for the EndTurn button, which marks the player's own turn. Colour
 * and Bar each parse one screen line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

// J21–J26: the battle played from the host, against the lobby (moves, casts, turns) and the
// operator console for what only a real server decides. Entities: the players' heroes first, by
// team, then the dungeon's mob.
public class BattlePlayTests
{
    /// <summary>
    /// Shares BattleTests' battle canvas prefix, so paths built here match the lines both classes
    /// read.
    /// </summary>
    private const string Ui = BattleTests.Ui;
    /// <summary>
    /// Paths of the drafted warrior and the dungeon's mob. Once a second mob is called, the client
    /// indexes them, as Mob + "[0]" and Mob + "[1]" show later.
    /// </summary>
    private const string Hero = "BattleScene/Characters/Guerrier(Clone)";
    private const string Mob = "BattleScene/Characters/Bouftou(Clone)";
    private const string Camera = "BattleScene/CameraTarget";

    /// <summary>Puts the player's hero on the start cell (x, y) and gets ready.</summary>
    private static void Ready(Player player, int x, int y)
    {
        // Waiting for the Ready button first ensures the placement phase is up. Waiting for the
        // new position before the click keeps Ready from being pressed while the hero still stands
        // elsewhere.
        player.WaitFor(Ui + "Ready: bouton");
        player.Do("cell " + x + " " + y);
        player.WaitFor(": personnage en " + x + "," + y);
        player.Click(Ui + "Ready");
    }

    /// <summary>Alice alone in the dungeon with her warrior on (x, 0), in her first turn.</summary>
    private static Player Dungeon(TestServer server, int x)
    {
        // Uses dungeon 1 with Alice alone on team 1, and she drafts hero 0, the warrior. The
        // helper returns only once her EndTurn button shows, so every caller starts inside her
        // first turn. The caller owns the returned player and disposes it.
        BattleTests.Lobby(server, 1, BattleTests.P("Alice", 1));
        Player alice = new Player(server).Download().Login("alice", "alice-pass");
        BattleTests.Draft(alice, 0);
        Ready(alice, x, 0);
        alice.WaitFor(Ui + "EndTurn: bouton");
        return alice;
    }

    /// <summary>
    /// Returns the last word of the first line for cell (x, y), its colour: "…: cellule 0,2 couleur
    /// FFFFFF" gives "FFFFFF". The space after y keeps 3,1 from matching 3,10, and First throws if
    /// the cell is absent.
    /// </summary>
    private static string Colour(List<string> screen, int x, int y)
    {
        string line = screen.First(l => l.Contains(": cellule " + x + "," + y + " "));
        return line.Substring(line.LastIndexOf(' ') + 1);
    }

    [Fact]
    public void HoveringACellShowsTheReachAndThePathWithItsTackleCostAndAClickWalksTheHero()
    {
        using (TestServer server = new TestServer())
        using (Player alice = Dungeon(server, 3))
        {
            // The cells her 3 PM reach, around the rock.
            alice.WaitFor(": cellule 3,3 couleur 33CC33");
            // From her start on (3,0), (0,2) is five steps away, past her 3 PM. (2,2) is the rock
            // the map test reports as not accessible. So both stay white.
            List<string> screen = alice.Show();
            Assert.Equal("FFFFFF", Colour(screen, 0, 2));
            Assert.Equal("FFFFFF", Colour(screen, 2, 2));
            Assert.Contains(Ui + "UserInfo/Pm: \"3\"", screen);

            // With the mob beside the path, it tackles her on (3,1): the cells her lost PM don't
            // reach are cut from the path, and the cost shows at the pointer.
            Assert.True(server.Server.Send("Alice", "bp2;2;1"));
            alice.WaitFor(Mob + ": personnage en 2,1");
            // A trailing -1 only hovers; the plain "cell 3 3" below is what walks her. The pointed
            // cell turns 990000 because the tackled path no longer reaches it.
            alice.Do("cell 3 3 -1");
            alice.WaitFor(": cellule 3,3 couleur 990000");
            screen = alice.Show();
            Assert.Equal("FFFF33", Colour(screen, 3, 1));
            Assert.Equal("FFFF33", Colour(screen, 3, 2));
            Assert.Contains(Ui + "TacleInfo/Mana: \"-2 Mana\"", screen);
            Assert.Contains(Ui + "TacleInfo/Pm: \"-1 PM\"", screen);

            // Worked numbers: she starts on (3,0) with 3 PM and 6 mana, and the tackle takes 1 PM
            // and 2 mana. The 2 PM left carry her over (3,1) to (3,2), not (3,3). That leaves PM 0
            // and mana 6 - 2 = 4.
            alice.Do("cell 3 3");
            alice.WaitFor(Hero + ": animation Moving=oui");
            alice.WaitFor(Hero + ": personnage en 3,2");
            alice.WaitFor(Hero + ": animation Moving=non");
            screen = alice.Show();
            Assert.Contains(Ui + "UserInfo/Pm: \"0\"", screen);
            Assert.Contains(Ui + "UserInfo/ManaText: \"4/6\"", screen);
        }
    }

    [Fact]
    public void ASpellChosenOnTheBarOrByItsKeyShowsItsZonesAndPlaysWhenCast()
    {
        using (TestServer server = new TestServer())
        using (Player alice = Dungeon(server, 3))
        {
            // The mob now stands on (3,1), right beside her warrior on (3,0), inside Frappe's
            // range of exactly 1 ("PO: 1-1").
            Assert.True(server.Server.Send("Alice", "bp2;3;1"));
            alice.WaitFor(Mob + ": personnage en 3,1");
            List<string> screen = alice.Show();
            Assert.Contains(Ui + "ActionBar/Spell[0]: sort Frappe", screen);
            // Before any cast the slot has no Cooldown child. Its later appearance is what the
            // test reads as the spell being unavailable.
            Assert.DoesNotContain(screen, l => l.StartsWith(Ui + "ActionBar/Spell[0]/Cooldown"));

            // Picking by click shows the spell's zone in 6699FF, here on the start cell (4,0), and
            // fills the info panel with name, cost, range and limits.
            alice.Click(Ui + "ActionBar/Spell[0]");
            alice.WaitFor(": cellule 4,0 départ équipe 1 couleur 6699FF");
            screen = alice.Show();
            Assert.Contains(Ui + "SpellInfo/Name: \"Frappe\"", screen);
            Assert.Contains(Ui + "SpellInfo/Detail: \"Mana: 3\\nPO: 1-1\\nCumulable: 2/cible 2/tour\"", screen);
            Assert.Contains(Ui + "SpellInfo/Icon: image frappe", screen);
            // Escape drops the selection and clears the zone. Alpha1 then picks the same first
            // slot by key, and hovering the mob's cell marks it FF9900 as a target.
            alice.Do("key Escape");
            alice.WaitGone("couleur 6699FF");
            alice.Do("key Alpha1");
            alice.Do("cell 3 1 -1");
            alice.WaitFor(": cellule 3,1 couleur FF9900");

            // The echo plays its animation: sound, the caster's trigger, the camera on the caster,
            // the hit, the impact; its mana goes.
            alice.Do("cell 3 1");
            alice.WaitFor(Camera + "/Rig/Camera: zoom 3");
            alice.WaitFor(Mob + ": animation TakeDamage");
            screen = alice.Show();
            Assert.Contains("Managers/SpellSounds: sons joués frappe", screen);
            Assert.Contains(screen, l => l.StartsWith(Hero + ": animation déclencheurs Attack"));
            Assert.Contains("frappe(Clone)/Impact(Clone): particules", screen);
            Assert.Contains(Ui + "UserInfo/ManaText: \"3/6\"", screen);
            alice.WaitFor(Camera + "/Rig/Camera: zoom 5");

            // Her war cry on herself: its PM and aura, then its cooldown on the bar; too little mana
            // is left for the strike.
            alice.Do("key Alpha2");
            alice.Do("cell 3 0");
            alice.WaitFor(Ui + "ActionBar/Spell[1]/Turns: \"2\"");
            alice.WaitFor("other(Clone): nombre +1PM");
            screen = alice.Show();
            Assert.Contains(Hero + "/transformation_aura(Clone): particules", screen);
            Assert.Contains(Ui + "UserInfo/Pm: \"4\"", screen);
            Assert.Contains(Ui + "ActionBar/Spell[0]/Cooldown: image recharge", screen);
            Assert.Contains(Ui + "ActionBar/Spell[1]/Cooldown: image recharge", screen);
            Assert.Contains("Managers/SpellSounds: sons joués frappe,cri", screen);

            // Once its animation is over, the camera is the player's again.
            alice.WaitFor(Camera + "/Rig/Camera: zoom 5");
            // The waits around the wheel step let the zoom settle after the animation releases the
            // camera. One step in then takes zoom 5 to 4, as in the camera test.
            alice.Do("wait 0.5");
            alice.Do("wheel 1");
            alice.Do("wait 0.5");
            Assert.Contains(Camera + "/Rig/Camera: zoom 4", alice.Show());
        }
    }

    [Fact]
    public void EndingATurnGivesItToTheNextWithTheBannerTheTimerAndTheTimeline()
    {
        using (TestServer server = new TestServer())
        {
            // Two allies on team 1 in dungeon 1. Instead of BattleTests.Draft, the loop first
            // waits for the second ally row, so both players' rows exist before either picks.
            // Alice takes hero 0 and Bob hero 1, the mage.
            BattleTests.Lobby(server, 1, BattleTests.P("Alice", 1), BattleTests.P("Bob", 1));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            using (Player bob = new Player(server).Download().Login("bob", "bob-pass"))
            {
                // Two rows of allies: each picks a hero, then locks.
                foreach ((Player player, int hero) in new[] { (alice, 0), (bob, 1) })
                {
                    player.WaitFor("CharacterChoice/Allies/Row(Clone)[1]/Name");
                    player.Click("Canvas/Menu/CharacterChoice/Heroes/HeroSlot(Clone)[" + hero + "]");
                    player.Click("Canvas/Menu/CharacterChoice/Lock");
                }
                Ready(alice, 1, 0);
                Ready(bob, 2, 0);
                alice.WaitFor(Ui + "EndTurn: bouton");
                // Alice, the first entity, gets the first turn, so Bob shows no EndTurn button.
                Assert.DoesNotContain(bob.Show(), l => l.StartsWith(Ui + "EndTurn"));

                // Alice's turn, the mob's (passed on at once), Bob's.
                alice.Click(Ui + "EndTurn");
                // Turn order follows the timeline: entry 0 is Alice, 1 the mob (BouftouIA), 2 Bob.
                // Alice's EndTurn therefore passes through the mob's turn before Bob's banner.
                bob.WaitFor(Ui + "TurnNotif/Text: \"C'est à vous de jouer !\"");
                List<string> screen = bob.Show();
                Assert.Contains(Ui + "EndTurn: bouton", screen);
                Assert.Contains(Ui + "Timeline/Entry(Clone)[2]: case [x]", screen);
                Assert.Contains(Ui + "Timeline/Entry(Clone)[2]/Name: \"Mage\\nBob\"", screen);
                Assert.Contains(Ui + "Timeline/Entry(Clone)[1]/Name: \"BouftouIA\"", screen);
                // The bar starts near full, and the 0.85 lower bound allows for the delay before
                // Show. Half a second later it is lower, so it counts down during Bob's turn.
                Assert.InRange(Bar(screen), 0.85f, 1f);
                bob.Do("wait 0.5");
                Assert.True(Bar(bob.Show()) < Bar(screen));
                alice.WaitGone(Ui + "EndTurn");

                bob.Click(Ui + "EndTurn");
                alice.WaitFor(Ui + "TurnNotif/Text: \"C'est à vous de jouer !\"");
                alice.WaitFor(Ui + "Timeline/Entry(Clone)[0]: case [x]");

                // Clicking the mob's timeline entry opens its detail text, with its name in red
                // and 60 life.
                alice.Click(Ui + "Timeline/Entry(Clone)[1]");
                string detail = alice.WaitFor(Ui + "CharacterDetail/Text: ");
                Assert.Contains("<color=red>Bouftou</color>", detail);
                Assert.Contains("Vie : 60", detail);
            }
        }
    }

    /// <summary>
    /// Parses the TimeBar line's last word with the invariant culture, so a value such as "0.93"
    /// reads the same whatever the machine's locale. First throws if no bar is shown.
    /// </summary>
    private static float Bar(List<string> screen)
    {
        string line = screen.First(l => l.StartsWith(Ui + "TimeBar: barre "));
        return float.Parse(line.Substring(line.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void WhatTheServerDecidesChangesTheBattle()
    {
        using (TestServer server = new TestServer())
        using (Player alice = Dungeon(server, 3))
        {
            // A line short of a field is skipped; the next one plays once.
            Assert.True(server.Server.Send("Alice", "bf2"));
            Assert.True(server.Server.Send("Alice", "bf2;15"));
            alice.WaitFor("damage(Clone): nombre 15");
            // 15 damage leaves the mob's nameplate at 0.75. That fits the 60 life the turn test
            // reads from its details: (60 - 15) / 60 = 0.75.
            alice.WaitFor(Ui + "Nameplates/Nameplate(Clone)[1]/Life: jauge 0.75");

            // One line sets her life, mana and PM together, read back as 70/120, 4/6 and 2. A
            // damage of -10 then shows as a heal of 10, taking life from 70 to 80.
            server.Server.Send("Alice", "bc1,70,4,2,0");
            alice.WaitFor(Ui + "UserInfo/LifeText: \"70/120\"");
            List<string> screen = alice.Show();
            Assert.Contains(Ui + "UserInfo/ManaText: \"4/6\"", screen);
            Assert.Contains(Ui + "UserInfo/Pm: \"2\"", screen);
            server.Server.Send("Alice", "bf1;-10");
            alice.WaitFor("heal(Clone): nombre 10");
            alice.WaitFor(Ui + "UserInfo/LifeText: \"80/120\"");

            // Effects: a PM bonus and an aura on her hero, for a turn.
            server.Server.Send("Alice", "bE1;0;2^0^1^1^1^1,6^0^1^1^1^0");
            alice.WaitFor(Hero + "/transformation_aura(Clone): particules");
            // The PM bonus lifts PM from 2 to 3. Her timeline entry's detail panel then lists both
            // effects with their duration.
            alice.WaitFor(Ui + "UserInfo/Pm: \"3\"");
            alice.Click(Ui + "Timeline/Entry(Clone)[0]");
            alice.WaitFor(Ui + "CharacterDetail/Effects: \"1 PM (pour 1 tour)\\nAura de rage (pour 1 tour)\\n\"");

            // Her strike already cast twice this turn.
            Assert.DoesNotContain(alice.Show(), l => l.StartsWith(Ui + "ActionBar/Spell[0]/Cooldown"));
            // The server's line alone puts the strike's cooldown overlay on the bar, without any
            // cast by her.
            server.Server.Send("Alice", "bC1,1:2:0:1:^-1:0:0:1:;2,");
            alice.WaitFor(Ui + "ActionBar/Spell[0]/Cooldown: image recharge");

            // The mob's shell hits back at her when she hits it; it calls a second mob, which gives it mana.
            server.Server.Send("Alice", "bE2;0;7^0^2^2^2^0");
            server.Server.Send("Alice", "TH1;2;7");
            // Hitting the shelled mob costs her 1 PM, from 3 to 2. After the call, the first mob
            // is Mob + "[0]" and the new one on (4,4) is Mob + "[1]".
            alice.WaitFor("other(Clone): nombre -1PM");
            alice.WaitFor(Ui + "UserInfo/Pm: \"2\"");
            server.Server.Send("Alice", "Es3,1,1,2,4,4,2");
            alice.WaitFor(Mob + "[1]: personnage en 4,4");
            server.Server.Send("Alice", "TI2;3;9");
            alice.WaitFor("nombre +2Mana");

            server.Server.Send("Alice", "bp2;4;3");
            alice.WaitFor(Mob + "[0]: personnage en 4,3");
            // Moving the mob leaves its gauge at 0.75. Its death then plays Die and removes its
            // nameplate.
            Assert.Contains(Ui + "Nameplates/Nameplate(Clone)[1]/Life: jauge 0.75 [0..1]", alice.Show());
            server.Server.Send("Alice", "bd2");
            alice.WaitFor(Mob + "[0]: animation déclencheurs Die");
            alice.WaitGone(Ui + "Nameplates/Nameplate(Clone)[1]/Life");

            // A mob she controls gets the turn: the bar holds its spells.
            server.Server.Send("Alice", "ES4,1,1,1,0,5,-1,Alice");
            server.Server.Send("Alice", "bt4;30");
            alice.WaitFor(Ui + "ActionBar/Spell[0]: sort Morsure");
        }
    }

    [Fact]
    public void TheEndShowsDefeatOrVictoryWithItsRewardsAndTheReturnBringsBackTheMenuAndItsMusic()
    {
        using (TestServer server = new TestServer())
        {
            // Dungeon 0 with Alice on team 1 and Bob on team 2 is a PvP battle, and Bob is placed
            // on (1,5), his team's side.
            BattleTests.Lobby(server, 0, BattleTests.P("Alice", 1), BattleTests.P("Bob", 2));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            using (Player bob = new Player(server).Download().Login("bob", "bob-pass"))
            {
                BattleTests.Draft(alice, 0);
                BattleTests.Draft(bob, 1);
                Ready(alice, 1, 0);
                Ready(bob, 1, 5);
                // The map's music and its ambience.
                bob.WaitFor("Managers/Audio: son Plaine (boucle) volume 1");
                // The ambience loops at half volume beside the map's music, and the menu
                // background is gone while the battle scene is up.
                Assert.Contains("BattleScene/Decorations/ambiance(Clone): son Vent (boucle) volume 0.5", bob.Show());
                Assert.DoesNotContain(bob.Show(), l => l.StartsWith("MenuBackgroundObjects"));

                // Bob loses the PvP battle: no reward.
                Assert.True(server.Server.Send("Bob", "be1;0;300;40;15;2;1"));
                bob.WaitFor(Ui + "EndOfBattle/Title: \"Défaite\"");
                List<string> screen = bob.Show();
                Assert.Contains(Ui + "EndOfBattle/Defeat: image tombe", screen);
                // Whole minutes show with a trailing space and no seconds. The victory below shows
                // "1 minute 35 secondes", with the singular minute and seconds.
                Assert.Contains(Ui + "EndOfBattle/Duration: \"Durée du combat : 5 minutes \"", screen);
                Assert.Contains(Ui + "EndOfBattle/Xp/Quantity: \"+ 0 XP\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("EndOfBattle/Gold") || l.Contains("EndOfBattle/SaveFailed") || l.Contains("EndOfBattle/Star"));
                // The defeat sound plays once and is not looped.
                bob.WaitFor("Managers/Audio: son Défaite volume 1");
                Assert.DoesNotContain(bob.Show(), l => l.Contains("son Défaite (boucle)"));

                // Return removes the battle scene and brings back the menu with its looped music
                // and PvP light. The header still shows 120 gold after a reward-free defeat.
                bob.Click(Ui + "EndOfBattle/Return");
                bob.WaitFor("Managers/Audio: son Dreamland (loop) (boucle) volume 1");
                screen = bob.Show();
                Assert.Contains(screen, l => l.StartsWith("MenuBackgroundObjects/PvpLight: lumière"));
                Assert.Contains("Canvas/Menu/Header/Gold: \"120\"", screen);
                Assert.DoesNotContain(screen, l => l.StartsWith("BattleScene") || l.StartsWith("Managers/Audio: son Défaite"));

                // Alice's end reaches her as she is cut off: the battle she leaves doesn't hold up her next one.
                Assert.True(server.Server.Send("Alice", "be1;0;300;40;15;2;1"));
                // "zz" drops her to the login screen right after her end line. The new one-player
                // lobby on dungeon 1 must still take her in.
                Assert.True(server.Server.Send("Alice", "zz"));
                alice.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                BattleTests.Lobby(server, 1, BattleTests.P("Alice", 1));
                alice.Login("alice", "alice-pass");
                // (Her warrior, still previewed from her last draft, can't be picked again at once.)
                alice.WaitFor("CharacterChoice/Allies/Row(Clone)/Slots/Slot(Clone)/Name: \"En attente de sélection ...\"");
                // She drafts hero 1, the mage, and is placed on (2,0).
                BattleTests.Draft(alice, 1);
                Ready(alice, 2, 0);
                alice.WaitFor(Ui + "EndTurn: bouton");

                // She wins the dungeon: its rewards, though they could not be saved.
                Assert.True(server.Server.Send("Alice", "be1;1;95;50;20;1;0"));
                alice.WaitFor(Ui + "EndOfBattle/Title: \"Victoire\"");
                screen = alice.Show();
                Assert.Contains(Ui + "EndOfBattle/Star: image etoile", screen);
                Assert.Contains(Ui + "EndOfBattle/Duration: \"Durée du combat : 1 minute 35 secondes\"", screen);
                Assert.Contains(Ui + "EndOfBattle/Xp/Quantity: \"+ 50 XP\"", screen);
                Assert.Contains(Ui + "EndOfBattle/Gold/Quantity: \"20\"", screen);
                Assert.Contains(Ui + "EndOfBattle/Gems/Quantity: \"1\"", screen);
                // A victory whose save failed still lists 50 XP, 20 gold and one gem, beside the
                // SaveFailed text.
                Assert.Contains(Ui + "EndOfBattle/SaveFailed/Text: \"La sauvegarde du combat a échoué.\"", screen);
                alice.WaitFor("Managers/Audio: son Victoire volume 1");
                alice.Click(Ui + "EndOfBattle/Return");
                alice.WaitFor("Canvas/Menu/Header/Gold: \"340\"");
                Assert.Contains("Canvas/Menu/Header/Gems: \"16\"", alice.Show());
            }
        }
    }

    [Fact]
    public void TheBattleCameraZoomsFocusesDragsAndResetsAndTheDetailPanelOpensHoversAndCloses()
    {
        using (TestServer server = new TestServer())
        using (Player alice = Dungeon(server, 1))
        {
            // Dungeon(server, 1) puts her on (1,0). The target starts at (2.5, 0, 2.5), the middle
            // of the 6×6 map the map-load test counts (x and y from 0 to 5).
            alice.WaitFor(Camera + ": CameraAutoTarget position (2.5, 0, 2.5)");
            alice.Do("cell 3 3 -1");
            // After hovering (3,3), one step in centres the target on that cell at its height 0.54
            // and takes zoom 5 to 4. Five more steps stop at 2. Ten steps out stop at 5 and put
            // the target back in the middle.
            alice.Do("wheel 1");
            List<string> screen = alice.Show();
            Assert.Contains(Camera + ": CameraAutoTarget position (3, 0.54, 3) rotation (0, 0, 0)", screen);
            Assert.Contains(Camera + "/Rig/Camera: zoom 4", screen);
            alice.Do("wheel 5");
            Assert.Contains(Camera + "/Rig/Camera: zoom 2", alice.Show());
            alice.Do("wheel -10");
            screen = alice.Show();
            Assert.Contains(Camera + ": CameraAutoTarget position (2.5, 0, 2.5) rotation (0, 0, 0)", screen);
            Assert.Contains(Camera + "/Rig/Camera: zoom 5", screen);
            // A 100-pixel drag to the right moves the target by -0.65 on x and +0.65 on z, from
            // (2.5, 2.5) to (1.85, 3.15). At zoom 5, one step out resets it to the middle.
            alice.Do("drag 400 300 500 300");
            Assert.Contains(Camera + ": CameraAutoTarget position (1.85, 0, 3.15) rotation (0, 0, 0)", alice.Show());
            alice.Do("wheel -1");
            Assert.Contains(Camera + ": CameraAutoTarget position (2.5, 0, 2.5) rotation (0, 0, 0)", alice.Show());

            // A click on a fighter out of her reach opens its details.
            alice.Do("cell 1 5");
            string detail = alice.WaitFor(Ui + "CharacterDetail/Text: ");
            Assert.Contains("<color=red>Bouftou</color>", detail);
            // Hovering Close adds its particles, an empty hover removes them, and the click closes
            // the whole panel.
            alice.Do("hover " + Ui + "CharacterDetail/Close");
            Assert.Contains(Ui + "CharacterDetail/Close/Particle: particules", alice.Show());
            alice.Do("hover");
            Assert.DoesNotContain(alice.Show(), l => l.Contains("Close/Particle"));
            alice.Click(Ui + "CharacterDetail/Close");
            Assert.DoesNotContain(alice.Show(), l => l.Contains("CharacterDetail"));
        }
    }
}
