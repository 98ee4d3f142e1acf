/*
 * Runs the game as a console program that stands in for the phone's player. Launch resets the
 * host, then sets the project's layers and collisions, the billing product, the game-service ids
 * and the sound volumes, registers the scene builder, loads the scene and runs two frames. Main
 * then reads standard input one line at a time and hands each line to Run, which turns a command
 * word and its argument into host calls. Clicks go through UIButton.ExecuteButtonClick and then
 * one frame, wait runs frames for that many seconds, and look prints what is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// The start: does what Unity's player does on the phone. It sets the project's settings, builds
/// the scene "Scene", runs the frames and reads the player's commands, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Launch();
        string line;
        // Quitting is checked before each read, so a quit command ends the loop without reading
        // another line; the end of input ends it too.
        while (!Host.quitting && (line = Console.ReadLine()) != null)
            Run(line);
    }

    /// <summary>
    /// A launch of the app: the project's settings, then the scene, loaded and started.
    /// </summary>
    public static void Launch()
    {
        Host.Launch();
        LayerMask.layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemy", "DeadEnemy" };
        // The loop covers all 32 layers, DeadEnemy's own included, so a body on DeadEnemy collides
        // with nothing.
        for (int layer = 0; layer < 32; layer++)
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("DeadEnemy"), layer);
        NPSettings.Billing.Products = new[] { new BillingProduct { ProductIdentifier = "noads", Price = 1.99f, CurrencyCode = "USD" } };
        NPSettings.GameServices.LeaderboardIDs = new[] { GameServicesManager.LEADERBOARD };
        NPSettings.GameServices.AchievementIDs = new[] { "BronzePixel", "SilverPixel", "GoldenPixel",
            "BronzeСhameleon", "SilverСhameleon", "GoldenСhameleon", "BronzeCoin", "SilverCoin", "GoldenCoin" };
        UIAnimator.volume = Volumes.Get;
        SceneManager.Register("Scene", GameScene.Build);
        SceneManager.LoadScene("Scene");
        // Host.Frame loads a pending scene only at its end, so two frames are needed: the first
        // builds the scene and the second gives its behaviours Start and their first Update.
        Host.Frame();
        Host.Frame();
    }

    public static void Run(string line)
    {
        // The split gives at most two parts: "wait 1.5" becomes "wait" and "1.5", while a blank
        // line or one whose first word starts with # is skipped without being echoed.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        Host.Print("> " + line.Trim());
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "tap":
                // Only one jump trigger is expected at a time: the top one when its object is
                // active in the hierarchy, otherwise the bottom one.
                Click(GameScene.gameplay.jumpTrigger.activeInHierarchy ? "JumpTrigger" : "JumpTriggerBottom");
                break;
            case "click":
                Click(argument);
                break;
            case "key":
                if (Enum.TryParse(argument, out KeyCode key))
                    Host.PressKey(key);
                else
                    Host.Print("no key " + argument);
                break;
            case "wait":
            case "fps":
                // Parsing uses the invariant culture, so "0.5" reads the same everywhere; a
                // missing argument, text, zero or a negative number is rejected. For fps, "30.7"
                // becomes a frame rate of 30.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) || number <= 0)
                    Host.Print(words[0] + " needs a number above 0");
                else if (words[0] == "wait")
                    Host.Wait(number);
                else
                    Host.frameRate = (int)number;
                break;
            case "background":
            case "foreground":
                Host.SetBackground(words[0] == "background");
                break;
            case "look":
                Look();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Host.Print("unknown command " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Clicks the active button whose object has that name, then runs a frame.
    /// </summary>
    static void Click(string name)
    {
        // Matches are kept in a list to tell two failures apart: no button has that name at all,
        // or every button with that name is inactive. With duplicate names, the first active one
        // in object order is clicked.
        var buttons = Host.Objects.Where(obj => obj.name == name && obj.GetComponent<UIButton>() != null).ToList();
        GameObject button = buttons.FirstOrDefault(obj => obj.activeInHierarchy);
        if (button == null)
            Host.Print(buttons.Count == 0 ? "there is no " + name : name + " is not on screen");
        else if (!button.GetComponent<UIButton>().clicksEnabled)
            Host.Print(name + " is disabled");
        else
        {
            button.GetComponent<UIButton>().ExecuteButtonClick();
            // The frame lets the click's effects settle before the next command, such as queued
            // destruction and a pending scene load.
            Host.Frame();
        }
    }

    /// <summary>
    /// Prints the screen: the visible UI elements, the active texts and the active sprites.
    /// </summary>
    static void Look()
    {
        var visible = Host.Objects.Where(obj => obj.activeInHierarchy).ToList();
        Host.Print("ui: " + string.Join(", ", visible.Select(obj => obj.GetComponent<UIElement>()).Where(e => e != null).Select(e => e.elementName)));
        foreach (var obj in visible)
        {
            Text text = obj.GetComponent<Text>();
            if (text != null && text.enabled)
                Host.Print("text " + obj.name + ": " + text.text.Replace("\n", " / ") + " " + text.color);
            SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
            if (sprite != null)
                Host.Print("sprite " + obj.name + " at " + (Vector2)obj.transform.position + " " + sprite.color);
        }
    }
}
