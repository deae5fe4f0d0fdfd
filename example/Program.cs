// The start: plays the game scene from typed lines (or, with "basics" or "sequences", a DOTween demo
// scene) and prints the screen after each line.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "game";
        if (scene == "basics")
        {
            Demo.Play(Demo.LoadBasics(), 4, Console.Out);
            return;
        }
        if (scene == "sequences")
        {
            Demo.Play(Demo.LoadSequences(), 9, Console.Out);
            return;
        }
        GameScene game = GameScene.Load();
        Player.Run(3);
        Console.Write(game.Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            game.Command(line);
            Player.Run(3);
            Console.Write(game.Screen());
        }
    }
}
