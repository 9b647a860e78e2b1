// Starts the game as the Unity player would: registers the scenes, loads "Splash", then runs the commands
// read from standard input until quit, the end of input, or the game quitting by itself.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;

public static class Program
{
    public static void Main()
    {
        GameScenes.Register();
        SceneManager.LoadScene("Splash");
        Player.Frame();

        bool echo = Console.IsInputRedirected;
        string line;
        while (!Player.IsQuitting && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (echo && line.Length > 0)
                Player.Print("> " + line);
            Host.Run(line);
        }
        if (!Player.IsQuitting)
            Application.Quit();
    }
}
