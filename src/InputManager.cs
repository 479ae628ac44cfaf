using UnityEngine;

/// <summary>
/// Reads the controller for the menus and the game. Touching the screen hands control back to
/// touch until the controller is used again.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager Instance;

    public enum MovementType
    {
        LeftStick,
        RightStick,
        Both
    }

    private bool IsUsingTouch;
    private float LastNavigationAxis;
    private float MenuNavigation;

    public bool IsControllerAvailable
    {
        get
        {
            return Input.GetJoystickNames().Length > 0;
        }
    }

    public bool IsControllerActive
    {
        get
        {
            return IsControllerAvailable && !IsUsingTouch;
        }
    }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    private void Update()
    {
        float NavigationAxis = Input.GetAxisRaw("Vertical");

        if (Input.GetMouseButtonDown(0))
        {
            IsUsingTouch = true;
        }
        else if (NavigationAxis != 0 || Input.GetAxisRaw("Horizontal") != 0 || Input.GetButtonDown("Submit"))
        {
            IsUsingTouch = false;
        }

        // Down moves to the next option; a stick held over several frames counts once.
        MenuNavigation = (LastNavigationAxis == 0 && NavigationAxis != 0) ? -Mathf.Sign(NavigationAxis) : 0;
        LastNavigationAxis = NavigationAxis;
    }

    public float GetHorizontalTurn(MovementType Type)
    {
        float Left = Input.GetAxis("Horizontal");
        float Right = Input.GetAxis("RightHorizontal");

        switch (Type)
        {
            case MovementType.LeftStick:
                return Left;
            case MovementType.RightStick:
                return Right;
            default:
                return Mathf.Clamp(Left + Right, -1f, 1f);
        }
    }

    public float GetMenuNavigation()
    {
        return MenuNavigation;
    }

    public bool GetMenuConfirm()
    {
        return Input.GetButtonDown("Submit");
    }
}
