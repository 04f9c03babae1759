/*
 * Builds the character creation screen. A managers object holds the event system and the asset
 * loader, which is limited to one bundle. The preview appearance is built next, then a canvas
 * whose step manager owns the two step panels. Step 1 holds the nation and class entries; each
 * entry is a button whose click raises the entry's selected event into its manager. Step 2 holds
 * the sex, hair, head and beard fields, one swatch per row of Colors, and the back and validate
 * buttons. Fields and handlers are named as strings through Kit.Set and Kit.On, so each string
 * must match a member of its target component exactly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scene 2: character creation. Step 1 picks the nation and the class (its default gear goes on
    /// the preview), step 2 the sex, hair, head, beard and colours; Valider posts the new player.
    /// The preview is a modular appearance whose parts the asset loader reads from the local bundle
    /// modular_characters (./Assets/AssetBundles/Windows/ under the working directory).
    /// </summary>
    public class SceneCharacterCreation
    {
        /// <summary>
        /// The order here is the order the part meshes are added under each model. Each name also
        /// forms a field name, for example Helmet becomes maleDefaultHelmet and
        /// femaleDefaultHelmet.
        /// </summary>
        private static readonly string[] Parts = { "Hair", "Head", "Beard", "Helmet", "Body", "Gauntlets", "Legs", "Boots", "Cape" };

        /// <summary>
        /// Each row holds a key, the label the swatch shows, and a starting colour in hex. The key
        /// forms three member names: cloth1 gives the appearance field cloth1Color, the page field
        /// cloth1ColorSelector and the page setter setCloth1Color. A row added here therefore shows
        /// up both in the preview's colours and in the swatches.
        /// </summary>
        private static readonly string[][] Colors =
        {
            new[] { "skin", "Peau", "E0AC8A" }, new[] { "eyes", "Yeux", "3A6EA5" }, new[] { "sclera", "Sclère", "F2F2F2" },
            new[] { "hair", "Cheveux", "4A3020" }, new[] { "lips", "Lèvres", "B0605A" }, new[] { "scars", "Cicatrices", "A07060" },
            new[] { "cloth1", "Tissu 1", "7A1F1F" }, new[] { "cloth2", "Tissu 2", "2F4F7A" }, new[] { "cloth3", "Tissu 3", "D8C8A0" },
            new[] { "leather1", "Cuir 1", "5A3A1E" }, new[] { "leather2", "Cuir 2", "3E2A16" }, new[] { "leather3", "Cuir 3", "7A5634" },
            new[] { "metal1", "Métal 1", "A8A8B0" }, new[] { "metal2", "Métal 2", "C8A040" }, new[] { "metal3", "Métal 3", "606068" },
        };

        /// <summary>
        /// This field is set only by Build and is not read anywhere else in this class.
        /// </summary>
        private GameObject canvas;

        public void Build()
        {
            GameObject managers = Kit.Obj("Managers", (Transform)null);
            Kit.Add<EventSystem>(managers);
            // The loader comes first: the menu's Start already asks it for the part lists.
            PolytopeAssetLoader loader = Kit.Add<PolytopeAssetLoader>(managers);
            // Only this one bundle is listed, so every part the loader reports comes from it.
            loader.bundleNames = new[] { "modular_characters" };

            PolytopeAppearance appearance = Appearance();
            canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            CharacterCreationStepManager steps = Kit.Add<CharacterCreationStepManager>(canvas);
            steps.appearance = appearance;
            steps.step1UI = Kit.Obj("Step1", canvas);
            steps.step2UI = Kit.Obj("Step2", canvas, false);
            steps.nationManager = Nations(steps.step1UI);
            steps.classManager = Classes(steps.step1UI, appearance);
            // The default class (id 1) is applied once the loader reports it is ready, not when
            // the scene is built.
            Kit.On(loader.onAssetLoaderReady, steps.classManager, "selectDefaultClass");
            // Each button calls a method on the step manager, named by the last argument.
            Kit.Button(steps.step1UI, "Next", "Suivant", steps, "setStep2");

            Menu(steps.step2UI, appearance);
            ColorPage(steps.step2UI, appearance);
            Kit.Button(steps.step2UI, "Back", "Retour", steps, "setStep1");
            Kit.Button(steps.step2UI, "Validate", "Valider", steps, "validateCharacterCreation");
            // The catalogue's publishing, a tool button beside the screens.
            Kit.Button(canvas, "Publish", "Publier les apparences", loader, "SendStuffToAPI");
        }

        /// <summary>The preview: male and female models with their default parts on one skeleton each, and the starting colours.</summary>
        private static PolytopeAppearance Appearance()
        {
            PolytopeAppearance appearance = Kit.Add<PolytopeAppearance>("Character", (GameObject)null);
            // One Material instance is shared by every part mesh of both models and is also passed
            // to the appearance.
            Material material = new Material { name = "Modular" };
            Kit.Set(appearance, "materialToApply", material);
            foreach (string sex in new[] { "Male", "Female" })
            {
                GameObject model = Kit.Obj(sex, appearance.gameObject, sex == "Female");
                Kit.Set(appearance, sex.ToLower() + "Model", model);
                // Each model gets its own Armature/Hips chain, and every part is skinned to that
                // single Hips bone.
                Transform hips = Kit.Obj("Hips", Kit.Obj("Armature", model)).transform;
                foreach (string part in Parts)
                {
                    // The female model gets no Beard mesh, so femaleDefaultBeard is never set.
                    if (sex == "Female" && part == "Beard") continue;
                    SkinnedMeshRenderer mesh = Kit.Add<SkinnedMeshRenderer>(part, model);
                    mesh.sharedMaterial = material;
                    mesh.rootBone = hips;
                    mesh.bones = new[] { hips };
                    Kit.Set(appearance, sex.ToLower() + "Default" + part, mesh.gameObject);
                }
            }
            // Every row of Colors sets a starting colour field on the appearance.
            foreach (string[] c in Colors) Kit.Set(appearance, c[0] + "Color", Hex(c[2]));
            return appearance;
        }

        private static Color Hex(string hex)
        {
            // The hex string is parsed as one base-16 integer, for example "FF8000" gives
            // 0xFF8000. The shifts then split it into bytes: red is 255 giving 1, green is 128
            // giving about 0.502, blue is 0 giving 0. Alpha is always 1. A string that is not
            // valid hex makes Convert.ToInt32 throw a FormatException.
            int rgb = System.Convert.ToInt32(hex, 16);
            return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1);
        }

        /// <summary>The nations, the entry that shows the chosen one, and one environment each.</summary>
        private static NationSelectionManager Nations(GameObject parent)
        {
            NationSelectionManager nations = Kit.Add<NationSelectionManager>("Nations", parent);
            // The Current entry has id 0, no manager, an empty label and white colours; it only
            // displays the chosen nation.
            nations.currentNationSelectionObj = NationEntry(nations.gameObject, "Current", null, 0, "", Color.white);
            nations.nationsMeta = new[]
            {
                NationEntry(nations.gameObject, "North", nations, 1, "Royaume du Nord", new Color(0.3f, 0.5f, 0.9f, 1)),
                NationEntry(nations.gameObject, "South", nations, 2, "Empire du Sud", new Color(0.9f, 0.5f, 0.2f, 1)),
            };
            GameObject environments = Kit.Obj("Environments", (Transform)null);
            // The environments are listed in the same order as nationsMeta: North, then South.
            nations.nationsEnvironments = new[] { Kit.Obj("North", environments), Kit.Obj("South", environments) };
            // Nation 1, the North entry, is the default.
            nations.DefaultNationId = 1;
            return nations;
        }

        private static NationEntryMeta NationEntry(GameObject parent, string name, NationSelectionManager manager, int id, string label, Color color)
        {
            NationEntryMeta entry = Kit.Add<NationEntryMeta>(name, parent);
            entry.nationId = id;
            entry.NationName = label;
            entry.NationTextColor = color;
            entry.NationBadgeColor = color;
            // Id 0 gets no badge sprite; any other id gets one named after the entry, for example
            // badge_north.
            entry.NationBadge = id == 0 ? null : new Sprite { name = "badge_" + name.ToLower() };
            entry.textObj = Kit.Label(entry.gameObject, "Name");
            entry.imageObj = Kit.Add<Image>("Badge", entry.gameObject);
            // Only entries given a manager become clickable and forward their selection to that
            // manager.
            if (manager != null)
            {
                Kit.On(entry.gameObject.AddComponent<Button>().onClick, entry, "onClicked");
                Kit.On(entry.onSelectedEvent, manager, "selectNation");
            }
            return entry;
        }

        /// <summary>The classes (the heroes' ids) with the gear each puts on the preview.</summary>
        private static ClassSelectionManager Classes(GameObject parent, PolytopeAppearance appearance)
        {
            ClassSelectionManager classes = Kit.Add<ClassSelectionManager>("Classes", parent);
            classes.appearanceToUpdate = appearance;
            // Class 1 (Guerrier) is the one chosen when the loader becomes ready.
            classes.DefaultClassId = 1;
            classes.classesMeta = new[]
            {
                ClassEntry(classes, 1, "Guerrier", new ClassDefaultStuff { Helmet = "CC_Male_Guerrier_Helmet", Body = "CC_Male_Guerrier_Body", Cape = "",
                    Gauntlets = "CC_Male_Guerrier_Gauntlets", Legs = "CC_Male_Guerrier_Legs", Boots = "CC_Male_Guerrier_Boots" }),
                ClassEntry(classes, 2, "Mage", new ClassDefaultStuff { Helmet = "", Body = "CC_Male_Mage_Body", Cape = "CC_Male_Mage_Cape",
                    Gauntlets = "", Legs = "CC_Male_Mage_Legs", Boots = "CC_Male_Mage_Boots" }),
            };
            return classes;
        }

        private static ClassEntryMeta ClassEntry(ClassSelectionManager classes, int id, string name, ClassDefaultStuff stuff)
        {
            ClassEntryMeta entry = Kit.Add<ClassEntryMeta>(name, classes.gameObject);
            entry.classId = id;
            entry.stuff = stuff;
            entry.outline = Kit.Add<Outline>(entry.gameObject);
            entry.outline.effectColor = new Color(1, 0.84f, 0, 1);
            // The gold outline starts disabled on every class entry.
            entry.outline.enabled = false;
            Kit.Label(entry.gameObject, "Text", name);
            Kit.On(entry.gameObject.AddComponent<Button>().onClick, entry, "onClicked");
            // A click raises the entry's own selected event, which this line routes to selectClass
            // on the class manager.
            Kit.On(entry.onSelectedEvent, classes, "selectClass");
            return entry;
        }

        /// <summary>The sex, hair, head and beard fields.</summary>
        private static void Menu(GameObject parent, PolytopeAppearance appearance)
        {
            CharacterCreationMenuManager menu = Kit.Add<CharacterCreationMenuManager>("Appearance", parent);
            menu.appearance = appearance;
            GameObject go = menu.gameObject;
            // Changing sex calls onSelectedSexChanged, while every other field and checkbox calls
            // updateAppearance.
            menu.SexSelectField = Kit.SelectField(go, "Sex", new List<string> { "Homme", "Femme" }, menu, "onSelectedSexChanged").gameObject;
            menu.HasHairCheckbox = Check(go, "HasHair", "Cheveux", true, menu);
            // The hair, head and beard fields start with empty option lists.
            menu.HairSelectField = Kit.SelectField(go, "Hair", new List<string>(), menu, "updateAppearance").gameObject;
            menu.HeadSelectField = Kit.SelectField(go, "Head", new List<string>(), menu, "updateAppearance").gameObject;
            // Hair starts checked and beard starts unchecked.
            menu.HasBeardCheckbox = Check(go, "HasBeard", "Barbe", false, menu);
            menu.BeardSelectField = Kit.SelectField(go, "Beard", new List<string>(), menu, "updateAppearance").gameObject;
        }

        private static GameObject Check(GameObject parent, string name, string label, bool isOn, CharacterCreationMenuManager menu)
        {
            Toggle toggle = Kit.Toggle(parent, name, isOn);
            Kit.Label(toggle.gameObject, "Label", label);
            Kit.On(toggle.onValueChanged, menu, "updateAppearance");
            return toggle.gameObject;
        }

        /// <summary>The colour page: a swatch per part colour, and the picker that changes the selected one.</summary>
        private static void ColorPage(GameObject parent, PolytopeAppearance appearance)
        {
            ColorSelectionPageManager page = Kit.Add<ColorSelectionPageManager>("Colors", parent);
            page.appearance = appearance;
            page.colorPicker = Kit.Add<FlexibleColorPicker>("Picker", page.gameObject);
            page.colorPicker.hexInput = Kit.Input(page.colorPicker.gameObject, "Hex");
            // Every change the picker makes is reported to the page through onColorChanged.
            Kit.On(page.colorPicker.onColorChange, page, "onColorChanged");
            foreach (string[] c in Colors)
            {
                // The object name is the key with its first letter capitalised, for example cloth1
                // becomes Cloth1.
                PartColorSelectorManager swatch = Kit.Add<PartColorSelectorManager>(char.ToUpper(c[0][0]) + c[0].Substring(1), page.gameObject);
                swatch.partName = c[1];
                swatch.partNameText = Kit.Label(swatch.gameObject, "Name");
                swatch.buttonImage = Kit.Add<Image>("Color", swatch.gameObject);
                swatch.buttonOutline = Kit.Add<Outline>(swatch.gameObject);
                swatch.colorPicker = page.colorPicker;
                swatch.selectedOutlineColor = Color.white;
                swatch.nonSelectedOutlineColor = Color.black;
                // The outline starts black, matching the unselected colour, so swatches look
                // unselected before any click.
                swatch.buttonOutline.effectColor = Color.black;
                swatch.selectedOutlineThickness = 3;
                swatch.nonSelectedOutlineThickness = 1;
                Kit.On(swatch.gameObject.AddComponent<Button>().onClick, swatch, "onClicked");
                // The setter name follows the same rule as the object name, giving setCloth1Color
                // for cloth1.
                string setter = "set" + char.ToUpper(c[0][0]) + c[0].Substring(1) + "Color";
                Kit.On(swatch.onColorUpdate, page, setter);
                // The page field is key plus ColorSelector, for example cloth1ColorSelector.
                Kit.Set(page, c[0] + "ColorSelector", swatch);
            }
        }
    }
}
