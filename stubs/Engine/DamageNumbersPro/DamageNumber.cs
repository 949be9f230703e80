// Stand-in for DamageNumbersPro's DamageNumber (a popup number spawned from a prefab that removes itself after its lifetime).
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public float number = 1f;
        public float lifetime = 2f;
        // Numbers of one group belong together (same source); empty means none.
        public string spamGroup = "";

        // Spawns a copy of this prefab at the position showing the number; it destroys itself after its lifetime.
        public DamageNumber Spawn(Vector3 newPosition, float newNumber)
        {
            DamageNumber copy = Instantiate(this, newPosition, Quaternion.identity);
            copy.number = newNumber;
            copy.gameObject.SetActive(true);
            Destroy(copy.gameObject, copy.lifetime);
            return copy;
        }

        public void SetScale(float newScale)
        {
            transform.localScale = Vector3.one * newScale;
        }
    }
}
