using System;
using System.Globalization;
using System.IO;
using LD40.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LD40.Tests
{
    /// <summary>
    /// Builds the example's scene and drives it with the example's own typed commands.
    /// </summary>
    public abstract class Play
    {
        protected GAME game;

        protected Play()
        {
            game = Scene.Build();
            Run("wait 0.1");
        }

        /// <summary>
        /// Runs the commands and returns what they printed.
        /// </summary>
        protected static string Run(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (string command in commands)
                {
                    Host.Run(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        protected static void Click(string name) => Run("point " + name, "press", "release");

        /// <summary>
        /// Grabs the item, points at the target and lets go there.
        /// </summary>
        protected static string Drag(Transform item, string target) => Run("point " + item.name, "press", "point " + target, "wait 0.2", "release");

        /// <summary>
        /// Grabs the loot box and swings it across the middle of the screen; the button stays held.
        /// </summary>
        protected static void Shake(Transform box, int swings)
        {
            Run("point " + box.name, "press");
            for (int i = 0; i < swings; i++)
            {
                Run(i % 2 == 0 ? "mouse 520 400" : "mouse 760 400", "wait 0.2");
            }
        }

        /// <summary>
        /// Grabs the item and lets go where the pointer shows the given point.
        /// </summary>
        protected string DragTo(Transform item, Vector3 at)
        {
            Vector3 v = game.mainCamera.WorldToViewportPoint(at);
            return Run("point " + item.name, "press", string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", v.x * Screen.width, v.y * Screen.height), "wait 0.2", "release");
        }

        /// <summary>
        /// A loot dropped by the first loot box, set down in front of and below the drop zone at x.
        /// </summary>
        protected ItemLoot NewLoot(ItemGrade grade, float x)
        {
            game.GenerateLoot(game.ListItemLootBox[0], grade);
            ItemLoot loot = game.ListItemLoot[game.ListItemLoot.Count - 1];
            loot.TItem.position = new Vector3(x, 4.2f, -1f);
            return loot;
        }

        /// <summary>
        /// New loot set side by side until two share a category: the earlier one first.
        /// </summary>
        protected ItemLoot[] SameCategoryPair(ItemGrade grade)
        {
            for (int i = 0; ; i++)
            {
                ItemLoot loot = NewLoot(grade, i - 4f);
                ItemLoot twin = game.ListItemLoot.Find(l => l != loot && l.ItemCategory == loot.ItemCategory);
                if (twin != null)
                {
                    return new ItemLoot[] { twin, loot };
                }
            }
        }

        /// <summary>
        /// Drags the loot straight down into the inventory zone.
        /// </summary>
        protected string Store(ItemLoot loot) => DragTo(loot.TItem, new Vector3(loot.TItem.position.x, 1.5f, loot.TItem.position.z));

        protected static Color ColorOf(Transform t) => t.GetComponent<Renderer>().material.GetColor("_Color");

        /// <summary>
        /// Goes up to the shop and clicks the first improvement on display, count times.
        /// </summary>
        protected static void BuyImprovements(int count)
        {
            Run("arrow up", "wait 1");
            for (int i = 0; i < count; i++)
            {
                Run("point ImprovementButton(Clone)#1", "press", "release", "wait 0.1");
            }
            Run("arrow down", "wait 1");
        }

        /// <summary>
        /// Puts a coin, square to the camera, at the given distance beside the pointer's ray.
        /// </summary>
        protected ItemDecorative CoinBesideThePointer(float distance, float depth)
        {
            Ray ray = game.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0f));
            Transform coin = game.GenerateDecorative(ItemGrade.SR, Vector3.zero);
            coin.rotation = game.mainCamera.transform.rotation;
            coin.position = ray.GetPoint(depth) + game.mainCamera.transform.rotation * new Vector3(coin.localScale.x / 2f + distance, 0f, 0f);
            return game.ListItemDecorative.Find(d => d.TItem == coin);
        }
    }
}
