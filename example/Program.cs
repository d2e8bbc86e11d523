/*
 * Runs the hero's scene from text commands: each line names an action that goes to the hero's
 * PlayerInput, becomes a mouse position, or runs the engine for some seconds. After every command
 * the state and any exceptions EngineHost collected are printed, and a destroyed hero makes Load
 * rebuild the scene for the next line.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The host's part: builds the hero's scene, passes each line of standard input on as the
    /// player's input, runs a frame (or `wait SECONDS`) and prints the state.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            HeroScene scene = Load();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries lets extra spaces pass, so "  move  1 0" gives three words; a
                // blank line gives none and is skipped.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                // Parses with the invariant culture so "0.5" reads the same on any machine; a
                // missing or non-numeric argument throws out of Main.
                float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
                // Maps the command word to the action name that PlayerInput sends as "On" plus
                // that name, e.g. "swap" becomes OnSwapState; null marks an unknown word.
                string action = words[0] switch
                {
                    "melee" => "FireMelee",
                    "ranged" => "FireRanged",
                    "dash" => "Dash",
                    "swap" => "SwapState",
                    "pause" => "Pause",
                    "godmode" => "GodMode",
                    "timescale" => "Timescale",
                    "move" or "aim" or "wait" => words[0],
                    _ => null
                };
                if (action == null)
                {
                    Console.WriteLine("unknown input: " + line);
                    continue;
                }
                if (action == "wait")
                {
                    EngineHost.Run(Number(1));
                }
                else
                {
                    if (action == "move")
                    {
                        scene.Input.SendAction("Movement", new Vector2(Number(1), Number(2)));
                    }
                    else if (action == "aim")
                    {
                        // The mouse position is in screen pixels, so a world point such as "aim 3
                        // 0" goes through the main camera first.
                        Mouse.current.position.WriteValue(Camera.main.WorldToScreenPoint(new Vector3(Number(1), Number(2), 0f)));
                    }
                    else
                    {
                        scene.Input.SendAction(action);
                    }
                    // One fixed step after the input lets the frame react before the state is
                    // printed.
                    EngineHost.Step(Time.fixedDeltaTime);
                }
                Console.WriteLine(State(scene));
                foreach (Exception e in EngineHost.Exceptions)
                {
                    Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
                }
                // Cleared so each exception is printed once.
                EngineHost.Exceptions.Clear();
                if (scene.Hero == null)
                {
                    scene = Load();
                }
            }
        }

        /// <summary>Builds the scene (again after a death) and runs its first frame (Start).</summary>
        private static HeroScene Load()
        {
            HeroScene scene = null;
            EngineHost.LoadScene(() => scene = SceneBuilder.BuildHeroScene(Vector2.zero, new Vector2(6f, 0f)));
            EngineHost.Step(Time.fixedDeltaTime);
            return scene;
        }

        private static string State(HeroScene scene)
        {
            if (scene.Hero == null)
            {
                return "hero gone, scene " + SceneManager.GetActiveScene().name + " loaded";
            }
            string turret = scene.Turret == null ? "gone" : Show(scene.Turret.currentHealth);
            string form = scene.Access.GetIsLightState() ? "light" : "dark";
            return $"hero {scene.Access.GetPosition()} health {Show(scene.Main.currentHealth)} {form} | turret {turret}";
        }

        /// <summary>
        /// At most one decimal: 99.75 prints "99.8" and 100 prints "100".
        /// </summary>
        private static string Show(float value) => value.ToString("0.#", CultureInfo.InvariantCulture);
    }
}
