/*
 * Plays the game end to end through the typed commands of the Play base. xUnit builds a fresh test
 * instance per test, so each test gets a new scene from the base constructor, with its single
 * starting loot box, after a 0.1 s wait. When a test needs money or gold it sets the balance
 * directly on game. It then clicks, drags, waits or moves the mouse, and checks the game's lists,
 * counters and texts. Many assertions are taken before and after a wait to show when the game
 * applies a change, not just that it does.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace LD40.Tests
{
    /// <summary>
    /// One test for each job of the game, played through the example's scene and commands.
    /// </summary>
    public class JobTests : Play
    {
        /// <summary>
        /// Colour the game gives to parts of the best stored loot of a category; the stored-loot
        /// test compares renderer colours against it with exact equality.
        /// </summary>
        private static readonly Color BEST = new Color(.4f, 0f, .6f);

        /// <summary>
        /// True when any live floating text reads exactly this string. The null check skips entries
        /// whose object was destroyed but is still listed, since a destroyed Unity object compares
        /// equal to null.
        /// </summary>
        private bool HasText(string text) => game.ListItemTextWithPhysics.Exists(t => t != null && t.GetComponent<TextMesh>().text == text);

        /// <summary>
        /// Checks the state right after the constructor's 0.1 s: the shop offers, the rate and
        /// bonus pages, and that the sound and bloom settings are already applied. After 4 s more
        /// it checks that the music has faded up while the box count, money and gold price are
        /// unchanged.
        /// </summary>
        [Fact]
        public void StartFillsTheShopAndPagesSetsTheSettingsAndSpawnsOneLootBox()
        {
            // Expected price and label of the first four offers in display order; child 0 of a
            // button holds the price and child 2's first child the label, line breaks included.
            string[] costs = { "20", "25", "40", "60" };
            string[] labels = { "+1\ncoins \nvalue", "+1\nloots\nper box", "+10\nLoot\nGrade\nluck", "+20\nLoot Box\nGrade\nluck" };
            for (int i = 0; i < 4; i++)
            {
                Transform button = game.ListImprovementsOnDisplay[i].TImprovement;
                Assert.Equal(costs[i], button.GetChild(0).GetComponent<TextMesh>().text);
                Assert.Equal(labels[i], button.GetChild(2).GetChild(0).GetComponent<TextMesh>().text);
            }
            // Counts line breaks instead of comparing text, so the page must have exactly eight
            // lines whatever the rates are.
            Assert.Equal(8, game.tmDropRatesLoot.text.Split('\n').Length - 1);
            Assert.Equal("0", game.tmLuckLoot.text);
            Assert.Equal("0", game.tmLuckLootBox.text);
            // With no improvements the bonus page shows an added 0 and a multiplier of 1. The five
            // coin values are listed highest first, each line ended by a break.
            Assert.Equal("+0\n*1", game.tmCoinBonuses.text);
            Assert.Equal("20\n10\n5\n2\n1\n", game.tmCoinValues.text);
            Assert.Equal(game.OptionValueSFX, game.audioSourceLootBoxDrop.volume);
            Assert.Equal(game.OptionValueBloom, game.mainCamera.GetComponent<Bloom>().bloomIntensity);
            AudioSource music = game.mainCamera.GetComponent<AudioSource>();
            // Read before the wait so the test can show the volume rises afterwards, ending at a
            // tenth of the music option to four decimals.
            float early = music.volume;
            Run("wait 4");
            Assert.True(early < music.volume);
            Assert.Equal(0.1f * game.OptionValueMusic, music.volume, 4);
            // At 4.1 s of play the starting box is still the only one, and money and the gold
            // price keep their starting values.
            Assert.Single(game.ListItemLootBox);
            Assert.Equal(5, game.CurrentRealMoney);
            Assert.Equal("25", game.textButtonGoldBuyCost.text);
        }

        /// <summary>
        /// Follows the clock. At 4.1 s it is day 2, at 8.1 s level 2, and at 120.1 s month 2 day 1,
        /// which makes a month thirty 4 s days. After that it checks the animated counters and the
        /// camera turning toward the pointer.
        /// </summary>
        [Fact]
        public void TimeBringsDaysMonthsLevelsAndTheCountersAndCameraFollow()
        {
            Run("wait 4");
            Assert.Equal("MONTH 1 - DAY 2", game.textProgressMonthDay.text);
            // The new day shows a floating NEW DAY text, and the scene then holds exactly one
            // decorative piece.
            Assert.True(HasText("NEW\nDAY"));
            Assert.Single(game.ListItemDecorative);
            // The month bar is (days done + the day bar's fraction) / 30: on day 2 one day is
            // done, so it reads (1 + x) / 30.
            Assert.Equal((1f + game.tProgressBarDays.localScale.x) / 30f, game.tProgressBarMonths.localScale.x, 4);

            Run("wait 4");
            // By 8.1 s the XP line has reached level 2 with a goal ending in 22 XP. Two floating
            // LEVEL UP texts exist and a second loot box has been given.
            Assert.StartsWith("LEVEL 2 - ", game.textProgressXPDropZone.text);
            Assert.EndsWith(" / 22 XP", game.textProgressXPInventory.text);
            Assert.Equal(2, game.ListItemTextWithPhysics.Count(t => t.GetComponent<TextMesh>().text == "LEVEL\nUP !"));
            Assert.Equal(2, game.ListItemLootBox.Count);

            // Brings the clock to 120.1 s. The new month adds 5 to the 5 starting money and shows
            // NEW MONTH and +5 texts.
            Run("wait 112");
            Assert.Equal("MONTH 2 - DAY 1", game.textProgressMonthDay.text);
            Assert.Equal(10, game.CurrentRealMoney);
            Assert.True(HasText("NEW\nMONTH") && HasText("+5"));
            // The drop zone money text is checked only a second later.
            Run("wait 1");
            Assert.Equal("10", game.TextDropZoneRealMoney.text);

            // One frame after gold is set to 1000, the drop zone still reads 200: the shown value
            // climbs toward the stored one instead of jumping.
            game.CurrentInGameGold = 1000;
            Run("wait 0.017");
            Assert.Equal("200", game.TextDropZoneGold.text);
            // With the pointer at x 1280, y 0, the camera has turned to 15° pitch and 1° yaw after
            // 2 s. By then the inventory text has reached the full 1000.
            Run("mouse 1280 0", "wait 2");
            Assert.Equal(15f, game.mainCamera.transform.localEulerAngles.x, 1);
            Assert.Equal(1f, game.mainCamera.transform.localEulerAngles.y, 1);
            Assert.Equal("1000", game.TextInventoryGold.text);
        }

        /// <summary>
        /// Real-money packs: the first purchase delivers its boxes over time, and each of the six
        /// buttons charges its own fixed price.
        /// </summary>
        [Fact]
        public void BankButtonsSellLootBoxesForRealMoney()
        {
            // Spends all 5 starting money. The disclaimer stays hidden because the price could be
            // paid.
            Click("BankButton2");
            Assert.Equal(0, game.CurrentRealMoney);
            Assert.False(game.DisclaimerNote.gameObject.activeSelf);
            // One box arrives with the click. The next two are still absent at 0.3 s and present
            // by 0.7 s.
            Assert.Equal(2, game.ListItemLootBox.Count);
            Run("wait 0.2");
            Assert.Equal(2, game.ListItemLootBox.Count);
            Run("wait 0.4");
            Assert.Equal(4, game.ListItemLootBox.Count);

            // The six prices sum to 2+5+10+18+25+35 = 95, so with 95 money every click succeeds
            // and lowers money by exactly its own price.
            int[] costs = { 2, 5, 10, 18, 25, 35 };
            game.CurrentRealMoney = 95;
            for (int i = 0; i < 6; i++)
            {
                int money = game.CurrentRealMoney;
                Click("BankButton" + (i + 1));
                Assert.Equal(money - costs[i], game.CurrentRealMoney);
            }
        }

        [Fact]
        public void GoldBuysALootBoxAtADoublingPrice()
        {
            // Price starts at 25 and doubles per purchase: 100 → 75 with the next price 50, then
            // 75 → 25 with the next price 100, one box each time.
            game.CurrentInGameGold = 100;
            Click("GoldBuyButton");
            Assert.Equal(75, game.CurrentInGameGold);
            Assert.Equal("50", game.textButtonGoldBuyCost.text);
            Assert.Equal(2, game.ListItemLootBox.Count);
            Click("GoldBuyButton");
            Assert.Equal(25, game.CurrentInGameGold);
            Assert.Equal("100", game.textButtonGoldBuyCost.text);
            Assert.Equal(3, game.ListItemLootBox.Count);
        }

        [Fact]
        public void ShopImprovementsOfEveryBonusTypeRaiseTheirBonus()
        {
            // Sixteen clicks on the first offer cost 2718 in total and, by the order of offers,
            // touch all eight bonus types.
            game.CurrentInGameGold = 3000;
            BuyImprovements(16);
            Assert.Equal(3000 - 2718, game.CurrentInGameGold);
            Assert.Equal(16, game.NbImprovementsBought);
            Assert.Equal(13, game.GetImprovementBonusValue(BonusType.CoinsValue));
            Assert.Equal(2, game.GetImprovementBonusValue(BonusType.NbLootPerBox));
            Assert.Equal(50, game.GetImprovementBonusValue(BonusType.ChancesBetterGradeLoot));
            Assert.Equal(60, game.GetImprovementBonusValue(BonusType.ChancesBetterGradeLootBox));
            Assert.Equal(2, game.GetImprovementBonusValue(BonusType.CoinsValueMultiplier));
            Assert.Equal(2, game.GetImprovementBonusValue(BonusType.InventorySlots));
            Assert.Equal(1, game.GetImprovementBonusValue(BonusType.FastLoot));
            Assert.Equal(1, game.GetImprovementBonusValue(BonusType.MagneticCoinGrabSize));
            Assert.Equal("50", game.tmLuckLoot.text);
            Assert.Equal("60", game.tmLuckLootBox.text);
            // Luck 60 must move the box drop rates away from the no-bonus page.
            Assert.NotEqual("0\n0\n0\n0\n1\n1\n9\n88\n", game.tmDropRatesLootBox.text);
            Assert.Equal("+13\n*4", game.tmCoinBonuses.text);
            // Each coin is worth (base + 13) × 4: (20+13)×4 = 132, (10+13)×4 = 92, (5+13)×4 = 72,
            // (2+13)×4 = 60, (1+13)×4 = 56.
            Assert.Equal("132\n92\n72\n60\n56\n", game.tmCoinValues.text);
            // Two slot bonuses open slot index 1 but not index 2.
            Assert.True(game.oInventorySlots[1].transform.GetChild(0).gameObject.activeSelf);
            Assert.False(game.oInventorySlots[2].transform.GetChild(0).gameObject.activeSelf);
            string[] next = { "800", "1500", "1600", "2500" };
            Assert.Equal(next, game.ListImprovementsOnDisplay.Select(i => i.TImprovement.GetChild(0).GetComponent<TextMesh>().text));
        }

        [Fact]
        public void ClearingTheInventoryKeepsOnlyEachCategorysBest()
        {
            // SameCategoryPair stops at the first repeated category, so exactly one category holds
            // two loots and the clear must remove exactly one.
            ItemLoot[] pair = SameCategoryPair(ItemGrade.E);
            ItemLoot[] all = game.ListItemLoot.ToArray();
            foreach (ItemLoot loot in all)
            {
                Store(loot);
            }
            Assert.Equal(all.Length, game.ListItemLootInInventory.Count);
            game.CurrentInGameGold = 25000;
            // The clear button is used from the inventory screen, one arrow down.
            Run("arrow down", "wait 1");
            Click("ClearInventoryButton");
            // Clearing costs 25000, all of the gold set here.
            Assert.Equal(0, game.CurrentInGameGold);
            Assert.Equal(all.Length - 1, game.ListItemLootInInventory.Count);
            foreach (ItemLoot loot in all)
            {
                // Kept loot is exactly each category's best, and any removed loot has its object
                // destroyed.
                bool best = game.GetCurrentBestInventoryLoot(loot.ItemCategory) == loot;
                Assert.Equal(best, game.ListItemLootInInventory.Contains(loot));
                Assert.Equal(best, loot.TItem != null);
            }
            Assert.Contains(game.GetCurrentBestInventoryLoot(pair[0].ItemCategory), pair);
        }

        [Fact]
        public void ShakingALootBoxDropsLootAndCoins()
        {
            // Six 0.2 s swings with the button held show the box's grade marker: one line break
            // per grade index, then '<'.
            ItemLootBox box = game.ListItemLootBox[0];
            Shake(box.TItem, 6);
            Assert.Equal(new string('\n', (int)box.ItemGrade) + "<", game.tmCurrentLootBoxGrade.text);
            // Releasing clears the marker and leaves coins, loose or being pulled, plus exactly
            // one loot.
            Run("release");
            Assert.Equal(string.Empty, game.tmCurrentLootBoxGrade.text);
            Assert.NotEmpty(game.ListItemDecorative.Concat(game.ListItemDecorativeGrabbed));
            ItemLoot loot = Assert.Single(game.ListItemLoot);
            // The loot's labels are its name in child 0, its grade in child 1 and its bonus lines
            // in child 2. The texture is chosen by category.
            Assert.Equal(loot.ItemName, loot.TItem.GetChild(0).GetComponent<TextMesh>().text);
            Assert.Equal(loot.ItemGrade.ToString(), loot.TItem.GetChild(1).GetComponent<TextMesh>().text);
            string[] lines = loot.TItem.GetChild(2).GetComponent<TextMesh>().text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            // Each bonus line starts with its number before a space, and these numbers add up to
            // the power level.
            Assert.Equal(loot.PowerLevel, lines.Sum(line => int.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture)));
            Assert.Same(game.textureItemCategory[(int)loot.ItemCategory], loot.TItem.GetComponent<Renderer>().material.GetTexture("_Label"));
        }

        [Fact]
        public void ItemsAreHoveredGrabbedMovedPushedTurnedAndThrown()
        {
            // A hovered button turns green: green at least 0.4, red at most 0.1.
            Run("point GoldBuyButton");
            Color hovered = ColorOf(game.tButtonGoldBuy);
            Assert.True(hovered.g >= 0.4f && hovered.r <= 0.1f);
            Transform box = game.ListItemLootBox[0].TItem;
            float z = box.position.z;
            // Grabbing makes the box kinematic and moves the outline onto it. The box then follows
            // the pointer to x 640 at its old depth.
            Run("point " + box.name, "press", "mouse 640 400");
            Assert.True(box.GetComponent<Rigidbody>().isKinematic);
            Assert.True(game.TOutline.gameObject.activeSelf);
            Assert.Equal(box.position, game.TOutline.position);
            Vector3 v = game.mainCamera.WorldToViewportPoint(box.position);
            Assert.Equal(640f, v.x * Screen.width, 0);
            Assert.Equal(z, box.position.z, 3);
            // The wheel pushes the held box 1 unit deeper over 2 s.
            Run("wheel 1", "wait 2");
            Assert.Equal(z + 1f, box.position.z, 2);
            // A right-button drag turns the held box.
            Run("rpress", "mouse 700 400", "rrelease");
            Assert.NotEqual(Quaternion.identity, box.rotation);
            Material dropZone = game.TVfxGrinderDropZone.GetChild(0).GetChild(1).GetComponent<Renderer>().material;
            // Moving the box toward the drop zone raises that zone's glow alpha, and moving it
            // away lowers it again.
            Run("mouse 760 400", "wait 0.5");
            float near = dropZone.GetColor("_Color").a;
            Assert.True(near > 0.01f);
            Run("mouse 520 400", "wait 1");
            Assert.True(dropZone.GetColor("_Color").a < near);
            // The last move before release goes right, so the thrown box has positive x velocity.
            Run("mouse 700 400", "release");
            Assert.False(box.GetComponent<Rigidbody>().isKinematic);
            Assert.True(box.GetComponent<Rigidbody>().velocity.x > 0f);
        }

        [Fact]
        public void CoinsSweptByThePointerFlyToTheGoldPanelAndPay()
        {
            game.CurrentInGameGold = 222;
            // Five purchases from 222 gold raise CoinsValue and the multiplier to one each.
            BuyImprovements(5);
            long gold = game.CurrentInGameGold;
            // Above the drop zone, where no coin of the day can come.
            Run("mouse 640 650", "wait 1");
            // A coin touching the pointer's ray 12 units deep is pulled within 0.1 s. Gold is paid
            // only when it arrives.
            ItemDecorative first = CoinBesideThePointer(0f, 12f);
            Run("wait 0.1");
            Assert.Contains(first, game.ListItemDecorativeGrabbed);
            Assert.Equal(gold, game.CurrentInGameGold);
            // (1 + CoinsValue 1) x 2^1 on arrival.
            Run("wait 0.8");
            Assert.Equal(gold + 4, game.CurrentInGameGold);
            // An arrived coin is destroyed and leaves the grabbed list.
            Assert.True(first.TItem == null);
            Assert.DoesNotContain(first, game.ListItemDecorativeGrabbed);
            Transform text = game.ListItemTextWithPhysics.Find(t => t.GetComponent<TextMesh>().text == "+4");
            // A second coin arriving while the +4 text lives adds to it, so the text reads +8.
            CoinBesideThePointer(0f, 12f);
            Run("wait 0.8");
            Assert.Equal("+8", text.GetComponent<TextMesh>().text);
            // After a further second a third coin starts a new +4 text and the old one stays +8,
            // for 4 + 4 + 4 = 12 in all.
            Run("wait 1");
            CoinBesideThePointer(0f, 12f);
            Run("wait 0.8");
            Assert.Equal("+8", text.GetComponent<TextMesh>().text);
            Assert.True(HasText("+4"));
            Assert.Equal(gold + 12, game.CurrentInGameGold);
        }

        [Fact]
        public void TheGrinderTurnsItemsIntoCoinsAndSpinsItsTurbine()
        {
            Transform turbine = Example.Host.Find("Turbine").transform;
            // Degrees the turbine turns in 0.1 s, wrapped into 0–360 so a pass through 0° still
            // counts forward.
            float Spin()
            {
                float before = turbine.localEulerAngles.y;
                Run("wait 0.1");
                return Mathf.Repeat(turbine.localEulerAngles.y - before, 360f);
            }
            float idle = Spin();
            ItemLoot loot = NewLoot(ItemGrade.C, 0f);
            Vector3 inside = Example.Host.Find("Grinder").transform.position;
            // The drag prints the sound and particle commands it fires, and these are checked by
            // name.
            string printed = DragTo(loot.TItem, new Vector3(inside.x, inside.y, -1f));
            Assert.Contains("sound GrinderSound", printed);
            Assert.Contains("particles GrindEffect", printed);
            Assert.Contains("particles GrindSparks", printed);
            Assert.True(loot.TItem == null);
            Assert.Empty(game.ListItemLoot);
            // Grinding speeds the turbine to over three times its idle spin.
            Assert.True(Spin() > 3f * idle);
            Run("wait 5");
            // 8 + 3 x (8 - 5)^2 = 35, less 1 or 2.
            int[] coinValue = { 1, 2, 5, 10, 20 };
            // coinValue maps a coin's grade index to its worth. Only coins still at the
            // incinerator spawn point are summed.
            Assert.InRange(game.ListItemDecorative.Where(d => Vector3.Magnitude(d.TItem.position - game.SpawnPointIncinerator.position) < 1e-4f).Sum(d => coinValue[(int)d.ItemGrade]), 33, 34);

            ItemLootBox box = game.ListItemLootBox[0];
            Drag(box.TItem, "Grinder");
            Assert.Empty(game.ListItemLootBox);
            Assert.True(box.TItem == null);

            // A coin made inside the grinder is moved to the incinerator spawn point within 0.05
            // s, and floating text there is destroyed and unlisted.
            Transform coin = game.GenerateDecorative(ItemGrade.SR, inside);
            game.GenerateTextWithPhysics(inside, Quaternion.identity, "text", 0, ResourceType.Day, Vector3.zero);
            Transform text = game.ListItemTextWithPhysics[game.ListItemTextWithPhysics.Count - 1];
            Run("wait 0.05");
            Assert.Equal(game.SpawnPointIncinerator.position, coin.position);
            Assert.True(text == null);
            Assert.DoesNotContain(text, game.ListItemTextWithPhysics);
        }

        [Fact]
        public void StoredLootIsRecolouredAndTheBestOfItsCategoryCounts()
        {
            ItemLoot[] pair = SameCategoryPair(ItemGrade.D);
            // Storing moves the loot from the loose list to the inventory, turns its body white
            // and counts it as the category's best.
            Store(pair[0]);
            Assert.Contains(pair[0], game.ListItemLootInInventory);
            Assert.DoesNotContain(pair[0], game.ListItemLoot);
            Assert.Equal(Color.white, ColorOf(pair[0].TItem));
            Assert.Same(pair[0], game.GetCurrentBestInventoryLoot(pair[0].ItemCategory));
            // The best loot's child 0 takes the BEST colour. Its power becomes the total power
            // level and shows as a floating +power text.
            Assert.Equal(BEST, ColorOf(pair[0].TItem.GetChild(0)));
            Assert.Equal((uint)pair[0].PowerLevel, game.CurrentPowerLevel);
            Assert.True(HasText("+" + pair[0].PowerLevel));

            Store(pair[1]);
            // Strictly greater power wins, so on a tie the first stored loot stays best.
            ItemLoot best = pair[1].PowerLevel > pair[0].PowerLevel ? pair[1] : pair[0];
            ItemLoot other = best == pair[0] ? pair[1] : pair[0];
            Assert.Same(best, game.GetCurrentBestInventoryLoot(best.ItemCategory));
            Assert.Equal((uint)best.PowerLevel, game.CurrentPowerLevel);
            // Only the best has child 2 in the BEST colour.
            Assert.Equal(BEST, ColorOf(best.TItem.GetChild(2)));
            Assert.NotEqual(BEST, ColorOf(other.TItem.GetChild(2)));
        }

        [Fact]
        public void TheKillBoxDestroysWhatEntersIt()
        {
            ItemLoot[] pair = SameCategoryPair(ItemGrade.D);
            Store(pair[0]);
            Store(pair[1]);
            ItemLoot best = game.GetCurrentBestInventoryLoot(pair[0].ItemCategory);
            ItemLoot next = best == pair[0] ? pair[1] : pair[0];
            Vector3 inside = Example.Host.Find("KillBox").transform.position;
            // Destroying the best hands the category to the other loot. Power drops to the other's
            // level, and a -difference text shows unless the two are equal.
            DragTo(best.TItem, new Vector3(inside.x, inside.y, -1f));
            Assert.True(best.TItem == null);
            Assert.DoesNotContain(best, game.ListItemLootInInventory);
            Assert.Same(next, game.GetCurrentBestInventoryLoot(next.ItemCategory));
            Assert.Equal((uint)next.PowerLevel, game.CurrentPowerLevel);
            Assert.True(best.PowerLevel == next.PowerLevel || HasText("-" + (best.PowerLevel - next.PowerLevel)));

            ItemLootBox box = game.ListItemLootBox[0];
            // A box in the kill box leaves a KillBlast clone that is gone by 2.1 s.
            Drag(box.TItem, "KillBox");
            Assert.True(box.TItem == null);
            Assert.Empty(game.ListItemLootBox);
            Assert.Contains(UnityEngine.Player.Objects, go => go.name == "KillBlast(Clone)");
            Run("wait 2.1");
            Assert.DoesNotContain(UnityEngine.Player.Objects, go => go.name == "KillBlast(Clone)");

            // A coin or text made inside the kill box is destroyed within 0.05 s.
            Transform coin = game.GenerateDecorative(ItemGrade.SR, inside);
            game.GenerateTextWithPhysics(inside, Quaternion.identity, "text", 0, ResourceType.Day, Vector3.zero);
            Transform text = game.ListItemTextWithPhysics[game.ListItemTextWithPhysics.Count - 1];
            Run("wait 0.05");
            Assert.True(coin == null);
            Assert.DoesNotContain(game.ListItemDecorative, d => d.TItem == coin);
            Assert.True(text == null);
        }

        [Fact]
        public void ArrowsSwitchScreensWithTheirCameraArrowsAndDragPlane()
        {
            // One arrow up leads to the shop: only the down arrow shows and the camera pitch is
            // 350°. Another up only prints that the arrow is hidden.
            Run("arrow up", "wait 1");
            Assert.Equal(ScreenType.Shop, game.CurrentScreenType);
            Assert.False(game.ButtonArrowUp.activeSelf);
            Assert.True(game.ButtonArrowDown.activeSelf);
            Assert.Equal(350f, game.mainCamera.transform.localEulerAngles.x, 0);
            Assert.Contains("hidden", Run("arrow up"));

            // From the shop, two arrows down reach the inventory at 70° pitch, with only the up
            // arrow shown.
            Run("arrow down", "arrow down", "wait 1");
            Assert.Equal(ScreenType.Inventory, game.CurrentScreenType);
            Assert.True(game.ButtonArrowUp.activeSelf);
            Assert.False(game.ButtonArrowDown.activeSelf);
            Assert.Equal(70f, game.mainCamera.transform.localEulerAngles.x, 0);
            ItemLoot loot = NewLoot(ItemGrade.E, 0f);
            loot.TItem.position = new Vector3(0f, 1f, -6f);
            // On this screen a dragged item keeps its height of 1 while its depth changes.
            Run("point " + loot.TItem.name, "press", "mouse 800 300", "release");
            Assert.Equal(1f, loot.TItem.position.y, 3);
            Assert.NotEqual(-6f, loot.TItem.position.z, 1);

            Run("arrow up", "wait 1");
            Assert.Equal(ScreenType.LootDrop, game.CurrentScreenType);
            Assert.True(game.ButtonArrowUp.activeSelf && game.ButtonArrowDown.activeSelf);
            Assert.Equal(15f, game.mainCamera.transform.localEulerAngles.x, 0);
        }

        [Fact]
        public void HintButtonsCycleThePagesAndWrap()
        {
            // Which of the hint pages are active, in list order.
            bool[] Shown() => game.ListTHintPages.Select(p => p.gameObject.activeSelf).ToArray();
            Click("HintButtonDown");
            // Down moves one page forward: from page 0 to page 1, then past the last page back to
            // 0. Up from page 0 wraps to page 2.
            Assert.Equal(new[] { false, true, false }, Shown());
            Click("HintButtonDown");
            Click("HintButtonDown");
            Assert.Equal(new[] { true, false, false }, Shown());
            Click("HintButtonUp");
            Assert.Equal(new[] { false, false, true }, Shown());
        }

        [Fact]
        public void OptionSlidersAndTogglesSetTheSettingsThatTheHandUses()
        {
            // Waits past the 4 s music fade before going up to the options in the shop.
            Run("wait 3.5", "arrow up", "wait 1");
            Click("OptionMusicButton");
            Assert.Equal(0.5f, game.OptionValueMusic, 1);
            // The whole viewport point is scaled by width, so the y pixel is taken back by times
            // height / width.
            Vector3 v = game.mainCamera.WorldToViewportPoint(game.tProgressBarOptionMusic.position) * Screen.width;
            Run("point OptionMusicButton", "press", string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", v.x + 20f, v.y * Screen.height / Screen.width), "release");
            Assert.True(game.OptionValueMusic > 0.6f);
            // Dragging 20 px right of the bar raises music above 0.6. The bar's child 1 scale and
            // a tenth of the music volume follow the value.
            Assert.Equal(game.OptionValueMusic, game.tProgressBarOptionMusic.GetChild(1).localScale.x);
            Assert.Equal(0.1f * game.OptionValueMusic, game.mainCamera.GetComponent<AudioSource>().volume, 4);
            Click("OptionSFXButton");
            Assert.Equal(game.OptionValueSFX, game.audioSourceGrinder.volume);
            Assert.Equal(0.5f, game.OptionValueSFX, 1);
            Click("OptionBloomButton");
            Assert.Equal(game.OptionValueBloom, game.mainCamera.GetComponent<Bloom>().bloomIntensity);
            // With the wheel inverted, the same wheel 1 that pushed a box 1 unit deeper in the
            // earlier test now pulls it 1 unit nearer.
            Click("OptionInvertMousewheelButton");
            Click("OptionInvertRotationXButton");
            Assert.True(game.OptionIsInvertMousewheel && game.OptionIsInvertRotationX && !game.OptionIsInvertRotationY);
            Assert.Equal(1f, game.tProgressBarOptionInvertMousewheel.GetChild(1).localScale.x);

            Run("arrow down", "wait 1");
            Transform box = game.ListItemLootBox[0].TItem;
            float z = box.position.z;
            Run("point " + box.name, "press", "wheel 1", "wait 2");
            Assert.Equal(z - 1f, box.position.z, 2);
            Vector3 p = game.mainCamera.WorldToViewportPoint(box.position);
            // With X rotation inverted, a 30 px right drag leaves the box's yaw between 1° and
            // 179°.
            Run("rpress", string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x * Screen.width + 30f, p.y * Screen.height), "rrelease");
            Assert.InRange(box.localEulerAngles.y, 1f, 179f);
        }

        [Fact]
        public void TheSceneHoldsAtMostFiftyLootBoxes()
        {
            // Two 35-money packs; after 11 s the list and the scene both stop at exactly 50 boxes.
            game.CurrentRealMoney = 70;
            Click("BankButton6");
            Click("BankButton6");
            Run("wait 11");
            Assert.Equal(50, game.ListItemLootBox.Count);
            Assert.Equal(50, UnityEngine.Player.Objects.Count(go => go.name.StartsWith("LootBox_")));
        }
    }
}
