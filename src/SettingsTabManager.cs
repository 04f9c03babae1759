/*
 * Switches between the audio and graphics settings panels. Each handler first deselects the other
 * tab's label colour, underline and panel, then selects its own, so after either call exactly one
 * panel is visible. Before any click, the panels are in whatever state they start with.
 */
using TMPro;
using UnityEngine;

public class SettingsTabManager : MonoBehaviour
{

    public GameObject AudioSettingsTab;
    public GameObject GraphicsSettingsTab;

    public TextMeshProUGUI AudioTabText;
    public GameObject AudioTabUnderline;

    public TextMeshProUGUI GraphicsTabText;
    public GameObject GraphicsTabUnderline;

    public Color selectedTabColor;
    public Color notSelectedTabColor;


    public void onAudioTabClicked()
    {
        GraphicsTabText.color = notSelectedTabColor;
        GraphicsTabUnderline.SetActive(false);
        GraphicsSettingsTab.SetActive(false);

        AudioTabText.color = selectedTabColor;
        AudioTabUnderline.SetActive(true);
        AudioSettingsTab.SetActive(true);
    }

    public void onGraphicsTabClicked()
    {
        AudioTabText.color = notSelectedTabColor;
        AudioTabUnderline.SetActive(false);
        AudioSettingsTab.SetActive(false);

        GraphicsTabText.color = selectedTabColor;
        GraphicsTabUnderline.SetActive(true);
        GraphicsSettingsTab.SetActive(true);
    }
}
