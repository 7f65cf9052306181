// The host example: does the Unity player's part for the game's scripts, driven by commands typed on standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Keeps reading commands until input ends or a quit command arrives; Quit is called here only
    /// at end of input, because the quit command already calls it.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Execute(line, Console.Out))
                return;
        Player.Quit();
    }

    /// <summary>Registers the levels, loads the startup level and runs frames until the main level has started.</summary>
    public static void Start()
    {
        // Invariant culture, so numbers print and parse with a dot whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Levels.Register();
        Player.LoadLevel(Levels.Startup);
        while (Application.loadedLevelName != Levels.Main)
            Player.Frame();
        Player.Frame();
    }

    /// <summary>Runs one command; false once the application has quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // At most three words, so the last keeps its spaces: "type NicknameField Big Rig" gives
        // words[2] "Big Rig".
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "hold":
                case "release":
                    // Key names must match KeyCode exactly, e.g. hold LeftArrow; a missing word
                    // throws and is reported below.
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words[0] == "hold");
                    break;
                case "wait":
                    Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    // Sends the named method to an active object, e.g. click MusicButton OnClick;
                    // nothing is sent if Find fails.
                    Find(words[1], output)?.SendMessage(words[2]);
                    break;
                case "type":
                    GameObject input = Find(words[1], output);
                    // Leaving out the text word clears the field.
                    if (input != null)
                        input.GetComponent<UIInput>().text = words.Length > 2 ? words[2] : "";
                    break;
                case "show":
                    Show(output);
                    break;
                case "quit":
                    Player.Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            // Any failing command prints its message and the loop carries on.
            output.WriteLine("error: " + e.Message);
        }
        return true;
    }

    static GameObject Find(string name, TextWriter output)
    {
        // GameObject.Find only finds active objects, so hidden panels are reported as missing.
        GameObject go = GameObject.Find(name);
        if (go == null)
            output.WriteLine("no active object " + name);
        return go;
    }

    // The visible labels, then the run's state, the truck, the power-up and the single-use items.
    static void Show(TextWriter output)
    {
        // A label is printed only if it still exists, is enabled, has every ancestor active and
        // has non-empty text.
        foreach (UILabel label in Levels.Labels)
            if (label && label.enabled && Visible(label.transform) && label.text != "")
                output.WriteLine("label " + label.name + ": " + label.text);
        GameStats stats = GameManager.GameStatsObj;
        output.WriteLine("state {0} died {1} lives {2} money {3} run {4} distance {5}", GameManager.CurrFrameState, GameManager.DiedFrom,
            stats.CurrLives, stats.Money, stats.MoneyThisRun, (int)stats.GUIDistance);
        Truck truck = GameManager.TruckObj;
        TerrainTile tile = GameManager.TerrainManagerObj.CurrTile;
        // With no current tile, the tile prints as "-" and the reward as NONE.
        output.WriteLine("truck {0} speed {1:0.0} attachment {2} tile {3} reward {4} timescale {5:0.00}", truck.transform.position,
            truck.CurrSpeed, AttachmentManager.CurrAttachment, tile ? tile.name : "-", tile ? tile.RewardType : PowerUp.Type.NONE, Time.timeScale);
        PowerUpManager powerUps = GameManager.PowerUpManagerObj;
        output.Write("powerup {0} meter {1:0.0} singleuse", powerUps.CurrentPowerUp, powerUps.Meter.TimeLeft);
        foreach (var item in SingleUseManager.SingleUseItems)
            output.Write(" {0} {1}{2}", item.Key, item.Value.Count, item.Value.IsActive ? " active" : "");
        output.WriteLine(" pickedup {0}", SingleUseManager.SingleUsePickedUp);
        output.WriteLine("sound music {0} {1} sfx {2} {3} voice {4}", Clip(SoundManager.SourceBGM), SoundManager.SourceBGM.volume,
            Clip(SoundManager.SourceSFX), SoundManager.SourceSFX.volume, SoundManager.SourceVOX.volume);
    }

    static string Clip(AudioSource source)
    {
        // A clip name is printed only while its source is playing.
        return source.clip && source.isPlaying ? source.clip.name : "-";
    }

    static bool Visible(Transform t)
    {
        // Walks up to the root; reaching null counts as visible, so a single inactive ancestor
        // hides the object.
        return t == null || (t.gameObject.active && Visible(t.parent));
    }
}
