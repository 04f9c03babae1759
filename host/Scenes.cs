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
        }

        public static void Build(int index)
        {
            switch (index)
            {
                case 0:
                    new Scene0(Settings).Build();
                    break;
                default:
                    throw new ArgumentException("no scene " + index);
            }
        }
    }
}
