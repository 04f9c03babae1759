using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroDetailItem : MonoBehaviour
{
    private bool enabled;

    public Image avatar;
    public GameObject focus;
    public TextMeshProUGUI text;

    public int idHero;
    public int idSpell;

    private HeroDetail heroDetail;


    /// <summary>
    /// Without a menu set, setSelected only toggles focus and never notifies the panel.
    /// </summary>
    public void setMenuHeroDetail(HeroDetail heroDetail)
    {
        this.heroDetail = heroDetail;
    }

    /// <summary>
    /// Only selection is forwarded; deselection just hides focus, which avoids recursion when
    /// HeroDetail deselects the old item.
    /// </summary>
    public void setSelected(bool selected)
    {
        if (heroDetail != null && selected)
        {
            heroDetail.setSelected(idHero, idSpell);
        }

        focus.SetActive(selected);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
