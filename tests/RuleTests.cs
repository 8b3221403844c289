using System.Linq;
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
            Assert.Equal(game.tmDropRatesLootBox.text, game.tmDropRatesLoot.text);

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
            Assert.Equal(0, counts[0] + counts[1] + counts[2]);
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
            Run("mouse 640 300", "wait 2");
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
    }
}
