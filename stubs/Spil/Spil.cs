// Stand-in for the Spil Games SDK (SpilGames.Unity.Spil): plain ads that are always available and end as watched; analytics logged.
using System;
using System.Collections.Generic;
using System.Text;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;

namespace SpilGames.Unity
{
    /// <summary>
    /// The SDK's scene component. Awake makes it the Instance and keeps its object, as a root,
    /// across scene loads.
    /// Ad answers come on later frames, as from a native SDK, one event a frame from Update (so they
    /// arrive while Time.timeScale is 0 too): a request answers OnAdAvailable; a play raises
    /// OnAdStarted and then OnAdFinished with reason "close" (watched to the end).
    /// Events and wallet changes are written to the log. The user id is the environment variable
    /// SPIL_STANDIN_USER_ID, or "local-spil-user".
    /// </summary>
    public class Spil : MonoBehaviour
    {
        public static Spil Instance { get; private set; }

        public event Action<enumAdType> OnAdAvailable;

        public event Action<enumAdType> OnAdNotAvailable;

        public event Action OnAdStarted;

        public event Action<SpilAdFinishedResponse> OnAdFinished;

        private readonly Queue<Action> pendingAdEvents = new Queue<Action>();

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            // The SDK object is a root of its own, kept across scene loads.
            if (transform.parent != null)
            {
                transform.SetParent(null);
            }
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            if (pendingAdEvents.Count > 0)
            {
                pendingAdEvents.Dequeue()();
            }
        }

        public void Initialize()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            Debug.Log("Spil SDK (stand-in) initialized, user id " + GetSpilUserId());
        }

        public string GetSpilUserId()
        {
            string id = Environment.GetEnvironmentVariable("SPIL_STANDIN_USER_ID");
            return string.IsNullOrEmpty(id) ? "local-spil-user" : id;
        }

        #region Ads

        /// <summary>
        /// OnAdNotAvailable is never raised in this stub, since every request answers available,
        /// while the real SDK reports an unfilled request as not available.
        /// </summary>
        public void RequestRewardVideo()
        {
            pendingAdEvents.Enqueue(() => RaiseAdAvailable(enumAdType.RewardVideo));
        }

        public void RequestMoreApps()
        {
            pendingAdEvents.Enqueue(() => RaiseAdAvailable(enumAdType.MoreApps));
        }

        public void PlayVideo()
        {
            PlayAd("rewardVideo");
        }

        public void PlayMoreApps()
        {
            PlayAd("moreApps");
        }

        private void PlayAd(string type)
        {
            Debug.Log("Spil ad (stand-in) playing: " + type);
            pendingAdEvents.Enqueue(() =>
            {
                if (OnAdStarted != null)
                {
                    OnAdStarted();
                }
            });
            pendingAdEvents.Enqueue(() =>
            {
                if (OnAdFinished != null)
                {
                    OnAdFinished(new SpilAdFinishedResponse { type = type, reason = "close" });
                }
            });
        }

        private void RaiseAdAvailable(enumAdType adType)
        {
            if (OnAdAvailable != null)
            {
                OnAdAvailable(adType);
            }
        }

        #endregion

        #region Tracking

        public void TrackMilestoneAchievedEvent(string name)
        {
            LogEvent("milestoneAchieved", "name=" + name);
        }

        public void TrackIAPPurchasedEvent(string skuId, string transactionId, string purchaseToken)
        {
            LogEvent("iapPurchased", "skuId=" + skuId + ", transactionId=" + transactionId + ", purchaseToken=" + purchaseToken);
        }

        public void TrackIAPRestoredEvent(string skuId, string originalTransactionId, string originalPurchaseDate)
        {
            LogEvent("iapRestored", "skuId=" + skuId + ", originalTransactionId=" + originalTransactionId + ", originalPurchaseDate=" + originalPurchaseDate);
        }

        public void TrackIAPFailedEvent(string error, string skuId)
        {
            LogEvent("iapFailed", "error=" + error + ", skuId=" + skuId);
        }

        public void TrackPlayerDiesEvent(string levelName)
        {
            LogEvent("playerDies", "level=" + levelName);
        }

        public void SendCustomEvent(string eventName)
        {
            LogEvent(eventName, string.Empty);
        }

        public void SendCustomEvent(string eventName, Dictionary<string, object> eventParams)
        {
            StringBuilder text = new StringBuilder();
            if (eventParams != null)
            {
                foreach (KeyValuePair<string, object> pair in eventParams)
                {
                    if (text.Length > 0)
                    {
                        text.Append(", ");
                    }
                    text.Append(pair.Key).Append('=').Append(pair.Value);
                }
            }
            LogEvent(eventName, text.ToString());
        }

        public void TrackWalletInventoryEvent(string reason, string location, List<TrackingCurrency> currencyList, List<TrackingItem> itemsList, string reasonDetails, string transactionId)
        {
            StringBuilder text = new StringBuilder("reason=" + reason + ", location=" + location);
            if (currencyList != null)
            {
                foreach (TrackingCurrency currency in currencyList)
                {
                    text.Append(", currency ").Append(currency.name).Append(' ').Append(currency.currentBalance).Append(" (").Append(currency.delta).Append(')');
                }
            }
            if (itemsList != null)
            {
                foreach (TrackingItem item in itemsList)
                {
                    text.Append(", item ").Append(item.name).Append(' ').Append(item.amount).Append(" (").Append(item.delta).Append(')');
                }
            }
            LogEvent("walletInventory", text.ToString());
        }

        private static void LogEvent(string name, string parameters)
        {
            Debug.Log("Spil event: " + name + (string.IsNullOrEmpty(parameters) ? string.Empty : " {" + parameters + "}"));
        }

        #endregion
    }
}
