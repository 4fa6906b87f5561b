/*
 * Tutorial states at which the race HUD changes: in the first race (state 2) the rotate buttons
 * stay hidden until step 4 shows them, and in the power-up race (state 14) the tutorial's
 * power-up button is used.
 */
public static class TutorialType
{
    public const int Tutorial_1_Rotate = 2;
    public const int Tutorial_7_Powerup = 14;
}
