using System;
using System.IO;
using System.Linq;
using Xunit;

// J6–J9: menu navigation and header, settings, hero encyclopedia, music.
public class MenuTests
{
    [Fact]
    public void TheMenuNavigatesAndItsHeaderShowsTheRankOfTheElo()
    {
        using (TestServer server = new TestServer())
        {
            // The second account is logged in only after the first process has quit, and a
            // different Elo gives a different rank and badge.
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            {
                var screen = alice.Show();
                Assert.Contains("Canvas/Menu/Header/Pseudo: \"Alice (Rang JcJ : Argent)\"", screen);
                // An Elo of 1250 goes with the rank named Argent in the pseudo line and with the
                // badge shown below.
                Assert.Contains("Canvas/Menu/Header/Rank: \"1250\"", screen);
                Assert.Contains("Canvas/Menu/Header/Badge/Image: image badge_ferbronzeargentor", screen);

                // Hovering a choice lights it up; the other one goes back down.
                alice.Click("Canvas/Menu/Home/Play");
                alice.Do("hover Canvas/Menu/Play/Dungeon");
                // The hovered choice's light rises to 2.5 while the other stays or drops back to
                // 0.5.
                alice.WaitFor("MenuBackgroundObjects/PvmLight: lumière 2.5");
                Assert.Contains(alice.Show(), l => l.StartsWith("MenuBackgroundObjects/PvpLight: lumière 0.5 "));
                alice.Do("hover Canvas/Menu/Play/Pvp");
                alice.WaitFor("MenuBackgroundObjects/PvpLight: lumière 2.5");
                alice.WaitFor("MenuBackgroundObjects/PvmLight: lumière 0.5");
                alice.Click("Canvas/Menu/Play/Dungeon");
                alice.Click("Canvas/Menu/Dungeon/Back");
                alice.Click("Canvas/Menu/Play/Pvp");
                alice.Click("Canvas/Menu/Pvp/Back");
                alice.Click("Canvas/Menu/Play/Back");
                Assert.Contains("Canvas/Menu/Home/Play/Text: \"Jouer\"", alice.Show());

                // The settings button: particles while hovered, click particles turned on by one click and off by the next.
                alice.Do("hover Canvas/Menu/Header/SettingsButton");
                Assert.Contains("Canvas/Menu/Header/SettingsButton/HoverParticle: particules", alice.Show());
                alice.Click("Canvas/Menu/Header/SettingsButton");
                // Hover with no path clears the hover, so the hover particles go and only the
                // click particles remain.
                alice.Do("hover");
                screen = alice.Show();
                Assert.DoesNotContain(screen, l => l.Contains("HoverParticle"));
                // After the first click the click particles are running; after the second they are
                // only listed, no longer running.
                Assert.Contains("Canvas/Menu/Header/SettingsButton/ClickParticle/Sphere: particules en cours", screen);
                Assert.Contains(screen, l => l.StartsWith("Canvas/Settings/Back"));
                alice.Click("Canvas/Settings/Back");
                alice.Click("Canvas/Menu/Header/SettingsButton");
                Assert.Contains("Canvas/Menu/Header/SettingsButton/ClickParticle/Sphere: particules", alice.Show());

                alice.Click("Canvas/Menu/Home/Subscribe");
                alice.Click("Canvas/Menu/Home/Support");
                // The links are logged rather than opened, and the log arrives on its own stream,
                // so it is polled with WaitForLog.
                alice.WaitForLog("[log] OpenURL https://subscribe.game.example");
                alice.WaitForLog("[log] OpenURL https://website.game.example/forums/");
            }
            // Logging in with another account after the first one gives a second header to
            // compare.
            using (Player carol = new Player(server).Download().Login("carol", "carol-pass"))
            {
                var screen = carol.Show();
                Assert.Contains("Canvas/Menu/Header/Pseudo: \"Carol (Rang JcJ : Platine)\"", screen);
                Assert.Contains("Canvas/Menu/Header/Badge/Image: image badge_platinediamant", screen);
            }
        }
    }

    [Fact]
    public void SettingsAreSavedAndAppliedAtTheNextStart()
    {
        using (TestServer server = new TestServer())
        {
            // Passing the profile makes the player not own it, so Dispose keeps it for the second
            // start and the test deletes it at the end.
            string profile = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            using (Player alice = new Player(server, profile).Download().Login("alice", "alice-pass"))
            {
                alice.Click("Canvas/Menu/Header/SettingsButton");
                // The defaults are music -10, spells 0, quality 2 and 60 frames per second.
                alice.WaitFor("Canvas/Settings: mixeur musique -10 sorts 0, qualité 2 (Quality2), 60 ips");
                alice.Type("Canvas/Settings/AudioSettings/MusicVolume", "-30");
                alice.Type("Canvas/Settings/AudioSettings/SpellVolume", "5");
                alice.Click("Canvas/Settings/Tabs/Graphics");
                // Switching to the graphics tab hides the audio settings.
                Assert.DoesNotContain(alice.Show(), l => l.StartsWith("Canvas/Settings/AudioSettings"));
                alice.Click("Canvas/Settings/GraphicsSettings/Quality/Next");
                alice.Click("Canvas/Settings/GraphicsSettings/FrameRate/Previous");
                alice.Click("Canvas/Settings/GraphicsSettings/FrameRate/Previous");
                // Two Previous clicks from 60 reach 24, the lowest rate, so Previous becomes
                // inactive.
                Assert.Contains("Canvas/Settings/GraphicsSettings/FrameRate/Previous: bouton (inactif)", alice.Show());
            }
            // The profile already holds the download, so this start goes straight to the login
            // form without Download.
            using (Player again = new Player(server, profile))
            {
                again.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                again.Login("alice", "alice-pass");
                again.Click("Canvas/Menu/Header/SettingsButton");
                var screen = again.Show();
                // Every change made before quitting is applied at this start: both volumes,
                // quality 3 and 24 frames per second.
                Assert.Contains("Canvas/Settings: mixeur musique -30 sorts 5, qualité 3 (Quality3), 24 ips, vsync 0", screen);
                // The music slider keeps its range of -80 to 20 with the saved value of -30.
                Assert.Contains("Canvas/Settings/AudioSettings/MusicVolume: jauge -30 [-80..20]", screen);
                again.Click("Canvas/Settings/Tabs/Graphics");
                screen = again.Show();
                // Quality 3 is named Haute on the graphics tab.
                Assert.Contains("Canvas/Settings/GraphicsSettings/Quality/Value: \"Haute\"", screen);
                Assert.Contains("Canvas/Settings/GraphicsSettings/FrameRate/Value: \"24 ips\"", screen);
            }
            Directory.Delete(profile, true);
        }
    }

    [Fact]
    public void TheHeroEncyclopediaShowsHeroesAndSpellsWithTheirVideo()
    {
        using (TestServer server = new TestServer())
        using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
        {
            alice.Click("Canvas/Menu/Home/Heroes");
            alice.WaitFor("Canvas/HeroMenu/HeroList/Content/HeroItem(Clone)[1]/Avatar: image mage");
            alice.Do("wait 0.1");
            alice.Click("Canvas/HeroMenu/HeroList/Content/HeroItem(Clone)[1]");
            var screen = alice.Show();
            Assert.Contains("Canvas/HeroMenu/HeroList/Name: \"Mage\"", screen);
            Assert.Contains("Canvas/HeroMenu/HeroList/Stats/Heal: jauge 0.7 [0..1]", screen);
            Assert.Contains("Canvas/HeroMenu/HeroList/Content/HeroItem(Clone)[1]/Focus: image focus", screen);
            Assert.Contains(screen, l => l.StartsWith("HeroMenuPreview/Spotlight: lumière 10 "));
            string turn = alice.WaitFor("HeroMenuPreview/Mage(Clone): tourne");
            alice.Do("wait 0.3");
            Assert.NotEqual(turn, alice.WaitFor("HeroMenuPreview/Mage(Clone): tourne"));

            alice.Click("Canvas/HeroMenu/HeroList/Validate");
            screen = alice.Show();
            Assert.Contains("Canvas/HeroMenu/HeroDetail/Description: \"Lanceur de sorts à distance qui soigne ses alliés.\"", screen);
            Assert.Contains("Canvas/HeroMenu/HeroDetail/Items/DetailItem(Clone)[1]/Avatar: image feu", screen);
            // The spotlight goes from 10 on the list to 40 on the detail.
            Assert.Contains(screen, l => l.StartsWith("HeroMenuPreview/Spotlight: lumière 40 "));

            // Fire names its video, heal has none.
            alice.Click("Canvas/HeroMenu/HeroDetail/Items/DetailItem(Clone)[1]");
            // The fire spell's video is downloaded into the profile folder and played, while the
            // background and stats are hidden.
            alice.WaitFor("Canvas/HeroMenu/HeroDetail/Video: vidéo feu.mp4");
            screen = alice.Show();
            Assert.Contains("Canvas/HeroMenu/HeroDetail/Name: \"Boule de feu\"", screen);
            Assert.Contains("Canvas/HeroMenu/HeroDetail/SpellDescription: \"Brûle la cible et les cases autour.\"", screen);
            Assert.DoesNotContain(screen, l => l.Contains("HeroDetail/Background") || l.Contains("HeroDetail/Stats"));
            Assert.True(File.Exists(Path.Combine(alice.Profile, "feu.mp4")));
            alice.Click("Canvas/HeroMenu/HeroDetail/Items/DetailItem(Clone)[2]");
            alice.Do("wait 0.1");
            screen = alice.Show();
            // The heal spell has no video, so the background image is shown instead.
            Assert.Contains("Canvas/HeroMenu/HeroDetail/Name: \"Soin\"", screen);
            Assert.Contains("Canvas/HeroMenu/HeroDetail/Background: image fond_heros", screen);
            Assert.DoesNotContain(screen, l => l.Contains("HeroDetail/Video"));

            alice.Click("Canvas/HeroMenu/HeroDetail/Back");
            alice.Click("Canvas/HeroMenu/HeroList/Back");
            screen = alice.Show();
            Assert.Contains("Canvas/Menu/Home/Heroes/Text: \"Héros\"", screen);
            // Going back to the home screen removes the hero preview.
            Assert.DoesNotContain(screen, l => l.StartsWith("HeroMenuPreview"));
        }
    }

    [Fact]
    public void TheMenuMusicFadesInAfterTheDownload()
    {
        using (TestServer server = new TestServer())
        using (Player player = new Player(server).Download())
        {
            // The first music line must not be at volume 1 yet; the next wait sees it reach 1,
            // which shows the fade-in.
            string line = player.WaitFor("Managers/Audio: son Dreamland (loop) (boucle) volume");
            Assert.DoesNotContain("volume 1", line);
            player.WaitFor("Managers/Audio: son Dreamland (loop) (boucle) volume 1");
            // Only one audio line is playing once the fade-in is done.
            Assert.Single(player.Show(), l => l.StartsWith("Managers/Audio: son"));
        }
    }
}
