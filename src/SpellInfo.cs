/*
 * Shows the details of the spell last passed to setModelSpell, refreshing every frame. It fills in
 * the name with an Ultimate tag, the description, mana cost and range, and either the recast
 * interval or the per-target and per-turn limits. The spell's sprite comes from SpellsLoader.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpellInfo : MonoBehaviour
{
    private ModelSpell modelSpell;

    public Image image;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI ShortDetail;
    public TextMeshProUGUI Description;

    public void setModelSpell(ModelSpell modelSpell)
    {
        this.modelSpell = modelSpell;   }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(modelSpell != null) {
            Name.text = modelSpell.Name;
            if(modelSpell.typespell.Equals(ModelSpell.TypeSpellEnum.ultimate))
            {
                Name.text += " (Ultimate)";
            }
            Description.text = modelSpell.Description;

            string shortDetail = "Mana: "+modelSpell.launchcost;
            shortDetail += "\nPO: "+modelSpell.minpo+"-"+modelSpell.maxpo;

            if(modelSpell.intervalrelance>0)
            {
                shortDetail += "\nInterval Relance: "+modelSpell.intervalrelance;
            }

            // Stacking limits are shown only when there is no recast interval and at least one
            // limit is positive; e.g. 2 per target and 0 per turn gives "Cumulable: 2/cible
            // 0/tour".
            if(modelSpell.intervalrelance==0) {
                if(modelSpell.nbbytarget>0 || modelSpell.nbbyturn>0) {
                    shortDetail += "\nCumulable: "+modelSpell.nbbytarget+"/cible "+modelSpell.nbbyturn+"/tour";
                }
            }
            ShortDetail.text = shortDetail;
            // The sprite is looked up by spell id in the map held by SpellsLoader.
            image.sprite =  SpellsLoader.getInstance().getSpellsSpriteMap()[modelSpell.id];
        }
    }

    /// <summary>
    /// Hides the panel but keeps the spell, so enabling it again shows the same spell.
    /// </summary>
    public void close()
    {
        this.gameObject.SetActive(false);
    }
}
