/*
 * Displays a reward amount as plain text; setQuantity is virtual so subclasses can format it
 * differently.
 */
using UnityEngine;
using TMPro;

public class RewardManager : MonoBehaviour
{
    public TextMeshProUGUI quantityText;
    public virtual void setQuantity(int quantity)
    {
        quantityText.text = quantity.ToString();
    }
}
