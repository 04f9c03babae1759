/*
 * Maps scene indices 0 to 5 to their builders. The static constructor runs before any Build call;
 * it registers the six scene names in index order and points the asset listing at Resources.txt
 * next to the running application.
 */
using System;
using StandIn;

namespace Host
{
    /// <summary>The build's scenes by index, as the build settings list them.</summary>
    public static class Scenes
    {
        /// <summary>
        /// This shared Settings instance is passed only to scene 0.
        /// </summary>
        public static Settings Settings = new Settings();

        static Scenes()
        {
            Engine.SceneNames.AddRange(new[] { "Menu", "Trailer", "CharacterCreation", "AnimationTest", "MapTools", "SceneEffects" });
            Assets.ResourcesListing = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources.txt");
        }

        public static void Build(int index)
        {
            switch (index)
            {
                case 0:
                    new Scene0(Settings).Build();
                    break;
                case 1:
                    new SceneTrailer().Build();
                    break;
                case 2:
                    new SceneCharacterCreation().Build();
                    break;
                case 3:
                    new SceneAnimationTest().Build();
                    break;
                case 4:
                    new SceneMapTools().Build();
                    break;
                case 5:
                    new SceneEffects().Build();
                    break;
                default:
                    // Any index outside 0 to 5 throws.
                    throw new ArgumentException("no scene " + index);
            }
        }
    }
}
