using System;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

// The stand-in engine's state is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does: a fresh player with its own data folder, the project's scenes
/// registered, Splash loaded and run until the title is up.
/// </summary>
public static class World
{
    static bool s_registered;

    public static void Reset(bool firstRun = true)
    {
        Player.Echo = false;
        Player.Reset();
        string root = Path.Combine(Path.GetTempPath(), "maze-tests");
        if (!s_registered)
        {
            // The data folders of an earlier run go first.
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            GameScenes.Register();
            s_registered = true;
        }
        Player.PersistentDataPath = Path.Combine(root, Guid.NewGuid().ToString("N"));
        ResetStatics();
        if (!firstRun)
        {
            PlayerPrefs.SetInt("IsFirstTime", 0);
            PlayerPrefs.SetInt("IsDoneTutorial1", 1);
            PlayerPrefs.SetInt("IsDoneTutorial2", 1);
        }
    }

    // The game's statics start over: TypeInitializer.Invoke does nothing once Static is initialised, a call does.
    public static void ResetStatics()
    {
        DynamicMethod init = new DynamicMethod("StaticInit", null, null, typeof(Static).Module, true);
        ILGenerator il = init.GetILGenerator();
        il.Emit(OpCodes.Call, typeof(Static).TypeInitializer);
        il.Emit(OpCodes.Ret);
        init.Invoke(null, null);
        GameManager.s_isActive = false;
    }

    // Runs from Splash to the title screen, with the daily bonus popup (due on a first start) closed.
    public static void Start(bool firstRun = false, bool closeBonus = true)
    {
        Reset(firstRun);
        Boot(closeBonus);
    }

    public static void Boot(bool closeBonus = true)
    {
        SceneManager.LoadScene("Splash");
        Player.Frame();
        Player.Wait(3f);
        Assert.Equal("GameScene", Player.ActiveScene);
        if (closeBonus && ObjectController.Instance.m_popupDailyBonus.activeSelf)
            Host.Run("click DailyBonus/Panel/Close");
        Player.Wait(0.5f);
    }

    // Quits (the player saves its prefs) and starts the game again on the same data folder.
    public static void Restart()
    {
        string data = Player.PersistentDataPath;
        Application.Quit();
        Reset();
        Player.PersistentDataPath = data;
        Boot(closeBonus: false);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Run(command);
    }

    public static bool Printed(string text) => Player.Output.Any(line => line.Contains(text));
}
