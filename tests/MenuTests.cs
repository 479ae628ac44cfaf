/*
 * Drives the main menu with simulated controller and mouse input: the turning menu camera, moving
 * and confirming the controller highlight, the cases where no highlight may show, and an Android
 * TV layout with only an ad button. Sprite buttons and the ad button's texture take different
 * highlight colours, held in the two constants below.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    private static readonly Color SpriteHighlight = new Color(0.53f, 0.25f, 0, 0.59f);
    private static readonly Color TextureHighlight = new Color(0.89f, 0.6f, 0.24f, 1);

    /// <summary>
    /// Holds the axis for one frame and centres it for the next, so each call is a single step
    /// followed by a neutral frame.
    /// </summary>
    private static void Press(string Axis, float Value)
    {
        Input.SetAxis(Axis, Value);
        EngineLoop.Step(TestGame.Frame);
        Input.SetAxis(Axis, 0f);
        EngineLoop.Step(TestGame.Frame);
    }

    [Fact]
    public void TheMenuCameraTurnsAboutYEachFrameWhileTheMenuShows()
    {
        GameScene Scene = TestGame.Start();
        Transform MenuCamera = Scene.MenuHandler.transform.Find("MenuCamera");
        float Before = MenuCamera.eulerAngles.y;

        // Ten 0.05 s frames are 0.5 s, so a 3-degree turn is 6 degrees per second about Y, with no
        // tilt.
        for (int I = 0; I < 10; I++)
        {
            EngineLoop.Step(0.05f);
        }

        Assert.Equal(Before + 3f, MenuCamera.eulerAngles.y, 3);
        Assert.Equal(0f, MenuCamera.eulerAngles.x, 3);

        Scene.PlayButton.SendMessage("OnClick");
        EngineLoop.Step(0.05f);
        Assert.False(MenuCamera.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AControllerMovesTheHighlightWrapsAndConfirmsTheSelectedButton()
    {
        GameScene Scene = TestGame.Start();
        ScreenOptionHighlightHandler Menu = Scene.MenuHandler;
        Color PlayDefault = Menu.Buttons[0].ButtonSprite.color;

        // Reporting a joystick is enough for the highlight to land on Play after one frame.
        Input.JoystickNames = new[] { "Gamepad" };
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal(SpriteHighlight, Menu.Buttons[0].ButtonSprite.color);

        // Down moves from button 0 to 1 to 2 and wraps to 0; up from 0 wraps back to 2, whose
        // highlight shows on its texture.
        Press("Vertical", -1f);
        Assert.Equal(PlayDefault, Menu.Buttons[0].ButtonSprite.color);
        Assert.Equal(SpriteHighlight, Menu.Buttons[1].ButtonSprite.color);
        Press("Vertical", -1f);
        Assert.Equal(TextureHighlight, Menu.Buttons[2].IASTexture.color);
        Press("Vertical", -1f);
        Assert.Equal(SpriteHighlight, Menu.Buttons[0].ButtonSprite.color);
        Press("Vertical", 1f);
        Assert.Equal(TextureHighlight, Menu.Buttons[2].IASTexture.color);

        // The ad button's confirm goes to its IASHandler.
        Input.PressButton("Submit");
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal(1, Menu.Buttons[2].IASHandler.ControllerSelectCount);

        // Turning on the sensitivity option moves its bar and nothing else.
        Press("Vertical", 1f);
        // Half a second of right input raises sensitivity by 0.2 to 0.3, and the bar is 200 times
        // the value, rounded: 0.6 gives a width of 120.
        float Before = SensitivityBarHandler.Instance.Sensitivity;
        Input.SetAxis("Horizontal", 1f);
        TestGame.Run(0.5f);
        Input.SetAxis("Horizontal", 0f);
        Assert.InRange(SensitivityBarHandler.Instance.Sensitivity, Before + 0.2f, Before + 0.3f);
        Assert.Equal(Mathf.RoundToInt(200 * SensitivityBarHandler.Instance.Sensitivity), SensitivityBarHandler.Instance.ProgressBar.width);
        Assert.Equal(SpriteHighlight, Menu.Buttons[1].ButtonSprite.color);

        // Play's ButtonEvent runs what touching it runs.
        Press("Vertical", 1f);
        Input.PressButton("Submit");
        EngineLoop.Step(TestGame.Frame);
        Assert.True(ScreenManager.Instance.IsIngame());
    }

    [Fact]
    public void TheMenuWaitsForAPopupOrAScreenOnTopAndShowsNoHighlightWithoutAController()
    {
        GameScene Scene = TestGame.Start();
        ScreenOptionHighlightHandler Menu = Scene.MenuHandler;
        Color PlayDefault = Menu.Buttons[0].ButtonSprite.color;
        Assert.Equal(PlayDefault, Menu.Buttons[0].ButtonSprite.color);
        Assert.Equal(Color.white, Menu.Buttons[2].IASTexture.color);

        Input.JoystickNames = new[] { "Gamepad" };
        // An open popup, and then an open ingame screen, each stop input from moving or showing
        // the highlight; one frame after the screen closes the highlight returns.
        MessagePopupManager.Instance.Container.SetActive(true);
        Press("Vertical", -1f);
        Assert.Equal(PlayDefault, Menu.Buttons[0].ButtonSprite.color);
        MessagePopupManager.Instance.Container.SetActive(false);

        ScreenManager.Instance.OpenScreen(ScreenManager.ScreenType.Ingame);
        Press("Vertical", -1f);
        Assert.Equal(PlayDefault, Menu.Buttons[0].ButtonSprite.color);
        ScreenManager.Instance.CloseScreen(ScreenManager.ScreenType.Ingame);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal(SpriteHighlight, Menu.Buttons[0].ButtonSprite.color);

        // A touch hands control back to touch, and the highlight goes.
        Input.PressMouseButton(0);
        EngineLoop.Step(TestGame.Frame);
        Assert.Equal(PlayDefault, Menu.Buttons[0].ButtonSprite.color);
    }

    [Fact]
    public void OnAndroidTVALoneAdButtonWithNoPictureTakesNoHighlight()
    {
        GameScene Scene = TestGame.Start();
        ScreenOptionHighlightHandler Menu = Scene.MenuHandler;
        GameManager.Instance.IsAndroidTVBuild = true;
        // Removing the first two buttons leaves the ad button alone, and its picture is then
        // cleared.
        Menu.Buttons.RemoveRange(0, 2);
        Menu.Buttons[0].IASTexture.mainTexture = null;

        // The engine reports an exception in Update to its log and goes on.
        System.IO.TextWriter Out = System.Console.Out;
        System.IO.StringWriter Log = new System.IO.StringWriter();
        System.Console.SetOut(Log);
        Input.JoystickNames = new[] { "Gamepad" };
        Press("Vertical", -1f);
        System.Console.SetOut(Out);
        Assert.Equal("", Log.ToString());
        // The ad button with no picture stays plain white rather than taking the highlight.
        Assert.Equal(Color.white, Menu.Buttons[0].IASTexture.color);
    }
}
