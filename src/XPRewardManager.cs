using TMPro;
using UnityEngine;

public class XPRewardManager : RewardManager
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void setQuantity(int xp)
    {
        // Formats 50 as "+ 50 XP".
        quantityText.text = "+ "+xp.ToString()+" XP";
    }
}
