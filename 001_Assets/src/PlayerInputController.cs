using UnityEngine;

/// <summary>
/// Reads the player's input each frame: the on-screen buttons (the menu* flags the HUD sets),
/// the keyboard, and the device tilt when tilt controls are chosen.
/// Movement: 1 drives forward, -1 backward. Rotation: 1 turns the ride clockwise (forward flip), -1 counter-clockwise.
/// </summary>
public class PlayerInputController {
    private const float TiltDeadZone = 0.05f;
    private const float TiltFullRotation = 0.3f;

    // Set by the HUD's buttons while they are held down.
    public bool menuPowerupUsed;
    public bool menuPowerupUsedTutorial;
    public bool menuPressedMenu;
    public bool menuMoveBackward;
    public bool menuMoveForward;
    public bool menuRotateLeft;
    public bool menuRotateRight;

    private readonly bool useTilt;
    private bool controlsEnabled;

    /// <summary>
    /// Rotation input in [-1, 1].
    /// </summary>
    public float Rotation { get; private set; }

    /// <summary>
    /// Movement input in [-1, 1].
    /// </summary>
    public float Movement { get; private set; }

    /// <summary>
    /// True while the power-up button is pressed.
    /// </summary>
    public bool DidPressPowerup { get; private set; }

    /// <summary>
    /// True when the menu (pause) was asked for.
    /// </summary>
    public bool DidPressMenu {
        get { return menuPressedMenu || Input.GetKeyDown(KeyCode.Escape); }
    }

    public PlayerInputController (bool useTilt) {
        this.useTilt = useTilt;
    }

    /// <summary>
    /// Turns the driving controls on (race running) or off (countdown, pause, game over).
    /// </summary>
    public void SetControls (bool enabled) {
        controlsEnabled = enabled;
        if (!enabled) {
            Rotation = 0f;
            Movement = 0f;
            DidPressPowerup = false;
        }
    }

    /// <summary>
    /// Reads the input of this frame.
    /// </summary>
    public void UpdateInput () {
        if (!controlsEnabled) {
            Rotation = 0f;
            Movement = 0f;
            DidPressPowerup = false;
            return;
        }

        float movement = 0f;
        if (menuMoveForward || Input.GetKey(KeyCode.RightArrow))
            movement += 1f;
        if (menuMoveBackward || Input.GetKey(KeyCode.LeftArrow))
            movement -= 1f;

        float rotation = 0f;
        if (useTilt) {
            float tilt = Input.acceleration.x;
            if (Mathf.Abs(tilt) > TiltDeadZone)
                rotation = Mathf.Clamp(tilt / TiltFullRotation, -1f, 1f);
        } else {
            if (menuRotateRight || Input.GetKey(KeyCode.DownArrow))
                rotation += 1f;
            if (menuRotateLeft || Input.GetKey(KeyCode.UpArrow))
                rotation -= 1f;
        }

        Movement = movement;
        Rotation = rotation;
        DidPressPowerup = menuPowerupUsed || Input.GetKeyDown(KeyCode.Space);
    }

    /// <summary>
    /// Drops all held input, so nothing carries over a pause or a restart.
    /// </summary>
    public void ResetInput () {
        menuPowerupUsed = false;
        menuPowerupUsedTutorial = false;
        menuMoveBackward = false;
        menuMoveForward = false;
        menuRotateLeft = false;
        menuRotateRight = false;
        Rotation = 0f;
        Movement = 0f;
        DidPressPowerup = false;
    }

    /// <summary>
    /// Drops a pending menu press.
    /// </summary>
    public void ResetMenuInput () {
        menuPressedMenu = false;
    }
}
