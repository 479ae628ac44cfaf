/*
 * Runs the scene without a player. Main builds it, activates Root so every active component wakes,
 * and collects every label, including hidden ones, once. It steps the engine for a second, reports
 * the menu, presses Play through the button's message, and reports the game state. It then keeps
 * stepping in one-second batches until a job is prompted or 120 seconds pass, and finally saves.
 * RunFrames prints a label each time it is visible and its text differs from what was last printed
 * for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part that Unity plays: loads the scene, runs frames, and prints what shows on
/// screen. It starts in the menu, presses Play after a moment, and runs until the first delivery
/// job is offered.
/// </summary>
public static class Program
{
    /// <summary>
    /// At 60 steps per second, a one-second batch runs about 60 steps.
    /// </summary>
    private const float FrameTime = 1f / 60f;

    /// <summary>
    /// Stays across every RunFrames call, so a label that is hidden and later shown again with
    /// unchanged text is not printed twice.
    /// </summary>
    private static Dictionary<UILabel, string> ShownLabels = new Dictionary<UILabel, string>();

    public static void Main()
    {
        GameScene Scene = GameScene.Build();
        Scene.Root.SetActive(true);
        // Passing true also collects labels under inactive containers. Objects instantiated later
        // are not in this array.
        UILabel[] Labels = Scene.Root.GetComponentsInChildren<UILabel>(true);

        RunFrames(Labels, 1f);
        Console.WriteLine("Menu: " + (ScreenManager.Instance.IsScreenTopmost(ScreenManager.ScreenType.MainMenu) ? "shown" : "hidden")
            + ", music " + (SoundManager.Instance.transform.Find("MenuMusic").GetComponent<AudioSource>().isPlaying ? "playing" : "off"));

        Console.WriteLine("Play pressed");
        // SendMessage reaches ButtonEvent's private OnClick, which runs EnterGame at once, so the
        // next lines already see the game state.
        Scene.PlayButton.SendMessage("OnClick");
        Console.WriteLine("In game: " + ScreenManager.Instance.IsIngame() + ", driving the "
            + VehicleManager.Instance.GetActiveVehicle().BikeName + ", camera angle " + CameraManager.Instance.CameraAngle);

        float Waited = 0f;
        // Waited counts whole seconds, so a prompt that arrives during the third second is
        // reported as 3 s.
        while (!CargoMissionManager.Instance.IsMissionPrompted && Waited < 120f)
        {
            RunFrames(Labels, 1f);
            Waited += 1f;
        }

        Console.WriteLine(CargoMissionManager.Instance.IsMissionPrompted ? "First job offered after " + Waited + " s in play" : "No job offered");
        EngineLoop.Broadcast("OnApplicationQuit");
        // Flushes PlayerPrefs to storage before Main returns.
        PlayerPrefs.Save();
    }

    private static void RunFrames(UILabel[] Labels, float Seconds)
    {
        for (float T = 0f; T < Seconds; T += FrameTime)
        {
            EngineLoop.Step(FrameTime);

            foreach (UILabel Shown in Labels)
            {
                string Last;
                // Prints only a label that is active in the hierarchy, not empty, and either new
                // or changed since it was last printed.
                if (Shown.gameObject.activeInHierarchy && Shown.text != string.Empty
                    && (!ShownLabels.TryGetValue(Shown, out Last) || Last != Shown.text))
                {
                    ShownLabels[Shown] = Shown.text;
                    Console.WriteLine("  [" + Time.time.ToString("F1") + " s] " + Shown.name + ": " + Shown.text.Replace("\n", " / "));
                }
            }
        }
    }
}
