using UnityEngine;

namespace LD40
{
    public enum BonusType
    {
        NbLootPerBox,
        InventorySlots, // Number of inventory slots
        ChancesBetterGradeLootBox,
        /// <summary>
        /// Order of values matters if they are stored or used as indexes elsewhere.
        /// </summary>
        ChancesBetterGradeLoot, // Chances of a Loot being of a better item grade
        CoinsValue, // number of Coins dropped by Grinder
        CoinsValueMultiplier, // Multiplier for the number of Coins dropped by Grinder
        MagneticCoinGrabSize, // Percentage of size increase for the bigger cursor for Money grab
        FastLoot // Number of iterations for each LootBox's loot power level calculus
    }

    public enum ItemBonuses
    {
        Damage = 0,
        Protection,
        Strength,
        Magic,
        Happiness,
        Dexterity,
        Charisma,
        Skill,
        Wisdom,
        Meditation,
        Cozy,
        Swag,
        Speed,
        Social,
        Violence,
        Culture,
        Determination
    }

    public enum ItemCategory
    {
        None = 0,
        Weapon,
        Armor,
        Trinket,
        Book,
        Furniture,
        Shader,
        Mount
    }

    public enum ItemGrade
    {
        /// <summary>
        /// Lower value means better grade; coin formulas use 8 minus this value, so adding grades
        /// changes payouts.
        /// </summary>
        SR = 0, // PrimalGlob // S
        R,  // OldFossil  // A
        S,  // Animal     // B
        A,  // Rock       // C
        B,  // Stick      // D
        C,  // Pebble     // E
        D,  // Junk       // F
        E,  // Filth      // Z
    }

    public enum ResourceType { RealMoney, InGameGold, PowerLevel, Month, Day, None }

    /// <summary>
    /// Screen type selects the raycast plane, drag depth limits and rotation axes in
    /// InteractionHandler.
    /// </summary>
    public enum ScreenType { LootDrop, Inventory, Shop }

    public enum ButtonState { Idle, Hovered, Pressed, HS, Released }

    public enum TriggerType { KillBox, Incinerator, Inventory }
}
