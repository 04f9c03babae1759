/*
 * One button in the hero list. setSelected(true) reports its hero id to the owning HeroMenu, and
 * Update copies the selected flag onto the focus object every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroMenuItem : MonoBehaviour
{
    public Image avatar;
    public GameObject focus;
    private bool selected;

    private HeroMenu heroMenu;

    private int idHero;

    public void setSelected(bool selected)
    { 
        // Deselection does not call the menu, which lets HeroMenu unfocus the previous item
        // without recursion.
        if (heroMenu != null && selected)
        {
            heroMenu.setSelected(idHero);
        }

        this.selected = selected;
    }

    public void setMenuHero(HeroMenu heroMenu)
    {
        this.heroMenu = heroMenu;
    }
    
    public void setIdHero(int idHero)
    {
        this.idHero = idHero;
    }


    // Start is called before the first frame update
    void Start()
    {
        selected = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (selected)
        {
            focus.SetActive(true);
        }
        else
        {
            focus.SetActive(false);
        }
    }
}
