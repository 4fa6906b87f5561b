/*
 * Switch for the menu background's parallax: the menu screens turn it on while the background
 * shows and off when a screen covers it. Nothing is drawn in this build, so the switch is all
 * there is.
 */
public static class Parallax
{
    public static bool active;
}
