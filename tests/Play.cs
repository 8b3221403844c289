using System;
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

        protected static string Text(string name) => Host.Find(name).GetComponent<TextMesh>().text;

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
