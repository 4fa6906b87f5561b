/*
 * Named values of the tutorial state, the int TutorialManager.TutorialState (-1 when no tutorial
 * runs; otherwise the number of the step last shown, step_N showing with N). They are int
 * constants because the state is compared with them directly.
 * The first race runs from state 2 (power-ups are not offered up to step 4), the third attempt's
 * race ends the tutorial after the diamond pickup of step 16.
 */
public static class TutorialState
{
    public const int NONE = -1;
    public const int Initial = -1;
    public const int FirstStep_Blocking_powerup_1 = 3;
    public const int FirstStep_Blocking_powerup_2 = 4;
    public const int STEP_13 = 13;
    public const int SecondStep_Diamond_reward = 16;
    public const int ThirdStep_Chest_reward = 17;
}
