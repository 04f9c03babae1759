/*
 * A serializable holder for the battle screen's UI objects, action bar, result screen and camera
 * references, so Unity can store and show them when it is used as a component field.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleUIElements
{
    public GameObject readyButton;
    public GameObject characterDetailsCloseButtonParticle;
    public GameObject characterDetailsContainer;
    public ActionBarSpellSlots actionBarSlotsManager;
    public GameObject endTurnButton;
    public GameObject beginTurnNotif;
    public GameObject entitiesNameAndLifeBarContainer;
    public GameObject controlledEntitySelector;
    public GameObject spellInfo;
    public ResultScreenManager endOfBattleScreen;
    public Camera battleCamera;
    public CameraAutoTarget battleCameraTarget;
}
