// The start: does Unity's part for the game (scene builders, frame loop, log) and reads a player's
// input lines from standard input: frames N, tap NAME, send NAME METHOD [ARG], drag NAME X1 Y1 X2 Y2, focus false|true,
// look, quit (NAME#N: the N-th object of that name).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
            Console.WriteLine(type == LogType.Log ? condition
                : "[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
        GameStart.Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!HostCommands.Run(line))
            {
                Console.WriteLine("commands: frames N | tap NAME | send NAME METHOD [ARG] | drag NAME X1 Y1 X2 Y2 | focus false|true | look | quit");
            }
        }
        if (!Engine.QuitRequested)
        {
            Application.Quit();
            Engine.Frame();
        }
        return 0;
    }
}
