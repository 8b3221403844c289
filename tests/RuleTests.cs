/*
 * Checks the game's numeric rules more than its handling. Most tests call GAME's generators or set
 * money and gold directly, wait through the Play base, then compare counts, sums and texts with
 * values worked out by hand. Random outcomes are checked with ranges or sums instead of exact
 * values. Tests that need bonuses click the first shop offer a set number of times, so their
 * counts depend on the fixed order of offers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace LD40.Tests
{
    public class RuleTests : Play
    {
        [Fact]
        public void GradeRollWithNoBonusFollowsTheWeightsThatTheDropRatePageShows()
        {
            // Weights [0,0,0,0.5,1,1.5,10,100] of 113: the page rounds them to whole percents.
            Assert.Equal("0\n0\n0\n0\n1\n1\n9\n88\n", game.tmDropRatesLootBox.text);
            // With no luck bonus the loot page shows the same rates as the box page.
            Assert.Equal(game.tmDropRatesLootBox.text, game.tmDropRatesLoot.text);

            // Three hundred rolls from a fresh E box, counted per grade index.
            game.GenerateLootBox(ItemGrade.E);
            ItemLootBox box = game.ListItemLootBox.Last();
            for (int i = 0; i < 300; i++)
            {
                game.GenerateLoot(box);
            }
            int[] counts = new int[GAME.NB_GRADES];
            foreach (ItemLoot loot in game.ListItemLoot)
            {
                counts[(int)loot.ItemGrade]++;
            }
            // Grades 0–2 have weight 0 and must never appear.
            Assert.Equal(0, counts[0] + counts[1] + counts[2]);
            // Expected 300 × 100/113 ≈ 265 for grade 7, and 300 × 10/113 ≈ 27 for grade 6, each
            // within a wide range.
            Assert.InRange(counts[7], 240, 285);
            Assert.InRange(counts[6], 12, 50);
        }

        [Fact]
        public void CoinGrabReachGrowsWithMagneticCoinGrabSizeAndNotWithTheCoinMultiplier()
        {
            game.CurrentInGameGold = 10000;
            // The fifth offer is the coin multiplier: the reach stays at radius 0.08.
            BuyImprovements(5);
            Assert.Equal(1, game.GetImprovementBonusValue(BonusType.CoinsValueMultiplier));
            // The pointer is set and left for 2 s before coins are placed.
            Run("mouse 640 300", "wait 2");
            // Coins sit to the right of the ray by half their width plus the distance, so 0.05 and
            // 0.11 are gaps between the ray and the coin's edge.
            ItemDecorative near = CoinBesideThePointer(0.05f, 12f);
            ItemDecorative far = CoinBesideThePointer(0.11f, 16f);
            Run("wait 0.1");
            Assert.Contains(near, game.ListItemDecorativeGrabbed);
            Assert.DoesNotContain(far, game.ListItemDecorativeGrabbed);

            // The sixteenth is the first coin grab reach: radius 0.14.
            BuyImprovements(11);
            Assert.Equal(1, game.GetImprovementBonusValue(BonusType.MagneticCoinGrabSize));
            Run("mouse 640 300", "wait 2");
            far = CoinBesideThePointer(0.11f, 16f);
            Run("wait 0.1");
            Assert.Contains(far, game.ListItemDecorativeGrabbed);
        }

        [Fact]
        public void LongNumbersShowAsWholeThousandsMillionsAndBillions()
        {
            (long, string)[] cases = { (9999, "9999"), (10000, "10k"), (12999, "12k"), (9999999, "9999k"), (10000100, "10m"), (10001000000, "10b") };
            foreach ((long gold, string shown) in cases)
            {
                game.CurrentInGameGold = gold;
                // Each value gets 2 s for the animated counter to reach it.
                Run("wait 2");
                Assert.Equal(shown, game.TextDropZoneGold.text);
            }
        }

        [Fact]
        public void GrindedValueBreaksIntoCoinsLeavingOneOrTwo()
        {
            int[] coinValue = { 1, 2, 5, 10, 20 };
            List<ItemDecorative> before = new List<ItemDecorative>();
            foreach (int value in new[] { 4, 20, 25, 130, 200 })
            {
                game.SpawnIncineratorDecorativesFromValue(value);
                Run("wait 5");
                // New pieces are those not counted for an earlier value and still at the
                // incinerator spawn point.
                List<ItemDecorative> pieces = game.ListItemDecorative.FindAll(d => !before.Contains(d) && Vector3.Magnitude(d.TItem.position - game.SpawnPointIncinerator.position) < 1e-4f);
                // The pieces add up to one or two less than the value, e.g. 25 gives 23 or 24.
                Assert.InRange(pieces.Sum(d => coinValue[(int)d.ItemGrade]), value - 2, value - 1);
                // A value equal to a piece's price is broken into smaller pieces.
                Assert.True(value != 20 || pieces.All(d => coinValue[(int)d.ItemGrade] < 20));
                // Remembered so the next value's count skips them.
                before.AddRange(pieces);
            }
        }

        [Fact]
        public void LootBonusLinesSplitItsPowerAmongMoreBonusesForBetterGrades()
        {
            // Minimum power per grade index, highest first.
            int[] basePower = { 50000, 10000, 2000, 800, 200, 60, 20, 10 };
            for (int grade = 0; grade < GAME.NB_GRADES; grade++)
            {
                for (int k = 0; k < 5; k++)
                {
                    game.GenerateLoot(game.ListItemLootBox[0], (ItemGrade)grade);
                    ItemLoot loot = game.ListItemLoot.Last();
                    string[] lines = loot.TItem.GetChild(2).GetComponent<TextMesh>().text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal(loot.PowerLevel, lines.Sum(line => int.Parse(line.Split(' ')[0])));
                    Assert.True(loot.PowerLevel >= basePower[grade]);
                    // Index 0 always splits into exactly six lines. Index 7 splits into one to
                    // three lines, and the others into one to six.
                    Assert.InRange(lines.Length, grade == 0 ? 6 : 1, grade == 7 ? 3 : 6);
                }
            }
        }

        [Fact]
        public void CapsEvictTheWorstBoxAWeakerLootTheOldestCoinAndTheOldestText()
        {
            // The starting box is destroyed so the list holds only the boxes made here.
            Drag(game.ListItemLootBox[0].TItem, "KillBox");
            game.GenerateLootBox(ItemGrade.E);
            game.GenerateLootBox(ItemGrade.B);
            for (int i = 0; i < 48; i++)
            {
                game.GenerateLootBox(ItemGrade.SR);
            }
            // E, B and 48 SR fill the 50 slots, so a new C box evicts the E at the front.
            ItemLootBox worst = game.ListItemLootBox[0];
            ItemLootBox front = game.ListItemLootBox[1];
            game.GenerateLootBox(ItemGrade.C);
            Assert.Equal(50, game.ListItemLootBox.Count);
            Assert.True(worst.TItem == null);
            // The scan stops after six boxes that are not worse: the B box goes, the new E stays.
            game.GenerateLootBox(ItemGrade.E);
            Assert.DoesNotContain(front, game.ListItemLootBox);
            Assert.Equal(ItemGrade.E, game.ListItemLootBox.Last().ItemGrade);

            // A weak E loot and an SR loot of the same category, moved aside, are joined by E loot
            // until 51 are loose.
            ItemLoot weak = NewLoot(ItemGrade.E, 0f);
            ItemLoot best;
            while ((best = NewLoot(ItemGrade.SR, -3f)).ItemCategory != weak.ItemCategory)
            {
            }
            best.TItem.position = new Vector3(3f, 4.2f, -1f);
            while (game.ListItemLoot.Count < 51)
            {
                NewLoot(ItemGrade.E, -3f);
            }
            Assert.Equal(51, game.ListItemLoot.Count);
            // Storing the SR loot leaves 50 loose. The next loot evicts the weak E and keeps the
            // count at 50.
            Store(best);
            NewLoot(ItemGrade.E, -3f);
            Assert.Equal(50, game.ListItemLoot.Count);
            Assert.True(weak.TItem == null);

            // Coins stop at 100 and texts at 30: each new one past the cap destroys the oldest.
            while (game.ListItemDecorative.Count < 100)
            {
                game.GenerateRandomDecorative();
            }
            ItemDecorative oldest = game.ListItemDecorative[0];
            game.GenerateRandomDecorative();
            Assert.Equal(100, game.ListItemDecorative.Count);
            Assert.True(oldest.TItem == null);

            while (game.ListItemTextWithPhysics.Count < 30)
            {
                game.GenerateTextWithPhysics(Vector3.zero, Quaternion.identity, "text", 0, ResourceType.Day, Vector3.zero);
            }
            Transform oldestText = game.ListItemTextWithPhysics[0];
            game.GenerateTextWithPhysics(Vector3.zero, Quaternion.identity, "text", 0, ResourceType.Day, Vector3.zero);
            Assert.Equal(30, game.ListItemTextWithPhysics.Count);
            Assert.True(oldestText == null);
        }

        [Fact]
        public void PurchasesWithTooLittleMoneyOrGoldChangeNothing()
        {
            // Two stored loots give the clear button something to remove.
            ItemLoot[] pair = SameCategoryPair(ItemGrade.E);
            Store(pair[0]);
            Store(pair[1]);
            game.CurrentRealMoney = 1;
            game.CurrentInGameGold = 24;
            // One money is short of the 2-money pack and 24 gold short of the 25-gold box. Both
            // purchases fail, and the disclaimer shows.
            Click("BankButton1");
            Click("GoldBuyButton");
            Run("wait 0.5");
            Assert.Equal(1, game.CurrentRealMoney);
            Assert.Equal(24, game.CurrentInGameGold);
            Assert.Single(game.ListItemLootBox);
            Assert.True(game.DisclaimerNote.gameObject.activeSelf);
            Assert.Equal("25", game.textButtonGoldBuyCost.text);

            // 19 gold cannot buy the 20-gold offer, and 24999 is one short of the 25000 clear.
            game.CurrentInGameGold = 19;
            Run("arrow up", "wait 1");
            Click("ImprovementButton(Clone)#1");
            Assert.Equal(19, game.CurrentInGameGold);
            Assert.Equal(0, game.NbImprovementsBought);
            Assert.Equal(20, game.ListImprovementsOnDisplay[0].cost);

            game.CurrentInGameGold = 24999;
            Run("arrow down", "arrow down", "wait 1");
            Click("ClearInventoryButton");
            Assert.Equal(24999, game.CurrentInGameGold);
            Assert.Equal(2, game.ListItemLootInInventory.Count);
        }

        [Fact]
        public void LootPerBoxFollowsNbLootPerBoxAndTheShakeStepHalvesWithFastLoot()
        {
            game.CurrentInGameGold = 3000;
            // Twelve purchases give two extra loot per box and one FastLoot.
            BuyImprovements(12);
            Assert.Equal(2, game.GetImprovementBonusValue(BonusType.NbLootPerBox));
            Assert.Equal(1, game.GetImprovementBonusValue(BonusType.FastLoot));
            game.GenerateLootBox(ItemGrade.E);
            ItemLootBox box = game.ListItemLootBox.Last();
            // Steps of 10 to 14, halved.
            box.ShakeLootBox(4.9f);
            Assert.Empty(game.ListItemLoot);
            box.ShakeLootBox(2.2f);
            Assert.Single(game.ListItemLoot);
            // Large shakes drop no more than 1 + 2 = 3 loot from the box.
            for (int i = 0; i < 10; i++)
            {
                box.ShakeLootBox(100f);
            }
            Assert.Equal(3, game.ListItemLoot.Count);
        }

        [Fact]
        public void InventorySlotsOpenWithTheLayoutOfTheirRow()
        {
            // Fifty-nine purchases reach eight slot bonuses, opening slot indices 0–7.
            game.CurrentInGameGold = 2000000000;
            BuyImprovements(59);
            Assert.Equal(8, game.GetImprovementBonusValue(BonusType.InventorySlots));
            for (int i = 0; i < 8; i++)
            {
                Transform slot = game.oInventorySlots[i].transform;
                Assert.True(slot.GetChild(0).gameObject.activeSelf);
                Assert.True(slot.GetChild(1).gameObject.activeSelf);
                // Slots 0–3 have child 2 turned so its up points down and child 1 at height 0.
                // Slots 4–7 are the other way, with child 1 at height −2.
                Assert.Equal(i < 4 ? -1f : 1f, (slot.GetChild(2).localRotation * Vector3.up).y, 3);
                Assert.Equal(i < 4 ? 0f : -2f, slot.GetChild(1).localPosition.y, 3);
            }
        }
    }
}
