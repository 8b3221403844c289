/*
 * Tracks how much a loot box has been shaken and asks the game to generate loot or decorative
 * items at a jittered spawn point when the running total passes randomized thresholds. Each drop
 * raises its own threshold, and all drops stop once the loot count reaches zero.
 */
using UnityEngine;

namespace LD40 
{
    public class ItemLootBox : Item 
    {
        private float itemShake;
        private float nextShakeRequiredToDropLoot;
        private float nextShakeRequiredToDropCoin;
        private int itemsToDrop;

        public ItemLootBox(Transform t, ItemGrade ig) : base(t, ig)
        {
            itemShake = 0;
            SetNextShakeToDropLoot();
            SetNextShakeToDropCoin();

            itemsToDrop = 1 + GAME.game.GetImprovementBonusValue(BonusType.NbLootPerBox);
        }

        public void ShakeLootBox(float value)
        {
            itemShake += value;

            if(itemsToDrop > 0)
            {
                // At most one loot drops per call, even if one large shake crosses several
                // thresholds.
                if(itemShake > nextShakeRequiredToDropLoot)
                {
                    GAME.game.GenerateLoot(this);
                    itemsToDrop--;
                    SetNextShakeToDropLoot();
                }

                if(itemShake > nextShakeRequiredToDropCoin)
                {
                    GAME.game.GenerateDecorative(ItemGrade.SR, GetSpawnPoint());
                    SetNextShakeToDropCoin();
                }
            }
        }

        private void SetNextShakeToDropLoot()
        {
            // Thresholds start at zero and grow by 10–14 divided by 2^FastLoot, so level 1 adds
            // 5–7.
            this.nextShakeRequiredToDropLoot += (10 + Random.value * 4) / Mathf.Pow(2, GAME.game.GetImprovementBonusValue(BonusType.FastLoot)); 
        }

        private void SetNextShakeToDropCoin()
        {
            nextShakeRequiredToDropCoin += (2 + Random.value * 3) / Mathf.Pow(2, GAME.game.GetImprovementBonusValue(BonusType.FastLoot) * 0.4f);
        }

        public Vector3 GetSpawnPoint()
        {
            // Jitter stays within ±0.05 on each axis.
            Vector3 containerOffset = new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * 0.1f;
            return TItem.GetComponent<LootBoxInit>().TLootSpawnPoint.position + containerOffset;
        }
    }
}
