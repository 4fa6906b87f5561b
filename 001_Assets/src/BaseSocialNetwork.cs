/*
 * Abstract base for a social network login provider: it stores which network it represents and
 * makes subclasses supply login, logout, profile picture fetching and the player's identifier,
 * name and picture. The update and focus hooks are empty virtuals, so a subclass overrides only
 * those it needs; since the class is not a MonoBehaviour, another object has to call them.
 */
using Facebook.Unity;
using UnityEngine;

public abstract class BaseSocialNetwork
{
    public readonly TSSocialNetwork socialNetwork;

    public abstract string PlayerIdentifier { get; protected set; }
    public abstract string PlayerRealName { get; protected set; }
    public abstract Texture2D PlayerPicture { get; protected set; }

    public abstract void Login(System.Action<BaseSocialNetwork, string> loginCallback);
    public abstract void Logout();
    public abstract void GetProfilePictureForPlayer(System.Action<bool, IGraphResult> ProfilePhotoCallback, string playerId = null);
    
    public BaseSocialNetwork(TSSocialNetwork network)
    {
        socialNetwork = network;
    }

    #region MonoBehaviour

    public virtual void LoadingUpdate()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnApplicationFocus(bool isFocused)
    {
    }

    #endregion
}
