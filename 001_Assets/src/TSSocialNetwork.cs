/*
 * The social networks the game can sign in to.
 */
public enum TSSocialNetwork
{
    Facebook
}
