// Small working replacement for the asset-store floating numbers (DamageNumbersPro.DamageNumber): a
// prefab whose CreateNew spawns a copy at a position showing prefix, number and suffix, which
// removes itself after its lifetime.
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public string prefix = "";
        public string suffix = "";
        internal float number;
        internal float lifetime = 2f;

        internal string GetText() { return prefix + number + suffix; }

        public DamageNumber CreateNew(float newNumber, Vector3 newPosition)
        {
            DamageNumber spawned = Instantiate(this, newPosition, Quaternion.identity);
            spawned.number = newNumber;
            return spawned;
        }

        private void Start() { Destroy(gameObject, lifetime); }
    }
}
