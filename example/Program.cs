// The start: builds the level as a scene load would, then runs frames from typed lines of keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode> {
        ["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D, ["space"] = KeyCode.Space,
        ["shift"] = KeyCode.LeftShift, ["ctrl"] = KeyCode.LeftControl, ["click"] = KeyCode.Mouse0,
    };

    public static void Main()
    {
        var level = Level.Build();
        Host.Frame();
        Console.WriteLine(Status(level));
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Play(level, line));
    }

    /// <summary>Holds the line's keys for its number of frames (1 by default), releases them, and
    /// returns the status; a word that is neither a key nor a number runs nothing.</summary>
    public static string Play(Level level, string line)
    {
        var held = new List<KeyCode>();
        var frames = 1;
        foreach (var word in line.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
            if (Keys.TryGetValue(word, out var key)) held.Add(key);
            else if (!int.TryParse(word, out frames)) return "unknown: " + word + "\n" + Status(level);
        }
        for (int i = 0; i < frames; i++) Host.Frame(held.ToArray());
        Host.Frame();
        return Status(level);
    }

    public static string Status(Level level)
    {
        var p = level.Player;
        var line = $"t={Host.Frames * Time.deltaTime:0.00}s";
        if (p) {
            var stats = p.GetComponent<EntityStats>();
            line += $" player {p.transform.position} health {stats.Health:0.#} attack {stats.AttackPower:0.#}"
                + $" jumps {p.JumpCount} {(p.isOnGround() ? "ground" : "air")} rolling {(p.isRolling ? "yes" : "no")}"
                + $" riding {(p.transform.parent ? "yes" : "no")} items [{string.Join(",", InventoryManager.Instance.Items)}]";
        }
        else line += " player dead";
        line += $" death {level.DeathEffect.weight:0.00}";
        foreach (var e in level.Enemies.Where(e => e && e.gameObject.activeInHierarchy))
            line += $" | {e.gameObject.name} {e.transform.position} health {e.GetComponent<EntityStats>().Health:0.#} {e.Enemystate}";
        return line;
    }
}
