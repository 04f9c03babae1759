/*
 * Refreshes the player header every frame from SessionInfoModel: the name with PvP rank and rank
 * colour, the rating, and XP progress.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserLevelInfoManager : MonoBehaviour
{
    public TextMeshProUGUI userPseudoText;
    public TextMeshProUGUI userLevelText;
    public TextMeshProUGUI xpProgressText;
    public Slider xpProgressSlider;
    public BadgeManager badgeManager;

    private float xpPercent;
    private float xpVariation;
    private int currentLvlXp;

    // Start is called before the first frame update
    void Start()
    {
        xpPercent = 0.0f;
        xpVariation = 1.0f;
        // Fixed XP target: all progress is measured against 10,000,000.
        currentLvlXp = 10000000;
    }

    // Update is called once per frame
    void Update()
    {
        var rankPointsValue = SessionInfoModel.getInstance().getEloRating();
        var xpValue = SessionInfoModel.getInstance().getXp();

        // setElo runs before getRankName and getRankColor so both reflect the current rating.
        badgeManager.setElo(rankPointsValue);

        this.userPseudoText.text = SessionInfoModel.getInstance().getPseudo() + " (Rang JcJ : " + badgeManager.getRankName() + ")";
        this.userPseudoText.color = badgeManager.getRankColor();
        this.userLevelText.text = rankPointsValue.ToString();

        // For example, 2,500,000 XP gives 0.25 on the slider and "2500000/10000000" as text.
        var xpPercent = ((float)xpValue) / currentLvlXp;
        xpProgressSlider.value = xpPercent;
        xpProgressText.text = xpValue + "/" + currentLvlXp;
    }
}
