/*
 * Keeps the player's credentials, token, secret, pseudo and progress counters on one component,
 * reached through the static getInstance. The instance is registered when the object is
 * constructed and again in Start. Update calls getInstance each frame, which reloads the active
 * scene whenever no instance is registered. Values live only in this object's fields, and nothing
 * here saves them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SessionInfoModel : MonoBehaviour
{
    /// <summary>
    /// Read by getInstance and by every caller through it; set by the constructor and again by
    /// Start.
    /// </summary>
    private static SessionInfoModel instance;

    private string username;
    private string password;
    private string token;
    private string pseudo;
    private string secret;
    private int xp;
    private int gold;
    private int gem;
    private int amountVictoryPvp;
    private int amountLossPvp;
    private int amountVictoryDungeon;
    private int amountLossDungeon;
    private int eloRating;

    /// <summary>
    /// The instance is set as the component is created, so callers that run before its Start
    /// find it too.
    /// </summary>
    private SessionInfoModel()
    {
        instance = this;
    }

    /// <summary>
    /// With no instance (a scene without the component) it reloads the active scene and still
    /// returns null this call, so callers must handle null.
    /// </summary>
    public static SessionInfoModel getInstance()
    {
        if (instance == null)
        {
            // Reloading is meant to let the scene's component be created again and register itself.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        return instance;
    }

    private void Start()
    {
        // Registering again here makes the instance point to this component even if another one
        // was constructed after it.
        SessionInfoModel.instance = this;
    }

    void Update()
    {
        // Runs the null check every frame, so losing the registered instance triggers a scene
        // reload from here.
        getInstance();
    }

    public void setUsernamePassword(string username, string password)
    {
        this.username = username;
        this.password = password;
    }

    public void setToken(string token)
    {
        this.token = token;
    }

    public void setSecret(string secret)
    {
        this.secret = secret;
    }

    public void setPseudo(string pseudo)
    {
        this.pseudo = pseudo;
    }

    public void setXp(int xp)
    {
        this.xp = xp;
    }

    /// <summary>
    /// Adds the gain as given: a negative gain lowers the total, nothing clamps it, and int
    /// addition wraps on overflow in the default unchecked context.
    /// </summary>
    public void addXp(int xpGain)
    {
        this.xp = this.xp + xpGain;
    }

    public void setGold(int gold)
    {
        this.gold = gold;
    }

    /// <summary>
    /// Same rule as addXp.
    /// </summary>
    public void addGold(int goldGain)
    {
        this.gold = this.gold + goldGain;
    }

    public void setGem(int gem)
    {
        this.gem = gem;
    }

    public void addGem(int gemGain)
    {
        this.gem = this.gem + gemGain;
    }

    public void setAmountVictoryPvp(int v)
    {
        amountVictoryPvp = v;
    }

    public void setAmountVictoryDungeon(int v)
    {
        amountVictoryDungeon = v;
    }

    public void setAmountLossPvp(int v)
    {
        amountLossPvp = v;
    }

    public void setAmountLossDungeon(int v)
    {
        amountLossDungeon = v;
    }

    /// <summary>
    /// The add methods raise a counter by one per call, while the set methods replace it outright.
    /// </summary>
    public void addVictoryPvp()
    {
        ++amountVictoryPvp;
    }

    public void addLossPvp()
    {
        ++amountLossPvp;
    }

    public void addVictoryDungeon()
    {
        ++amountVictoryDungeon;
    }


    public void addLossDungeon()
    {
        ++amountLossDungeon;
    }

    public void setEloRating(int v)
    {
        eloRating = v;
    }

    public string getUsername()
    {
        return username;
    }

    public string getPassword()
    {
        return password;
    }

    public string getToken()
    {
        return token;
    }

    public string getPseudo()
    {
        return pseudo;
    }

    public string getSecret()
    {
        return secret;
    }

    public int getXp()
    {
        return xp;
    }

    public int getGold()
    {
        return gold;
    }

    public int getGem()
    {
        return gem;
    }

    public int getAmountVictoryPvp()
    {
        return amountVictoryPvp;
    }

    public int getAmountVictoryDungeon()
    {
        return amountVictoryDungeon;
    }

    public int getAmountLossPvp()
    {
        return amountLossPvp;
    }

    public int getAmountLossDungeon()
    {
        return amountLossDungeon;
    }

    public int getEloRating()
    {
        return eloRating;
    }
}
