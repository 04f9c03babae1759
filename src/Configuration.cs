using UnityEngine;

/*Centralized place to get the urls (modes, assets...) and other potential configurations
    When deploying on prod, we just have to change the constants here to target another environment
*/
public class Configuration
{
    /// <summary>
    /// Endpoints used by the rest of the game. Change them here to point at another environment.
    /// </summary>
    public static string ArenaAPIServerURL = "https://api.arena-server.example";
    public static string AssetsServerURL = "https://assets.arena-server.example";
    public static string GameServerHost = "arena-server.example";
}
