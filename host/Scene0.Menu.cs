using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The menu: its sub-screens, the user header, settings, the hero screens, the menu camera and background.</summary>
        private void BuildMenu()
        {
            lem.MenuCamera = Kit.Obj("MenuCamera", (Transform)null);
            Camera menuCamera = Kit.Add<Camera>(lem.MenuCamera);
            lem.MenuCamera.tag = "MainCamera";
            lem.MenuBackgroundObjects = Kit.Obj("MenuBackgroundObjects", (Transform)null);
            Kit.Obj("Directional Light", (Transform)null).AddComponent<Light>();
            lem.menuSkybox = Kit.Add<SkyboxManagement>(managers);
            lem.menuLightConfiguration = Kit.Add<LightManagement>(managers);
            lem.menuLightConfiguration.color = Color.white;
            lem.menuLightConfiguration.intensity = 1;

            lem.menuScreen = Kit.Obj("Menu", canvas, false);
            GameObject header = Kit.Obj("Header", lem.menuScreen);
            UserLevelInfoManager level = Kit.Add<UserLevelInfoManager>(header);
            level.userPseudoText = Kit.Tmp(header, "Pseudo");
            level.userLevelText = Kit.Tmp(header, "Rank");
            level.xpProgressSlider = Kit.Slider(header, "Xp");
            level.xpProgressText = Kit.Tmp(header, "XpText");
            level.badgeManager = Kit.Add<BadgeManager>("Badge", header);
            Kit.Set(level.badgeManager, "BadgeImage", Kit.Add<Image>("Image", level.badgeManager.gameObject));
            StatusTextDisplay chatStatus = Kit.Add<StatusTextDisplay>("ChatStatus", header);
            chatStatus.gameObject.AddComponent<Text>();
            chatStatus.connectionToCheck = chatClient;
            GemSync money = Kit.Add<GemSync>(header);
            money.goldText = Kit.Tmp(header, "Gold");
            money.gemText = Kit.Tmp(header, "Gems");

            lem.HomeSubScreen = Kit.Obj("Home", lem.menuScreen);
            lem.PlaySubScreen = Kit.Obj("Play", lem.menuScreen, false);
            lem.PlayDungeonSubScreen = Kit.Obj("Dungeon", lem.menuScreen, false);
            lem.PlayPvpSubScreen = Kit.Obj("Pvp", lem.menuScreen, false);
            lem.heroMenuContainer = Kit.Obj("HeroMenu", canvas, false);
            lem.heroListMenuContainer = Kit.Obj("HeroList", lem.heroMenuContainer);
            lem.heroDetail = Kit.Add<HeroDetail>("HeroDetail", lem.heroMenuContainer, false);

            lem.settingsManager = Kit.Add<SettingsManager>("Settings", canvas, false);
            SettingsManager settingsManager = lem.settingsManager;
            settingsManager.mixer = new AudioMixer { name = "Mixer" };
            settingsManager.musicVolumeSlider = Kit.Slider(settingsManager.gameObject, "MusicVolume", -80, 20);
            Kit.On(settingsManager.musicVolumeSlider.onValueChanged, settingsManager, "onMusicLevelVolumeChanged");
            settingsManager.spellVolumeSlider = Kit.Slider(settingsManager.gameObject, "SpellVolume", -80, 20);
            Kit.On(settingsManager.spellVolumeSlider.onValueChanged, settingsManager, "onSpellEffectLevelVolumeChanged");
            settingsManager.presetQualities = new RenderPipelineAsset[6];
            for (int i = 0; i < 6; i++) settingsManager.presetQualities[i] = new UniversalRenderPipelineAsset { name = "Quality" + i };
            settingsManager.presetQualitySelector = SelectField(settingsManager.gameObject, "Quality", new List<string> { "Très basse", "Basse", "Moyenne", "Haute", "Très haute", "Ultra" }, settingsManager, "onQualityPresetChanged");
            settingsManager.graphicsVSyncSelector = SelectField(settingsManager.gameObject, "FrameRate", new List<string> { "24 ips", "30 ips", "60 ips", "72 ips", "144 ips", "240 ips", "Illimité" }, settingsManager, "onVSyncChanged");
        }

        /// <summary>A SelectFieldManager: the value between two arrows, its change sent to method on target.</summary>
        private static SelectFieldManager SelectField(GameObject parent, string name, List<string> values, Object target, string method)
        {
            SelectFieldManager field = Kit.Add<SelectFieldManager>(name, parent);
            field.Values = values;
            field.previousArrowGO = Kit.Button(field.gameObject, "Previous", "<", field, "switchToPreviousValue");
            field.text = Kit.Tmp(field.gameObject, "Value");
            field.nextArrowGO = Kit.Button(field.gameObject, "Next", ">", field, "switchToNextValue");
            Kit.On(field.onValueChanged, target, method);
            return field;
        }
    }
}
