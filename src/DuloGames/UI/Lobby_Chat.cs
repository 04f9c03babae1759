namespace DuloGames.UI {
    /// <summary>
    /// The lobby's private chat window, the same window as the menu's.
    /// </summary>
    public class Lobby_Chat : Demo_Chat
    {
    }
}
