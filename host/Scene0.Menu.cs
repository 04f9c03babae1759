/*
 * Builds the main menu. A menu camera and lights sit at the scene root, outside the canvas. The
 * Home, Play, Dungeon and PvP sub-screens and the user header go under one menu object, while the
 * hero list and detail screens and the settings window go directly on the canvas. Nearly every
 * button sends its click to a handler on lem named by a string, so those names are the only link
 * between a button and its handler. BuildMenu stores each sub-screen on lem before BuildSocial and
 * BuildMatchmaking fill them. Among the four sub-screens, only Home is built without the false
 * flag.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The menu: its sub-screens, the user header, settings, the hero screens, the menu camera and background.</summary>
        private void BuildMenu()
        {
            // The menu camera sits at the scene root, outside the canvas; the cast selects the
            // Transform overload of Kit.Obj for a null parent.
            lem.MenuCamera = Kit.Obj("MenuCamera", (Transform)null);
            Camera menuCamera = Kit.Add<Camera>(lem.MenuCamera);
            // The MainCamera tag lets Camera.main find this camera.
            lem.MenuCamera.tag = "MainCamera";
            lem.MenuBackgroundObjects = Kit.Obj("MenuBackgroundObjects", (Transform)null);
            Kit.Obj("Directional Light", (Transform)null).AddComponent<Light>();
            // Skybox and light settings for the menu live on the managers object created by
            // BuildCore, so BuildCore must run first.
            lem.menuSkybox = Kit.Add<SkyboxManagement>(managers);
            lem.menuLightConfiguration = Kit.Add<LightManagement>(managers);
            // The menu light starts plain white at intensity 1.
            lem.menuLightConfiguration.color = Color.white;
            lem.menuLightConfiguration.intensity = 1;

            // The lights over the PvM and PvP choices of the menu background.
            PlayMenuChoiceLightManager choiceLights = Kit.Add<PlayMenuChoiceLightManager>(lem.MenuBackgroundObjects);
            // Both lights are children of the background objects, next to their manager.
            choiceLights.PvmLight = Kit.Add<Light>("PvmLight", lem.MenuBackgroundObjects);
            choiceLights.PvpLight = Kit.Add<Light>("PvpLight", lem.MenuBackgroundObjects);
            // A choice light sits at 0.5 when not highlighted and 2.5 when highlighted, with a
            // highlightSpeed of 2.
            choiceLights.notHighlightedIntensity = 0.5f;
            choiceLights.highlightedIntensity = 2.5f;
            choiceLights.highlightSpeed = 2;

            Kit.Add<SpellSoundManager>("SpellSounds", managers);

            // Every menu sub-screen and the header hang under this object, so deactivating it
            // deactivates the whole menu.
            lem.menuScreen = Kit.Obj("Menu", canvas, false);
            // BuildHeader reads lem.menuScreen, so it has to follow the line above.
            BuildHeader();

            lem.HomeSubScreen = Kit.Obj("Home", lem.menuScreen);
            Kit.Button(lem.HomeSubScreen, "Play", "Jouer", lem, "onPlayButtonClicked");
            Kit.Button(lem.HomeSubScreen, "Heroes", "Héros", lem, "onHeroButtonClick");
            // Subscribe and Support get their own link components on the home screen, and their
            // buttons call those instead of lem.
            Kit.Button(lem.HomeSubScreen, "Subscribe", "S'abonner", Kit.Add<OpenSubscribeLink>(lem.HomeSubScreen), "OpenSubscribeWebPage");
            Kit.Button(lem.HomeSubScreen, "Support", "Support", Kit.Add<OpenSupportLink>(lem.HomeSubScreen), "OpenSupportWebPage");

            lem.PlaySubScreen = Kit.Obj("Play", lem.menuScreen, false);
            // The dungeon button carries PVMButton and the PvP button PVPButton, both given the
            // same choiceLights manager.
            Kit.Button(lem.PlaySubScreen, "Dungeon", "JcE", lem, "onPlayDungeonButtonClicked").gameObject.AddComponent<PVMButton>().lightManager = choiceLights;
            Kit.Button(lem.PlaySubScreen, "Pvp", "JcJ", lem, "onPlayPvpButtonClicked").gameObject.AddComponent<PVPButton>().lightManager = choiceLights;
            Kit.Button(lem.PlaySubScreen, "Back", "Retour", lem, "onBackToHomeButtonClicked");
            lem.PlayDungeonSubScreen = Kit.Obj("Dungeon", lem.menuScreen, false);
            // Leaving the dungeon or PvP screen fires two handlers: one goes back to the Play
            // screen, the other cancels the matchmaking subscription, so backing out also leaves
            // the queue.
            Kit.On(Kit.Button(lem.PlayDungeonSubScreen, "Back", "Retour", lem, "onBackToPlayScreenButtonClicked").onClick, lem, "onCancelSubscriptionToMatchmaking");
            lem.PlayPvpSubScreen = Kit.Obj("Pvp", lem.menuScreen, false);
            Kit.On(Kit.Button(lem.PlayPvpSubScreen, "Back", "Retour", lem, "onBackToPlayScreenButtonClicked").onClick, lem, "onCancelSubscriptionToMatchmaking");

            // The hero screens and settings are built on the canvas rather than under menuScreen.
            BuildHeroMenu();
            BuildSettings();
        }

        /// <summary>The user header: pseudo and rank, badge, xp, money, chat status, the settings button.</summary>
        private void BuildHeader()
        {
            // The header is built under menuScreen without the false flag.
            GameObject header = Kit.Obj("Header", lem.menuScreen);
            // UserLevelInfoManager receives the pseudo, rank, xp slider and xp text, plus its
            // badge.
            UserLevelInfoManager level = Kit.Add<UserLevelInfoManager>(header);
            level.userPseudoText = Kit.Tmp(header, "Pseudo");
            level.userLevelText = Kit.Tmp(header, "Rank");
            level.xpProgressSlider = Kit.Slider(header, "Xp");
            level.xpProgressText = Kit.Tmp(header, "XpText");
            level.badgeManager = Kit.Add<BadgeManager>("Badge", header);
            BadgeManager badge = level.badgeManager;
            Kit.Set(badge, "BadgeImage", Kit.Add<Image>("Image", badge.gameObject));
            // The nine ranks and nine colours pair by index, so both arrays must keep the same
            // length; with i = 3, "Or" gives the field name "OrColor" and the colour (1, 0.84, 0).
            // The names are strings, so the compiler does not check them against BadgeManager.
            string[] ranks = { "Fer", "Bronze", "Argent", "Or", "Platine", "Diamant", "Maitre", "GrandMaitre", "Legende" };
            Color[] colors = { new Color(0.4f, 0.4f, 0.4f), new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), new Color(1, 0.84f, 0), new Color(0.3f, 0.8f, 0.7f),
                new Color(0.6f, 0.8f, 1), new Color(0.6f, 0.2f, 0.8f), new Color(0.9f, 0.2f, 0.2f), new Color(1, 0.6f, 0) };
            for (int i = 0; i < ranks.Length; i++) Kit.Set(badge, ranks[i] + "Color", colors[i]);
            // Five sprite groups span the nine rank names; each gives four fields, so
            // "PlatineDiamant" sets PlatineDiamantBadge, PlatineDiamantWidth, PlatineDiamantHeight
            // and PlatineDiamantScaleFactor, with 64 by 64 and scale 1.
            foreach (string sprite in new[] { "FerBronzeArgentOr", "PlatineDiamant", "Maitre", "GrandMaitre", "Legende" })
            {
                // The sprite name is "badge_" plus the lower-case group, as in
                // "badge_platinediamant".
                Kit.Set(badge, sprite + "Badge", new Sprite { name = "badge_" + sprite.ToLowerInvariant() });
                Kit.Set(badge, sprite + "Width", 64f);
                Kit.Set(badge, sprite + "Height", 64f);
                Kit.Set(badge, sprite + "ScaleFactor", 1f);
            }
            // The chat status text watches the chat TcpClient from BuildCore and gets a
            // UnityEngine.UI Text rather than a TMP label.
            StatusTextDisplay chatStatus = Kit.Add<StatusTextDisplay>("ChatStatus", header);
            chatStatus.gameObject.AddComponent<Text>();
            chatStatus.connectionToCheck = chatClient;
            // Gold and gems in the header go through GemSync; the hero menu gets its own updaters.
            GemSync money = Kit.Add<GemSync>(header);
            money.goldText = Kit.Tmp(header, "Gold");
            money.gemText = Kit.Tmp(header, "Gems");

            // The settings button: particles while hovered, and click particles that each click turns on or off.
            Button settingsButton = Kit.Button(header, "SettingsButton", "Paramètres", lem, "onSettingButtonClick");
            // Pointer enter and exit go to two separate lem handlers.
            Kit.OnHover(settingsButton.gameObject, lem, "onSettingButtonHover", "onSettingButtonExit");
            // The hover particles get the false flag while the click particles below do not.
            lem.settingButtonParticle = Kit.Obj("HoverParticle", settingsButton.gameObject, false);
            lem.settingButtonParticle.AddComponent<ParticleSystem>();
            lem.settingButtonClickParticle = Kit.Obj("ClickParticle", settingsButton.gameObject);
            foreach (string name in new[] { "Sphere", "Sparks" })
            {
                GameObject particle = Kit.Obj(name, lem.settingButtonClickParticle);
                particle.AddComponent<ParticleSystem>();
                // Each click particle gets a ParticleEnabling pointing back at lem's GameObject.
                particle.AddComponent<ParticleEnabling>().gameUIEvent = lem.gameObject;
            }
            // Only Sphere gets tag1; Find relies on the child named "Sphere" made in the loop, and
            // a rename would make it return null and throw on .gameObject.
            lem.settingButtonClickParticle.transform.Find("Sphere").gameObject.tag = "tag1";
        }

        /// <summary>The hero list with its stats and 3D preview, and the hero detail with its spells.</summary>
        private void BuildHeroMenu()
        {
            // One focus sprite is shared by the hero list items and the detail items.
            Sprite focusSprite = new Sprite { name = "focus" };
            // The hero menu hangs on the canvas, not under menuScreen, so its active state does
            // not follow the menu's.
            lem.heroMenuContainer = Kit.Obj("HeroMenu", canvas, false);
            GoldUpdater gold = Kit.Add<GoldUpdater>(lem.heroMenuContainer);
            gold.goldText = Kit.Tmp(lem.heroMenuContainer, "Gold");
            GemUpdater gems = Kit.Add<GemUpdater>(lem.heroMenuContainer);
            gems.gemText = Kit.Tmp(lem.heroMenuContainer, "Gems");

            // The preview sits at the scene root and takes the canvas's Canvas component as its
            // reference.
            CharacterPreviewManager preview = Kit.Add<CharacterPreviewManager>("HeroMenuPreview", (GameObject)null);
            preview.referenceCanvas = canvas.GetComponent<Canvas>();
            Kit.Add<Light>("Spotlight", preview.gameObject);

            lem.heroListMenuContainer = Kit.Obj("HeroList", lem.heroMenuContainer);
            HeroMenu heroMenu = Kit.Add<HeroMenu>(lem.heroListMenuContainer);
            heroMenu.loginEventManager = lem;
            heroMenu.previewManager = preview;
            heroMenu.contentListHero = Kit.Obj("Content", lem.heroListMenuContainer);
            // Each hero item is a button whose click calls setSelected(true) on its own
            // HeroMenuItem; its focus image gets the false flag.
            heroMenu.itemListHero = Kit.Prefab("HeroItem", item =>
            {
                HeroMenuItem menuItem = item.AddComponent<HeroMenuItem>();
                Kit.On(item.AddComponent<Button>().onClick, menuItem, "setSelected", true);
                menuItem.avatar = Kit.Add<Image>("Avatar", item);
                menuItem.focus = Kit.Obj("Focus", item, false);
                menuItem.focus.AddComponent<Image>().sprite = focusSprite;
            });
            heroMenu.heroNameSelected = Kit.Tmp(lem.heroListMenuContainer, "Name");
            // Difficulty and Stats are built with the false flag.
            heroMenu.difficultyContainer = Kit.Obj("Difficulty", lem.heroListMenuContainer, false);
            heroMenu.difficulty = Kit.Slider(heroMenu.difficultyContainer, "Value");
            heroMenu.statContainer = Kit.Obj("Stats", lem.heroListMenuContainer, false);
            heroMenu.sliderHeal = Kit.Slider(heroMenu.statContainer, "Heal");
            heroMenu.sliderAttack = Kit.Slider(heroMenu.statContainer, "Attack");
            heroMenu.sliderDebuff = Kit.Slider(heroMenu.statContainer, "Debuff");
            heroMenu.sliderDefense = Kit.Slider(heroMenu.statContainer, "Defense");
            heroMenu.sliderBuff = Kit.Slider(heroMenu.statContainer, "Buff");
            // The validate button is labelled "Détails", calls validateSelection on the HeroMenu
            // and is deactivated right away.
            heroMenu.buttonValidate = Kit.Button(lem.heroListMenuContainer, "Validate", "Détails", heroMenu, "validateSelection").gameObject;
            heroMenu.buttonValidate.SetActive(false);
            Kit.Button(lem.heroListMenuContainer, "Back", "Retour", lem, "onHeroListBackButtonclick");

            // HeroDetail is a sibling of the list inside the hero menu, built with the false flag.
            HeroDetail detail = Kit.Add<HeroDetail>("HeroDetail", lem.heroMenuContainer, false);
            lem.heroDetail = detail;
            GameObject d = detail.gameObject;
            detail.background = Kit.Obj("Background", d);
            detail.background.AddComponent<Image>().sprite = new Sprite { name = "fond_heros" };
            // The video player object is built with the false flag.
            detail.videoPlayer = Kit.Add<VideoPlayer>("Video", d, false);
            detail.nameSelected = Kit.Tmp(d, "Name");
            detail.iconSelected = Kit.Add<Image>("Icon", d);
            detail.descriptionSelected = Kit.Tmp(d, "Description");
            detail.descriptionSpellSelected = Kit.Tmp(d, "SpellDescription");
            detail.containerHeroStat = Kit.Obj("Stats", d);
            detail.difficulty = Kit.Slider(detail.containerHeroStat, "Difficulty");
            detail.sliderHeal = Kit.Slider(detail.containerHeroStat, "Heal");
            detail.sliderAttack = Kit.Slider(detail.containerHeroStat, "Attack");
            detail.sliderDebuff = Kit.Slider(detail.containerHeroStat, "Debuff");
            detail.sliderDefense = Kit.Slider(detail.containerHeroStat, "Defense");
            detail.sliderBuff = Kit.Slider(detail.containerHeroStat, "Buff");
            detail.containerButtonItem = Kit.Obj("Items", d);
            // Detail items are built like hero items plus a text label.
            detail.item = Kit.Prefab("DetailItem", item =>
            {
                HeroDetailItem detailItem = item.AddComponent<HeroDetailItem>();
                Kit.On(item.AddComponent<Button>().onClick, detailItem, "setSelected", true);
                detailItem.avatar = Kit.Add<Image>("Avatar", item);
                detailItem.text = Kit.Tmp(item, "Text");
                detailItem.focus = Kit.Obj("Focus", item, false);
                detailItem.focus.AddComponent<Image>().sprite = focusSprite;
            });
            Kit.Button(d, "Back", "Retour", lem, "onHeroDetailBackButtonClick");

            // Places, scales and lights the preview for the list or the detail; it hides the preview otherwise.
            CharacterPreviewPlaceholderManager placeholder = Kit.Add<CharacterPreviewPlaceholderManager>(managers);
            // One preview object serves both screens; the placeholder manager holds both
            // containers and both anchors.
            placeholder.characterPreview = preview;
            placeholder.heroList = lem.heroListMenuContainer;
            placeholder.heroListPlaceholder = (RectTransform)Kit.Obj("PreviewAnchor", lem.heroListMenuContainer).transform;
            placeholder.heroDetails = d;
            placeholder.heroDetailsPlaceholder = (RectTransform)Kit.Obj("PreviewAnchor", d).transform;
            // The preview starts aimed at the list anchor.
            preview.targetPositionOnScreen = placeholder.heroListPlaceholder;
        }

        /// <summary>The settings window: audio and graphics tabs, saved in PlayerPrefs and applied at start.</summary>
        private void BuildSettings()
        {
            // Settings sits on the canvas with the false flag and is shared through
            // lem.settingsManager.
            lem.settingsManager = Kit.Add<SettingsManager>("Settings", canvas, false);
            SettingsManager settingsManager = lem.settingsManager;
            GameObject s = settingsManager.gameObject;
            SettingsTabManager tabs = Kit.Add<SettingsTabManager>(s);
            // Tab text is white when selected and grey at 0.5 otherwise.
            tabs.selectedTabColor = Color.white;
            tabs.notSelectedTabColor = new Color(0.5f, 0.5f, 0.5f);
            Sprite underline = new Sprite { name = "soulignement" };
            GameObject tabBar = Kit.Obj("Tabs", s);
            Button audioTab = Kit.Button(tabBar, "Audio", null, tabs, "onAudioTabClicked");
            tabs.AudioTabText = Kit.Tmp(audioTab.gameObject, "Text", "Audio");
            tabs.AudioTabUnderline = Kit.Obj("Underline", audioTab.gameObject);
            tabs.AudioTabUnderline.AddComponent<Image>().sprite = underline;
            Button graphicsTab = Kit.Button(tabBar, "Graphics", null, tabs, "onGraphicsTabClicked");
            tabs.GraphicsTabText = Kit.Tmp(graphicsTab.gameObject, "Text", "Graphismes");
            // Graphics starts as the unselected tab: its text takes the same grey as
            // notSelectedTabColor, and its underline, like its settings panel, gets the false
            // flag, so Audio shows first.
            tabs.GraphicsTabText.color = new Color(0.5f, 0.5f, 0.5f);
            tabs.GraphicsTabUnderline = Kit.Obj("Underline", graphicsTab.gameObject, false);
            tabs.GraphicsTabUnderline.AddComponent<Image>().sprite = underline;
            tabs.AudioSettingsTab = Kit.Obj("AudioSettings", s);
            tabs.GraphicsSettingsTab = Kit.Obj("GraphicsSettings", s, false);

            // A new AudioMixer named "Mixer" is given to the settings manager.
            settingsManager.mixer = new AudioMixer { name = "Mixer" };
            // Both volume sliders span -80 to 20 and report every change to their own
            // SettingsManager handler.
            settingsManager.musicVolumeSlider = Kit.Slider(tabs.AudioSettingsTab, "MusicVolume", -80, 20);
            Kit.On(settingsManager.musicVolumeSlider.onValueChanged, settingsManager, "onMusicLevelVolumeChanged");
            settingsManager.spellVolumeSlider = Kit.Slider(tabs.AudioSettingsTab, "SpellVolume", -80, 20);
            Kit.On(settingsManager.spellVolumeSlider.onValueChanged, settingsManager, "onSpellEffectLevelVolumeChanged");
            // Six quality assets, as many as the six preset labels passed to the Quality selector
            // below.
            settingsManager.presetQualities = new RenderPipelineAsset[6];
            for (int i = 0; i < 6; i++) settingsManager.presetQualities[i] = new UniversalRenderPipelineAsset { name = "Quality" + i };
            settingsManager.presetQualitySelector = Kit.SelectField(tabs.GraphicsSettingsTab, "Quality", new List<string> { "Très basse", "Basse", "Moyenne", "Haute", "Très haute", "Ultra" }, settingsManager, "onQualityPresetChanged");
            // Seven frame-rate choices, from 24 to 240 frames per second plus "Illimité", go to
            // onVSyncChanged.
            settingsManager.graphicsVSyncSelector = Kit.SelectField(tabs.GraphicsSettingsTab, "FrameRate", new List<string> { "24 ips", "30 ips", "60 ips", "72 ips", "144 ips", "240 ips", "Illimité" }, settingsManager, "onVSyncChanged");
            // Back returns through lem rather than through the settings manager.
            Kit.Button(s, "Back", "Retour", lem, "onSettingBackButtonClick");
        }
    }
}
