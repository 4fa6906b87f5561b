/*
 * Shows a rate-the-app prompt with a promo image, or, where the native review dialog is supported,
 * requests that dialog and closes at once. In prompt mode, Awake sets the platform-specific
 * objects. The promo texture is loaded when the view appears and released when it disappears or is
 * destroyed. The play button records that the user rated and saves before it opens the rating
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed class RateAppPromoViewController : TSViewController 
{
    [SerializeField] GameObject[] androidOnlyObjects = null;
    [SerializeField] GameObject[] iosOnlyObjects = null;

    [SerializeField] private RawImage imageRateAppPromo = null;
    Texture2D loadedImage = null;

    
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }


    bool iosSupportsNewRatingApp;

    void Awake(){
        // With these fixed flags, Android-only objects are always shown and iOS-only ones hidden.
        bool androidFlag = true;
        bool iosFlag = false;

        iosSupportsNewRatingApp = RateAppView.IsNewRatingSupported();
        // The native path skips all setup, and the later lifecycle methods check the same flag.
        if(iosSupportsNewRatingApp) return;

        if (androidOnlyObjects != null)
        {
            foreach (GameObject androidObj in androidOnlyObjects)
            {
			    if (androidObj != null)
			    {
	                androidObj.SetActive(androidFlag);
			    }
            }
        }
                
        if (iosOnlyObjects != null)
        {
            foreach (GameObject iosObj in iosOnlyObjects)
            {
			    if (iosObj != null)
			    {
	                iosObj.SetActive(iosFlag);
			    }
            }
        }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        if(iosSupportsNewRatingApp) return;

        if(loadedImage == null)
        {
            LoadImage();
        }
        
    }
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        if(iosSupportsNewRatingApp)
        {
            // The view requests the native dialog and then closes itself.
            NativeReviewRequest.RequestReview();
            Back();
        }
    }
    public override void ViewDidDisappear(bool animated)
    {
        if(iosSupportsNewRatingApp) return;
        if(loadedImage != null)
        {
            UnloadImage();
        }
        base.ViewDidDisappear(animated);
    }
    void OnDestroy()
    {
        if (loadedImage != null)
        {
            UnloadImage();
        }
    }
    private void LoadImage()
    {
        // Releases any earlier texture first, so only one copy is held.
        UnloadImage();
		Singleton<ResourceLoader>.Instance.Load("GUI/rate_app_image", OnImageLoaded);
    }
    private void OnImageLoaded(UnityEngine.Object loadedObj)
    {
        if (loadedObj != null)
        {
            // The as cast gives null for anything that is not a Texture2D, which leaves the image
            // empty.
            this.loadedImage = loadedObj as Texture2D;
            imageRateAppPromo.texture = this.loadedImage;
        }
    }
    private void UnloadImage()
    {
        if(loadedImage != null)
        {
            Resources.UnloadAsset(loadedImage);
            loadedImage = null;
			Singleton<ResourceLoader>.Instance.Unload("GUI/rate_app_image", false);
        }
    }

    public void OnPlayClicked()
    {
        // Ignored during a navigation transition, so repeated taps do not pop twice.
        if(NavigationController == null || NavigationController.IsInTransition)
            return;

        Back();
        // The flag is saved before the rating page opens, so it persists if the app is left at
        // that point.
        PlayerData.DidUserRateApp = true;
        Singleton<GameController>.Instance.SavePlayerData();
        RateAppView.OpenRateAppView();
    }
    public void OnNoThanksClicked()
    {
        if(NavigationController == null || NavigationController.IsInTransition)
            return;

        Back();
    }
}
