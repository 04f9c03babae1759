/*
 * Fills the end-of-battle screen. setVictoryState or setDefeatState switches the visuals and
 * title, setReward fills the three reward counters, and setSaveSuccess and setBattleDuration set
 * the remaining texts. The last victory or defeat state is kept so getMusic can pick the matching
 * clip; before either call, it defaults to victory.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ResultScreenManager : MonoBehaviour
{
    public GameObject decedeMoiGO;
    public GameObject starGO;
    public TextMeshProUGUI titleHanOuais;
    public Image titleBGHanOuais;
    public Color victoryColor;
    public Color defeatColor;

    public AudioClip winnerMusic;
    public AudioClip loserMusic;

    public RewardManager gemReward;
    public RewardManager goldReward;
    public RewardManager xpReward;

    public TextMeshProUGUI battleDurationText;
    public GameObject saveFailedMessage;

    private bool currentState = true;

    public void setVictoryState()
    {
        setState(true);
    }

    public void setDefeatState()
    {
        setState(false);
    }

    private void setState(bool victory)
    {
        decedeMoiGO.SetActive(!victory);
        starGO.SetActive(victory);
        titleHanOuais.text = victory?"Victoire":"Défaite";
        titleBGHanOuais.color = victory?victoryColor:defeatColor;

        currentState = victory;
    }

    public void setReward(int xp, int gold, int gem)
    {
        xpReward.setQuantity(xp);
        goldReward.setQuantity(gold);
        gemReward.setQuantity(gem);

        // XP is always shown. Gold and gem counters are hidden at zero or below, though their
        // quantity is still written.
        goldReward.gameObject.SetActive(gold>0);
        gemReward.gameObject.SetActive(gem>0);
    }

    internal AudioClip getMusic()
    {
        return currentState?winnerMusic:loserMusic;
    }

    public void setSaveSuccess(bool saveSuccess)
    {
        saveFailedMessage.SetActive(!saveSuccess);
    }

    public void setBattleDuration(int seconds)
    {
        string val = "";
        // The seconds parameter is reused as the out argument, so from here it holds only the
        // remainder under a minute.
        convertToHMS(seconds, out int hours, out int minutes, out seconds);
        // Parts equal to zero are skipped along with their unit, so 3725 seconds reads "1 heure 2
        // minutes 5 secondes" and 60 reads "1 minute ". An input of 0 leaves the value empty.
        if (hours>0)
        {
            val += hours.ToString()+" heure";
            if(hours > 1) {
                val += "s";
            }
            val +=" ";
        }
        if (minutes>0)
        {
            val += minutes.ToString()+" minute";
            if(minutes > 1) {
                val += "s";
            }
            val +=" ";
        }
        if(seconds>0)
        {
            val += seconds.ToString()+" seconde";
            if(seconds > 1) {
                val += "s";
            }
        }

        battleDurationText.text = "Durée du combat : "+val;
    }

    private void convertToHMS(int secondsCount, out int hours, out int minutes, out int seconds)
    {
        // Integer division: 3725 gives 1 hour, (3725-3600)/60 gives 2 minutes, and 3725-3600-120
        // leaves 5 seconds.
        hours = (int)(secondsCount/3600);
        minutes = (int)(secondsCount - (hours*3600))/60;
        seconds = (int)(secondsCount - (hours*3600)-(minutes*60));
    }
}
