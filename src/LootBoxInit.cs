/*
 * Marks a loot box's root so that GetComponentInParent can find it from any child collider, and
 * switches off its own updates as soon as it starts.
 */
using UnityEngine;

namespace LD40
{
    public class LootBoxInit : MonoBehaviour
    {

        public Transform TLootSpawnPoint;
        public Transform TLid;
        public Transform TBottom;

        private void Start()
        {
            enabled = false;
        }
    }
}
