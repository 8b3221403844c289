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
    }
}
