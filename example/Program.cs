/*
 * Starts the game with a PlayerPrefs file in the working directory, then reads console lines until
 * end of input or "quit". Each line is split into words and its first word picks a Host action. A
 * line that matches no command, or has bad numbers, prints "unknown command". Print and Do return
 * true so that side effects can sit in switch arms.
 */
using System;
using System.IO;
using UnityEngine;

// The start: does the host's part of Unity (scenes, frames, input) and reads one command a line.
Host.Start(Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt"));
Console.WriteLine("Road Hero. Commands: show, tap R C, drag R1 C1 R2 C2, key K, click NAME, wait SECONDS, quit");
string line;
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries means repeated spaces make no empty words, and a blank line gives zero
    // words and is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "quit") break;
    try
    {
        // An arm yields true when the command was handled. Tap, Drag and Click return false when
        // nothing happened, and the || then prints a reason, which returns true, so "unknown
        // command" is not printed as well. A wrong word count or an unknown key name falls to
        // false.
        bool done = words[0] switch
        {
            "show" => Print(Host.Show()),
            "tap" when words.Length == 3 => Host.Tap(int.Parse(words[1]), int.Parse(words[2])) || Print("no place " + words[1] + " " + words[2] + " on the board"),
            "drag" when words.Length == 5 => Host.Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4]))
                || Print("no place " + words[1] + " " + words[2] + " on the board"),
            "key" when words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key) => Do(() => Host.Key(key)),
            "click" when words.Length == 2 => Host.Click(words[1]) || Print("no button " + words[1] + " to click"),
            "wait" when words.Length == 2 => Do(() => Host.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture))),
            _ => false
        };
        if (!done) Console.WriteLine("unknown command: " + line);
    }
    catch (Exception e) when (e is FormatException || e is OverflowException)
    {
        Console.WriteLine("unknown command: " + line);
    }
}

// Adds a newline only when missing, since Show already ends each row with one.
static bool Print(string text)
{
    Console.Write(text.EndsWith("\n") ? text : text + "\n");
    return true;
}

static bool Do(Action action)
{
    action();
    return true;
}
