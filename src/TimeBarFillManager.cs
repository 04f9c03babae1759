/*
 * Each frame fills the progress bar with the battle's remaining-time fraction, clamped to 0–1.
 * With no battle data the bar keeps its last fill.
 */
using UnityEngine;
using UnityEngine.UI;
using DuloGames.UI;


public class TimeBarFillManager : MonoBehaviour
{
    [SerializeField]
    private UIProgressBar progressBar;

    [SerializeField]
    private LoginEventManager gameEventManager;

    void Start()
    {
    }

    void Update()
    {
		ModelBattle battleModel = gameEventManager.getBattleData();
		if (battleModel != null)
		{
			// For example, 1.2 becomes 1 and -0.1 becomes 0.
			progressBar.fillAmount = Mathf.Clamp(battleModel.getTimeLeftPercent(), 0f, 1f);
		}
    }
}
