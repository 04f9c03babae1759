// Small working replacement for the asset-store UI kit's spell slot, spell info and progress bar
// (namespace DuloGames.UI): a slot holds the spell assigned to it, a bar its fill amount.
using UnityEngine;

namespace DuloGames.UI
{
    public class UISpellInfo
    {
        public int ID;
        public string Name;
        public Sprite Icon;
        public string Description;
        public float PowerCost;
    }

    public class UISpellSlot : MonoBehaviour
    {
        private UISpellInfo spellInfo;

        internal UISpellInfo GetSpellInfo() { return spellInfo; }

        public bool Assign(UISpellInfo spellInfo)
        {
            if (spellInfo == null) return false;
            this.spellInfo = spellInfo;
            return true;
        }
    }

    public class UIProgressBar : MonoBehaviour
    {
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
