/*
 * Colors one grid cell every frame from the battle model: team colors in the preparation phase,
 * and in the battle phase either movement path colors or spell targeting colors. The cell's grid
 * position is fixed once in Start and checked against the model's zone lists through
 * ZoneCalculator.
 */
using UnityEngine;

public class CellColorationManager : MonoBehaviour
{
    // Inspector
    public Color team1Color;
    public Color team2Color;
    public Color pathColor;
    public Color pathHighlightColor;
    public Color targettableColor;
    public Color nonTargettableColor;
    public Color targettedColor;
    public Color forbidTargetColor;
    public Color defaultColor;
    public LoginEventManager gameEventManager;
    private MeshRenderer meshRenderer;

    public ModelGridObject.IsAccessibleEnum isAccessible;
    /// <summary>
    /// Team number used only in the preparation phase; 1 and 2 each pick a color, and any other
    /// value leaves the material color as it was.
    /// </summary>
    public int teamFight;
    private Point2D position;

    // Use this for initialization
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // Grid coordinates come from world x and z, truncated toward zero by the int cast (for
        // example 3.8 gives 3); they are read only here, so later moves of the cell are not
        // reflected.
        position = new Point2D((int)transform.position.x, (int)transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        // SET COLOR
        if (gameEventManager.getBattleData().getBattleState() == ModelBattle.BattleStateEnum.PREPARATION_PHASE) {
            if (teamFight == 1)
                meshRenderer.material.color = team1Color;
            else if (teamFight == 2)
                meshRenderer.material.color = team2Color;
        } else if(gameEventManager.getBattleData().getBattleState() == ModelBattle.BattleStateEnum.BATTLE_PHASE) {
            ModelBattle battle = gameEventManager.getBattleData();
            // Starting from defaultColor resets a cell that has left every zone since the last
            // frame.
            Color colorToApply = defaultColor;
            // An empty spell zone means no spell is being aimed, so path colors apply; otherwise
            // spell colors take over.
            if (battle.getSpellZone().Count == 0) {
                if (battle.getTurnToken() != null) {
                    // Is the current character this player character ?
                    if (SessionInfoModel.getInstance().getPseudo().Equals(battle.getTurnToken().getControllerPseudo())) {
                        colorToApply = displayPath(colorToApply, battle);
                    } else if (battle.getHoveredEntity() != null) {
                        // Is there an entity to display the move zone ?
                        colorToApply = displayPath(colorToApply, battle);
                    }
                }
            } else {
                bool negativeOrPositiveImpactTargetContains = ZoneCalculator.positionContainedInList(position, battle.getTargettableSpellZone());

                bool spellZoneContains = ZoneCalculator.positionContainedInList(position, battle.getSpellZone());

                // The order sets priority: forbidden target beats impact, impact beats plain
                // range, and a cell in range but not targettable differs from a targettable one.
                if (ZoneCalculator.positionContainedInList(position, battle.getForbidTargetZone())) {
                    colorToApply = forbidTargetColor;
                } else if (ZoneCalculator.positionContainedInList(position, battle.getSpellImpactZone())) {
                    colorToApply = targettedColor;
                } else if (spellZoneContains && !negativeOrPositiveImpactTargetContains) {
                    colorToApply = nonTargettableColor;
                } else if (negativeOrPositiveImpactTargetContains) {
                    colorToApply = targettableColor;
                }
            }
            meshRenderer.material.color = colorToApply;
        }
    }

    private Color displayPath(Color colorToApply, ModelBattle model) {
        // A highlighted path cell gets the highlight color only if it is also in the real
        // highlighted path, otherwise the forbid color; tackled cells come next, then the plain
        // path zone, and a cell in none keeps the color passed in.
        if (ZoneCalculator.positionContainedInList(position, model.getHighlightedPath())) {
            if (ZoneCalculator.positionContainedInList(position, model.getRealHighlightedPath())) {
                colorToApply = pathHighlightColor;
            } else {
                colorToApply = forbidTargetColor;
            }
        } else if (ZoneCalculator.positionContainedInList(position, model.getTacledPathZone())) {
            colorToApply = nonTargettableColor;
        } else if (ZoneCalculator.positionContainedInList(position, model.getPathZone())) {
            colorToApply = pathColor;
        }
        return colorToApply;
    }
}
