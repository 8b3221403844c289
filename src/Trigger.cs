/*
 * Reacts to colliders entering this trigger according to its TriggerType, branching on the
 * entering object's tag. KillBox destroys loot boxes, loot, decoratives and physics text;
 * Incinerator turns boxes and loot into decoratives worth an amount based on their grade before
 * destroying them, relaunches decoratives and destroys physics text; Inventory moves loot into the
 * inventory list. Each removal also updates GAME's matching lists, and any entry into an
 * incinerator spins its Rotation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LD40
{
    public class Trigger : MonoBehaviour
    {
        public TriggerType triggerType;

        private void OnTriggerEnter(Collider other)
        {
            // Box colliders are mapped to their root; other objects are used as they are.
            Transform item = GAME.game.InteractionHandler.GetItemParent(other.transform);
            Debug.Log("Trigger:OnTriggerEnter: " + item.name + " collided with " + this.name);

            // LootBox
            if (other.tag == "LootBox")
            {
                if (triggerType == TriggerType.KillBox)
                {
                    DestroyLootBox(item);
                    GAME.game.CreateSelfDestructVFX(GAME.game.PrefabVFXKillBlast, other.transform);
                }
                else if (triggerType == TriggerType.Incinerator)
                {
                    // Money must be spawned before the box is destroyed, because destroying it
                    // removes its record and the lookup would then fail.
                    CreateDecorativeFromLootBox(item);
                    GAME.game.audioSourceGrinder.Play();

                    DestroyLootBox(item);
                }
            }
            // Loot
            else if (other.tag == "Loot")
            {
                if (triggerType == TriggerType.KillBox)
                {
                    DestroyLoot(item);
                    GAME.game.CreateSelfDestructVFX(GAME.game.PrefabVFXKillBlast, item);
                }
                else if (triggerType == TriggerType.Incinerator)
                {
                    CreateDecorativeFromLoot(item);
                    GAME.game.audioSourceGrinder.Play();

                    DestroyLoot(item);
                }
                else if (triggerType == TriggerType.Inventory)
                {
                    SetLootInInventory(item);
                }
            }
            // Decorative
            else if (other.tag == "Decorative")
            {
                if (triggerType == TriggerType.KillBox)
                {
                    DestroyDecorative(item);
                }
                else if (triggerType == TriggerType.Incinerator)
                {
                    // Decoratives are not destroyed here; they are thrown back out from the
                    // incinerator's spawn point with a random force.
                    GAME.game.AddForce(item, GAME.game.SpawnPointIncinerator.position, GAME.game.GetRandomIncineratorSpawnForce());
                }
            }
            // TextWithPhysics
            else if (other.tag == "TextWithPhysics")
            {
                if (triggerType == TriggerType.KillBox)
                {
                    DestroyTextWithPhysics(item);
                }
                else if (triggerType == TriggerType.Incinerator)
                {
                    GAME.game.audioSourceGrinder.Play();
                    DestroyTextWithPhysics(item);
                }
            }

            // Spin the turbine in the grinder
            if (triggerType == TriggerType.Incinerator)
            {
                // Runs for anything entering, whatever its tag, and requires a Rotation on the
                // same GameObject.
                transform.GetComponent<Rotation>().Istriggered = true;
            }
        }

        private void CreateDecorativeFromLoot(Transform t)
        {
            // The particles play even when no loot record is found.
            DisplayParticlesGrinder();

            ItemLoot item = GAME.game.FindItemLootByTransform(t);
            if (item == null)
            {
                return;
            }
            Debug.Log("Trigger:CreateDecorativeFromLootBox: Loot converted into $$$_MONEY_$$$");
            // Value is 8 + 3 × (8 − grade)², with grade as its enum index: SR (0) gives 200, D (6)
            // gives 20, E (7) gives 11.
            GAME.game.SpawnIncineratorDecorativesFromValue(8 + 3*Mathf.RoundToInt(Mathf.Pow(8 - (int)item.ItemGrade, 2)));
        }

        private void CreateDecorativeFromLootBox(Transform t)
        {
            DisplayParticlesGrinder();

            ItemLootBox itemLootBox = GAME.game.FindItemLootBoxByTransform(t);
            if (itemLootBox != null)
            {
                Debug.Log("Trigger:CreateDecorativeFromLootBox: LootBox converted into $$$_MONEY_$$$");
                // Value is 2 + 2 × (8 − grade)²: SR (0) gives 130, E (7) gives 4.
                GAME.game.SpawnIncineratorDecorativesFromValue(2 + 2 * Mathf.RoundToInt(Mathf.Pow(8 - (int)itemLootBox.ItemGrade, 2)));
            }
            else
            {
                Debug.Log("Trigger:CreateDecorativeFromLootBox: LootBox doesn't exist anymore, no money :,(");
            }

        }

        private void DisplayParticlesGrinder()
        {
            GAME.game.TVFXLootGrind.GetComponent<ParticleSystem>().Play();
            GAME.game.TVFXLootGrind.GetChild(0).GetComponent<ParticleSystem>().Play();
        }

        private void SetLootInInventory(Transform t)
        {
            ItemLoot itemLoot = GAME.game.FindItemLootByTransform(t);
            // Loot already in the inventory list is skipped, so entering the trigger twice does
            // nothing more.
            if(itemLoot != null 
                && !GAME.game.ListItemLootInInventory.Contains(itemLoot))
            {
                // Remove it from its position in dropzone and add it to inventory list
                if (GAME.game.ListItemLoot.Contains(itemLoot))
                {
                    GAME.game.ListItemLoot.Remove(itemLoot);
                    GAME.game.ListItemLootInInventory.Add(itemLoot);
                }

                itemLoot.TItem.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
                itemLoot.TItem.GetComponent<MeshRenderer>().material.SetColor("_Label_color", Color.white);
                itemLoot.IsInInventory = true;

                // Lets GAME compare this loot with the current best of its category.
                GAME.game.UpdateBestLoot(itemLoot);
            }
        }

        private void DestroyLootBox(Transform t)
        {
            ItemLootBox itemLootBox = GAME.game.FindItemLootBoxByTransform(GAME.game.InteractionHandler.GetLootBoxParent(t));
            if (itemLootBox != null)
            {
                GAME.game.ListItemLootBox.Remove(itemLootBox);
                // Destroys the record's own item object, not the transform that entered.
                Destroy(itemLootBox.TItem.gameObject);
            }
        }

        private void DestroyLoot(Transform t)
        {
            ItemLoot itemLoot = GAME.game.FindItemLootByTransform(t);
            if (itemLoot != null)
            {
                Debug.Log("Trigger:DestroyLoot: destroy of " + itemLoot.ItemName + " starts");

                // The IsInInventory flag decides which list the loot is removed from.
                if (itemLoot.IsInInventory)
                {
                    Debug.Log("Trigger:DestroyLoot: " + itemLoot.ItemName + " is in inventory");

                    GAME.game.ListItemLootInInventory.Remove(itemLoot);

                    // If the one being destroyed is the best one, then reset it
                    if ((GAME.game.GetCurrentBestInventoryLoot(itemLoot.ItemCategory)) == itemLoot)
                    {
                        Debug.Log("Trigger:DestroyLoot: " + itemLoot.ItemName + " is best item (" + itemLoot.ItemCategory + "), updating best item...");

                        // Find the new best one
                        ItemLoot newBestLoot = GAME.game.FindBestLootPowerLevelInInventoryByCategory(itemLoot.ItemCategory);

                        Debug.Log("Trigger:DestroyLoot: new best item is " + (newBestLoot != null ? newBestLoot.ItemName : "none"));

                        GAME.game.SetBestInventoryLoot(itemLoot.ItemCategory, newBestLoot);
                    }
                }
                else
                {
                    GAME.game.ListItemLoot.Remove(itemLoot);
                }

                // The object is destroyed only after every list has been updated.
                Destroy(t.gameObject);

                Debug.Log("Trigger:DestroyLoot: destroy done");
            }
            else
            {
                Debug.LogError("Trigger:DestroyLoot: ItemLoot to destroy doesn't exist");
            }
        }

        private void DestroyDecorative(Transform t)
        {
            ItemDecorative itemDecorative = GAME.game.FindItemDecorativeByTransform(t);
            if (itemDecorative != null)
            {
                GAME.game.ListItemDecorative.Remove(itemDecorative);

                // Also dropped from the grabbed list so no stale reference remains there.
                if (GAME.game.ListItemDecorativeGrabbed.Contains(itemDecorative))
                {
                    GAME.game.ListItemDecorativeGrabbed.Remove(itemDecorative);
                }

                Destroy(t.gameObject);
            }
            else
            {
                Debug.LogError("Trigger:DestroyDecorative: ItemDecorative to destroy doesn't exist");
            }
        }

        private void DestroyTextWithPhysics(Transform t)
        {
            // Removed from the list before the null check, then destroyed if still present.
            GAME.game.ListItemTextWithPhysics.Remove(t);
            if (t != null)
            {
                Destroy(t.gameObject);
            }
        }
    }
}
