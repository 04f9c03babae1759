using System;
using StandIn;

namespace Host
{
    /// <summary>The build's scenes by index, as the build settings list them.</summary>
    public static class Scenes
    {
        public static Settings Settings = new Settings();

        static Scenes()
        {
            Engine.SceneNames.Add("Menu");
            while (Engine.SceneNames.Count <= 2) Engine.SceneNames.Add("");
            Engine.SceneNames[2] = "CharacterCreation";
        }

        public static void Build(int index)
        {
            switch (index)
            {
                case 0:
                    new Scene0(Settings).Build();
                    break;
                case 2:
                    new SceneCharacterCreation().Build();
                    break;
                default:
                    throw new ArgumentException("no scene " + index);
            }
        }
    }
}
