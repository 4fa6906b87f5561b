/*
 * Shows one Facebook friend's first name and avatar in a scroller row and reports a click to the
 * owning handler. SetData reads the friend's id and name from the Graph API dictionary.
 * UpdateVisuals then uses a texture from the owner's shared FriendImages cache, or downloads one
 * and stores it there.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FacebookTableViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Text labelName;
    [SerializeField] private Image imageAvatar;

    private FacebookTableViewHandler owner;
    private Dictionary<string, object> facebookPlayer;
    private string fbPlayerId;
    private string fbName;
    private FacebookPlayerData fbPlayerData;
    
    public void SetData(FacebookTableViewHandler owner, Dictionary<string, object> facebookPlayer)
    {
        this.owner = owner;
        this.facebookPlayer = facebookPlayer;
        
        // Both keys must exist or the dictionary indexer throws; a non-string value becomes null
        // through as.
        fbName = facebookPlayer["first_name"] as string;
        fbPlayerId = facebookPlayer["id"] as string;
        
        UpdateVisuals();
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        labelName.text = fbName;
        
        if (owner.FriendImages.ContainsKey(fbPlayerId))
        {
            var texture = owner.FriendImages[fbPlayerId];
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            imageAvatar.sprite = Sprite.Create(owner.FriendImages[fbPlayerId], rect, Vector2.zero);
            fbPlayerData = new FacebookPlayerData(fbName, fbPlayerId, texture);
        }
        else
        {
            // Stays null until the avatar is available, so a click before then passes null to
            // OnCellClickedStart.
            fbPlayerData = null;
            string url = DeserializePictureURL(facebookPlayer);
            // The id is captured so the download callback can tell whether this recycled view
            // still shows the same friend; the texture is cached either way but applied only when
            // the ids still match.
            string id = fbPlayerId;
            StartCoroutine(FBAPIUtil.LoadImgEnumerator(url, (tex) => {
                owner.FriendImages[id] = tex;
                if (id != fbPlayerId)
                    return;
                
                Rect rect = new Rect(0, 0, tex.width, tex.height);
                imageAvatar.sprite = Sprite.Create(tex, rect, Vector2.zero);
                
                fbPlayerData = new FacebookPlayerData(fbName, fbPlayerId, tex);
            }));
        }
    }
    /// <summary>
    /// Reads picture.data.url from the nested friend dictionary; returns null when there is no
    /// picture key, and the casts throw if the nested shape differs.
    /// </summary>
    public static string DeserializePictureURL(Dictionary<string, object> user)
    {
        object picture;
        if (user.TryGetValue("picture", out picture))
        {
            var pictureData = (Dictionary<string, object>)((Dictionary<string, object>)picture)["data"];
            return (string)(pictureData["url"]);
        }
        return null;
    }

    public void OnClickedStart()
    {
        owner.OnCellClickedStart(fbPlayerData);
    }
}
