// Stand-in for Unity's standard assets (not Unity's code): the bloom image effect's setting,
// recorded and not drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity;
    }
}
