using UnityEngine.UI;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The trailer button of the login screen: its TrailerStarter loads scene 1.</summary>
        private void BuildTrailerButton()
        {
            Button trailer = Kit.Button(lem.loginScreen, "Trailer", "Bande-annonce");
            Kit.On(trailer.onClick, Kit.Add<TrailerStarter>(trailer.gameObject), "StartTrailer");
        }
    }
}
