/*
 * Rolls a random loot item from a grade and a category and writes its name, grade and bonus list
 * into three TextMesh children of the given transform. The constructor works in a fixed order: it
 * rolls the power level from the grade tables and two progress values read from GAME.game, then
 * draws a name from the category-and-grade table. Last, it splits the power level across a random
 * subset of the category's bonus types to build the description. The lookup tables are instance
 * fields, so each item gets its own copies and can trim its bonus list in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LD40
{
    /// <summary>
    /// The grade goes to the Item base constructor and is read back through the inherited ItemGrade
    /// member, which every lookup and formula below uses as its key or cast to int.
    /// </summary>
    public class ItemLoot : Item
    {
        #region PrivateVariables
        private int powerLevel;
        private string itemName;
        private ItemCategory itemCategory;

        public bool IsInInventory;

        /// <summary>
        /// Flat part of the power level for each grade, added unchanged on top of the random roll
        /// in SetPowerLevel.
        /// </summary>
        private Dictionary<ItemGrade, int> dGradeToPowerLevelBase = new Dictionary<ItemGrade, int>
        {
            { ItemGrade.SR, 50000 },
            { ItemGrade.R, 10000 },
            { ItemGrade.S, 2000 },
            { ItemGrade.A, 800 },
            { ItemGrade.B, 200 },
            { ItemGrade.C, 60 },
            { ItemGrade.D, 20 },
            { ItemGrade.E, 10 }
        };

        /// <summary>
        /// Scale for the random part of the power level: SetPowerLevel multiplies the entry by 0.01
        /// and then by a progress factor, so an entry of 599 gives 5.99 power per unit of that
        /// factor.
        /// </summary>
        private Dictionary<ItemGrade, int> dGradeToPowerLevelBonus = new Dictionary<ItemGrade, int>
        {
            { ItemGrade.SR, 1378569 },
            { ItemGrade.R, 39999 },
            { ItemGrade.S, 7999 },
            { ItemGrade.A, 1199 },
            { ItemGrade.B, 599 },
            { ItemGrade.C, 139 },
            { ItemGrade.D, 39 },
            { ItemGrade.E, 14 },
        };

        /// <summary>
        /// Bonus types a category may show. GetDescription removes entries from this instance's
        /// list in place until only the bonuses printed on the item remain, still in the order
        /// written here.
        /// </summary>
        private Dictionary<ItemCategory, List<ItemBonuses>> dCategoryToBonus = new Dictionary<ItemCategory, List<ItemBonuses>>()
        {
            { ItemCategory.Armor, new List<ItemBonuses>
                { ItemBonuses.Protection, ItemBonuses.Strength, ItemBonuses.Charisma, ItemBonuses.Magic, ItemBonuses.Cozy, ItemBonuses.Swag, ItemBonuses.Determination, ItemBonuses.Happiness } },

            { ItemCategory.Book, new List<ItemBonuses>
                { ItemBonuses.Magic, ItemBonuses.Skill, ItemBonuses.Wisdom, ItemBonuses.Culture, ItemBonuses.Meditation, ItemBonuses.Happiness } },

            { ItemCategory.Furniture, new List<ItemBonuses>
                { ItemBonuses.Protection, ItemBonuses.Charisma, ItemBonuses.Wisdom, ItemBonuses.Meditation, ItemBonuses.Cozy, ItemBonuses.Social, ItemBonuses.Swag, ItemBonuses.Happiness } },

            { ItemCategory.Mount, new List<ItemBonuses>
                { ItemBonuses.Protection, ItemBonuses.Strength, ItemBonuses.Charisma, ItemBonuses.Speed, ItemBonuses.Cozy, ItemBonuses.Swag, ItemBonuses.Damage, ItemBonuses.Violence, ItemBonuses.Social, ItemBonuses.Determination, ItemBonuses.Happiness } },

            { ItemCategory.Shader, new List<ItemBonuses>
                { ItemBonuses.Protection, ItemBonuses.Charisma, ItemBonuses.Magic, ItemBonuses.Cozy, ItemBonuses.Social, ItemBonuses.Swag, ItemBonuses.Determination, ItemBonuses.Happiness } },

            { ItemCategory.Trinket, new List<ItemBonuses>
                { ItemBonuses.Protection, ItemBonuses.Strength, ItemBonuses.Speed, ItemBonuses.Skill, ItemBonuses.Wisdom, ItemBonuses.Charisma, ItemBonuses.Damage, ItemBonuses.Magic, ItemBonuses.Swag, ItemBonuses.Happiness } },

            { ItemCategory.Weapon, new List<ItemBonuses>
                { ItemBonuses.Damage, ItemBonuses.Strength, ItemBonuses.Dexterity, ItemBonuses.Violence, ItemBonuses.Magic, ItemBonuses.Swag, ItemBonuses.Determination, ItemBonuses.Happiness } }
        };

        /// <summary>
        /// Candidate names by category, then grade. GetTitle throws KeyNotFoundException if a
        /// category or grade key is missing, and every list needs at least one name for its random
        /// index to be valid.
        /// </summary>
        private Dictionary<ItemCategory, Dictionary<ItemGrade, List<string>>> dCategoryAndGradeToName = new Dictionary<ItemCategory, Dictionary<ItemGrade, List<string>>>
        {
            { ItemCategory.Armor, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Shirt", "Pants", "Shoes", "Cape" } },
                    {ItemGrade.D, new List<string>
                        { "Leather Armor", "Boots", "Mask", "Helm" } },
                    {ItemGrade.C, new List<string>
                        { "Chainmail", "Scale armor", "Feathered Cap" } },
                    {ItemGrade.B, new List<string>
                        { "Brigandine", "Wizard's Hat" } },
                    {ItemGrade.A, new List<string>
                        { "Mithril armor", "Bulletproof vest", "Samurai armor" } },
                    {ItemGrade.S, new List<string>
                        { "Jade armor", "Ninja suit", "Jaffa helmet" } },
                    {ItemGrade.R, new List<string>
                        { "Nanosuit", "HEV Suit", "Seven-league boots", "OctoCamo", "Tanooki Suit" } },
                    {ItemGrade.SR, new List<string>
                        { "Zero Suit", "Vader Helmet", "Invisibility Cloak", "Majora's Mask", "Power Armor" } },
                }
            },
            { ItemCategory.Book, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Book of Magic", "User Manual" } },
                    {ItemGrade.D, new List<string>
                        { "Tome of Knowledge", "README.TXT" } },
                    {ItemGrade.C, new List<string>
                        { "Guns and Bullets", "Magic for Dummies" } },
                    {ItemGrade.B, new List<string>
                        { "Touch pad", "Wikipedia" } },
                    {ItemGrade.A, new List<string>
                        { "Big Book of Science", "King in yellow", "Encyclopedia Galactica", "Laptop" } },
                    {ItemGrade.S, new List<string>
                        { "Lost Dialogue of Plato", "Cupcakes", "D&D Rulebook", "Book of Thoth", "The Invisible Book", "Morellonomicon" } },
                    {ItemGrade.R, new List<string>
                        { "Lusty Argonian Maid", "Junior Woodchucks Guidebook", "Riddle of Steel", "Death Note", "River Song's diary" } },
                    {ItemGrade.SR, new List<string>
                        { "Hitchhiker's Guide", "Pnakotic Manuscripts", "Death Star plans", "Elder Scroll" } },
                }
            },
            { ItemCategory.Furniture, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Chair", "Table", "Chest", "Bed" } },
                    {ItemGrade.D, new List<string>
                        { "Fridge", "Lamp", "Bookcase", "Cupboard" } },
                    {ItemGrade.C, new List<string>
                        { "Sofa", "Rug", "Wine rack", "Futon", "Leather Armchair" } },
                    {ItemGrade.B, new List<string>
                        { "Painting", "Fishtank", "Hammock", "Kotatsu", "Longcase clock", "Safe-deposit box" } },
                    {ItemGrade.A, new List<string>
                        { "Lava lamp", "Pinball Machine", "Rocking chair", "Billard table", "Waterbed" } },
                    {ItemGrade.S, new List<string>
                        { "Vanity Table", "TV 4k", "Jukebox", "Round table", "Arcade Machine" } },
                    {ItemGrade.R, new List<string>
                        { "Gaming Computer", "Throne", "Neith's loom", "Summoning altar", "Air conditioning" } },
                    {ItemGrade.SR, new List<string>
                        { "Jacuzzi", "Holographic display", "Magical Wardrobe", "Smoking Mirror", "Marble Statue" } },
                }
            },
            { ItemCategory.Mount, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Donkey", "Monocycle", "Yak", "Llama", "Turtle" } },
                    {ItemGrade.D, new List<string>
                        { "Reindeer", "Camel", "Car", "Bicycle", "Horse", "Pony" } },
                    {ItemGrade.C, new List<string>
                        { "Dolphin", "Reindeer", "Bike", "Segway", "Boat", "Rollers" } },
                    {ItemGrade.B, new List<string>
                        { "War Elephant", "Racecar", "Hand glider", "Lightcycle", "Trojan horse", "Flying carpet", "Flying Broomstick", "Helicopter" } },
                    {ItemGrade.A, new List<string>
                        { "Jet Ski", "Muscle car", "Tank", "Jetpack", "Velociraptor", "Silt Strider", "Chocobo", "Caravel" } },
                    {ItemGrade.S, new List<string>
                        { "Hoverboard", "Airplane", "Yacht", "Supercopter", "Great Eagle", "Space Hamster", "Reindeer Chariot", "Helios' chariot", "Unicorn" } },
                    {ItemGrade.R, new List<string>
                        { "Rocket", "Spaceship", "Zeppelin", "DeLorean", "Aircraft carrier", "Noah's Ark", "Sandworm", "Private jet", "Drake", "X-Wing", "Vulture Hover Bike", "Flying whale" } },
                    {ItemGrade.SR, new List<string>
                        { "Pegasus", "Cerberus", "Catbus", "Flying Nimbus", "K.I.T.T.", "Boat of Charon", "Enterprise", "King of Red Lions", "Flying dutchman", "Millenium Falcon", "Time Machine", "Narwhal" } },
                }
            },
            { ItemCategory.Shader, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Plain", "Rusty", "Wool"} },
                    {ItemGrade.D, new List<string>
                        { "Scales", "Pixels", "Wood"} },
                    {ItemGrade.C, new List<string>
                        { "Watermelon", "Metal", "Feathers"} },
                    {ItemGrade.B, new List<string>
                        { "Fur", "Ice", "Meteorite"} },
                    {ItemGrade.A, new List<string>
                        { "Neon light", "Golden", "Flowers"} },
                    {ItemGrade.S, new List<string>
                        { "Glitter", "Diamond", "Water"} },
                    {ItemGrade.R, new List<string>
                        { "Glossy", "Disco ball", "Crystal"} },
                    {ItemGrade.SR, new List<string>
                        { "Iridescent", "Invisible", "Flames"} },
                }
            },
            { ItemCategory.Trinket, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Necklace", "Ring"} },
                    {ItemGrade.D, new List<string>
                        { "Collar", "Earrings"} },
                    {ItemGrade.C, new List<string>
                        { "Tiara", "Fidget spinner", "Amulet"} },
                    {ItemGrade.B, new List<string>
                        { "Smartphone", "Ocarina", "Dreamcatcher", "Rabbit's foot", "Headphones", "Horseshoe"} },
                    {ItemGrade.A, new List<string>
                        { "Crown", "Fancy hat", "Pan's flute", "Golden Snitch", "Magic 8 Ball", "VR Headset"} },
                    {ItemGrade.S, new List<string>
                        { "Tesseract", "Pokeball", "Holy grail", "Thread of Ariadne", "Nano-augmentation", "Atlantean necklace", "Genie lamp"} },
                    {ItemGrade.R, new List<string>
                        { "Kara kesh", "Angel wings", "Silmarillon", "Coconut of Quendor", "Number One Dime", "Philosopher's stone", "Facehugger"} },
                    {ItemGrade.SR, new List<string>
                        { "One Ring", "Pip-Boy 3000", "Chronal accelerator", "Pandora's box", "Mül converter", "Sorting hat"} },
                }
            },
            { ItemCategory.Weapon, new Dictionary<ItemGrade, List<string>>
                {
                    {ItemGrade.E, new List<string>
                        { "Club", "Dagger", "Fork", "Peashooter", "Sling" } },
                    {ItemGrade.D, new List<string>
                        { "Sword", "Axe", "Crowbar", "Mace", "Bow" } },
                    {ItemGrade.C, new List<string>
                        { "Boomerang", "Wand", "Pistol", "Bolas" } },
                    {ItemGrade.B, new List<string>
                        { "Staff", "Crossbow", "Bullwhip", "Harpoon", "Halberd" } },
                    {ItemGrade.A, new List<string>
                        { "Rifle", "Grenades", "Nunchaku", "War hammer", "Shotgun", "Torpedo" } },
                    {ItemGrade.S, new List<string>
                        { "Tazer", "Kukri", "Matter manipulator", "Wiimote", "Sniper rifle", "Chakram", "Flamethrower" } },
                    {ItemGrade.R, new List<string>
                        { "Bazooka", "Lazer gun", "Gungnir", "Holy hand grenade", "Mjölnir", "Ichaival", "Adamantium shield", "Durandal", "Caladbolg", "Magnetic Hook" } },
                    {ItemGrade.SR, new List<string>
                        { "Lightsaber", "Neuralyzer", "Masamune", "Portal gun", "Spear of Destiny", "Excalibur", "Thor's Hammer", "Tsar bomba" } },
                }
            }
        };

        #endregion

        /// <summary>
        /// These values are fixed once the constructor returns; itemName is assigned only inside
        /// GetTitle.
        /// </summary>
        public int PowerLevel { get { return powerLevel; } }
        public string ItemName { get { return itemName; } }
        public ItemCategory ItemCategory { get { return itemCategory; } }

        /// <summary>
        /// The transform must have children 0, 1 and 2, each with a TextMesh, for the title, grade
        /// and bonus text.
        /// </summary>
        public ItemLoot(Transform t, ItemGrade ig, ItemCategory ic) : base(t, ig)
        {
            itemCategory = ic;

            // Must run before GetDescription, which splits powerLevel into the bonus amounts.
            SetPowerLevel();

            // GetTitle assigns itemName as a side effect, and the next line reads its length, so
            // this call must come first.
            t.GetChild(0).GetComponent<TextMesh>().text = GetTitle();
            // Narrows the title's x scale as the name gets longer, by 0.000175 per character: a
            // 10-character name gives 17 * 0.000175 + 0.0035 = 0.006475, and a 27-character name
            // gives exactly 0.0035.
            t.GetChild(0).localScale = new Vector3((27 - itemName.Length) * 0.000175f + 0.0035f, t.GetChild(0).localScale.y, t.GetChild(0).localScale.z);
            t.GetChild(1).GetComponent<TextMesh>().text = ItemGrade.ToString();
            t.GetChild(2).GetComponent<TextMesh>().text = GetDescription();
        }

        private string GetTitle()
        {
            List<string> names = dCategoryAndGradeToName[itemCategory][ItemGrade];
            // Random.value can return exactly 1, so the 0.9999 factor keeps the index below Count:
            // with 4 names, 1 * 0.9999 * 4 = 3.9996 floors to 3.
            itemName = names[Mathf.FloorToInt(Random.value * 0.9999f * names.Count)];

            return itemName;
        }

        private void SetPowerLevel()
        {
            // Lower bound: the grade's bonus entry times 0.01 times a factor that grows 1% per
            // player level and rises with improvements bought through Atan, clamped at 0. When
            // (int)ItemGrade is 0, the Atan argument is 1 whatever the improvement count, so at
            // player level 0 the factor is 50 * 0.785, about 39.3.
            float powerLvlMin = dGradeToPowerLevelBonus[ItemGrade] * 0.01f * Mathf.Max(0f, (1f + GAME.game.playerLevel * 0.01f) * 50f * Mathf.Atan((GAME.game.NbImprovementsBought - (7f - (int)ItemGrade) * 2f) * 0.025f * (int)ItemGrade * 2f + 1f));
            // Upper bound: like the minimum, but with 75 in place of 50, an extra 0.1 per
            // improvement bought, a different offset inside Atan, and a factor of at least 10. For
            // (int)ItemGrade 0 at level 0 with no improvements, the factor is 10 + 75 * 0.785,
            // about 68.9.
            float powerLvlMax = dGradeToPowerLevelBonus[ItemGrade] * 0.01f * Mathf.Max(10f, 10f + GAME.game.NbImprovementsBought * 0.1f + (1f + GAME.game.playerLevel * 0.01f) * 75f * Mathf.Atan((GAME.game.NbImprovementsBought - (6f - (int)ItemGrade) * 2f) * 0.025f * (int)ItemGrade * 2f + 1f));

            Debug.Log("ItemLoot:SetPowerLevel: Min=" + powerLvlMin);
            Debug.Log("ItemLoot:SetPowerLevel: Max=" + powerLvlMax);

            // The product of two uniform values leans toward 0 (its mean is 0.25), so most rolls
            // land near the minimum and high rolls are rare. The grade's flat base is added before
            // rounding to an int.
            powerLevel = Mathf.RoundToInt(dGradeToPowerLevelBase[ItemGrade] + Mathf.Lerp(powerLvlMin, powerLvlMax, Random.value * Random.value));
        }

        private string GetDescription()
        {
            // The bonus count range depends on the grade's int value: for 3, minBonus = 1 +
            // floor(4 * 0.75) = 4 and maxBonus = 3 + floor(4 * 0.5) = 5. For 0, both are 6, and
            // for 7 the range is 1 to 3.
            int minBonus = 1 + Mathf.FloorToInt((7 - (int)ItemGrade) * 0.75f);
            int maxBonus = 3 + Mathf.FloorToInt((7 - (int)ItemGrade) * 0.5f);
            // Rounds a uniform point between the two bounds, so with bounds 4 and 5 the result is
            // 4 or 5.
            int nbBonus = Mathf.RoundToInt(minBonus + Random.value * 1f * (maxBonus - minBonus));
            // This is the dictionary's own list, not a copy, so the removals below change this
            // item's table.
            List<ItemBonuses> possibleBonus = dCategoryToBonus[itemCategory];

            string s = string.Empty;

            // Drops random entries until the list holds nbBonus items. If the category has no more
            // entries than nbBonus, nothing is removed and every bonus is shown.
            while (possibleBonus.Count > nbBonus)
                possibleBonus.RemoveAt(Mathf.FloorToInt(Random.value * 0.9999f * possibleBonus.Count));

            // The loop shares out this running total, and the shares always sum exactly to
            // powerLevel.
            int remainingPower = powerLevel;

            for (int i = 0; i < possibleBonus.Count; ++i)
            {
                // Even integer share of what is left. On the last pass the divisor is 1, so the
                // final bonus takes the whole remainder and the random extra below adds 0.
                int bonusAmount = remainingPower / (possibleBonus.Count - i);
                // Adds a random extra of up to a third of the power beyond the even share. For 100
                // power over 3 bonuses with Random.value 0.5: 33 + floor(67 * 0.33 * 0.5) = 44.
                // Then 28 + floor(28 * 0.33 * 0.5) = 32, and the last bonus gets the remaining 24.
                bonusAmount += Mathf.FloorToInt((remainingPower - bonusAmount) * 0.33f * Random.value);
                remainingPower -= bonusAmount;
                // Each bonus becomes one "+amount Name" line, in list order, and this text goes to
                // the third child's TextMesh.
                s += "+" + bonusAmount + " " + possibleBonus[i].ToString() + "\n";
            }
            return s;
        }
    }
}
