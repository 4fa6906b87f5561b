using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Server.Requests;
using Assets.Scripts.Server.Responses;
using Pribelor.Event.WebRequest.Response;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
    /// <summary>
    /// The player's asynchronous matches: two players take turns racing the same endless tracks
    /// against the other's recorded race.
    /// - None: a multiplayer race without a match records a new match that waits for a random player.
    /// - FindingRandom: the server is asked for a match that waits for a player; when one is found
    ///   its recording is downloaded and the state becomes PlayingMatch, else None.
    /// - PlayingMatch: the race is run against the opponent's recording (ghost, same tracks); the
    ///   distance decides the round (RegisterNewDistance).
    /// - RecordingExistingMatch: after PlayingMatch the player records a race for the opponent.
    /// - CreatingNewFacebookMatch: a new match against a chosen friend records the first race.
    /// The match info and the recording go to the server on UploadData (results screen).
    /// Loading the main menu ends the match flow.
    /// </summary>
    public class MultiplayerController : Singleton<MultiplayerController>
    {
        public const string NoMatchFoundError = "no_match_found";

        public MultiplayerStateType MultiplayerState { get; private set; }
        public MatchLobbyInfoObj CurrentMatch { get; private set; }
        public List<MatchLobbyInfoObj> Matches { get; private set; }

        // The opponent's recorded race while PlayingMatch.
        private MatchDataObject opponentMatchData;
        // The own recorded race, sent on UploadData.
        private MatchDataObject recordedMatchData;

        private PlayerData PlayerData { get { return GameController.PlayerData; } }

        /// <summary>
        /// True in a multiplayer race that records a race for the other player instead of racing one.
        /// </summary>
        public bool IsRecordingAMatch
        {
            get
            {
                return Singleton<GameController>.Instance.GameMode == GameMode.Multiplayer
                    && MultiplayerState != MultiplayerStateType.PlayingMatch;
            }
        }

        public string OwnPlayerId
        {
            get
            {
                return SpilGames.Unity.Spil.Instance != null ? SpilGames.Unity.Spil.Instance.GetSpilUserId() : string.Empty;
            }
        }

        void Awake()
        {
            Matches = new List<MatchLobbyInfoObj>();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public override void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            base.OnDestroy();
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "MainMenu")
            {
                ResetMatch();
            }
        }

        public void ResetMatch()
        {
            MultiplayerState = MultiplayerStateType.None;
            CurrentMatch = null;
            opponentMatchData = null;
            recordedMatchData = null;
        }

        #region Race hooks

        /// <summary>
        /// Start of a multiplayer race: against a recorded race, the ghost gets the recording and
        /// the tracks are those the recording was made on.
        /// </summary>
        public void InitializeMultiplayerMode()
        {
            if (CurrentMatch != null)
            {
                UpdateOwnSelection(CurrentMatch.GetOwnPlayer());
            }

            if (MultiplayerState != MultiplayerStateType.PlayingMatch || opponentMatchData == null)
            {
                return;
            }

            SingleSceneSingleton<LevelManager>.Instance.InsertGhostData(opponentMatchData.GetRecordingBytes());

            if (opponentMatchData.TrackNames != null && opponentMatchData.TrackNames.Length > 0)
            {
                Singleton<GameController>.Instance.SetEndlessTrackData(opponentMatchData.TrackNames);
            }
            if (opponentMatchData.EndlessPool != null && opponentMatchData.EndlessPool.Length > 0)
            {
                TrackManager.InsertEndlessPoolOrder(opponentMatchData.EndlessPool);
            }
        }

        /// <summary>
        /// A race recorded for a new match: a match waiting for a random player (None) or the
        /// match against the chosen friend (CreatingNewFacebookMatch).
        /// </summary>
        public void RegisterMatchDataForNewMatch(MatchDataObject matchData, float distance)
        {
            if (MultiplayerState != MultiplayerStateType.CreatingNewFacebookMatch || CurrentMatch == null)
            {
                CurrentMatch = new MatchLobbyInfoObj();
                CurrentMatch.SearchingForPlayer = true;
                CurrentMatch.Players.Add(CreateOwnPlayer());
            }

            MatchPlayerObject own = CurrentMatch.GetOwnPlayer();
            own.Distance = distance;
            own.IsReady = true;
            recordedMatchData = matchData;

            SpilEvents.TrackMultiplayerFinishedCreate(distance);
        }

        /// <summary>
        /// The race recorded for the opponent after racing their recording.
        /// </summary>
        public void CreateNewRecordingForCurrentMatch(MatchDataObject matchData, float distance)
        {
            if (CurrentMatch == null)
            {
                Debug.LogError("MultiplayerController: no current match to record for");
                return;
            }

            MatchPlayerObject own = CurrentMatch.GetOwnPlayer();
            own.Distance = distance;
            own.IsReady = true;
            // The opponent's recording has been raced; the next turn is theirs.
            MatchPlayerObject other = CurrentMatch.GetOtherPlayer(own);
            if (other != null)
            {
                other.IsReady = false;
            }
            recordedMatchData = matchData;

            SpilEvents.TrackMultiplayerFinishedCreate(distance);
        }

        /// <summary>
        /// The distance of a race against the opponent's recording decides the round. A previous
        /// distance of this round (a retry; -1 if none) takes its counted result back first.
        /// </summary>
        public void RegisterNewDistance(float distance, float previousDistance)
        {
            if (CurrentMatch == null)
            {
                return;
            }

            MatchPlayerObject own = CurrentMatch.GetOwnPlayer();
            MatchPlayerObject other = CurrentMatch.GetOtherPlayer(own);
            if (own == null || other == null)
            {
                return;
            }

            if (previousDistance >= 0f)
            {
                CountRound(own, other, previousDistance > other.Distance, -1);
            }

            bool hasWon = distance > other.Distance;
            CountRound(own, other, hasWon, 1);
            own.Distance = distance;

            SpilEvents.TrackMultiplayerFinishedPlay(hasWon, distance);
        }

        private static void CountRound(MatchPlayerObject own, MatchPlayerObject other, bool ownWon, int amount)
        {
            if (ownWon)
            {
                own.Wins += amount;
                other.Losses += amount;
            }
            else
            {
                own.Losses += amount;
                other.Wins += amount;
            }
        }

        /// <summary>
        /// After racing the opponent's recording: the next race records one for them.
        /// </summary>
        public void PrepareToRecordExistingMatch()
        {
            MultiplayerState = MultiplayerStateType.RecordingExistingMatch;
            opponentMatchData = null;
        }

        /// <summary>
        /// Sends the current match and the recorded race, if any, to the server. Once a recorded
        /// race is sent the match flow is over.
        /// </summary>
        public void UploadData()
        {
            if (CurrentMatch == null)
            {
                return;
            }

            MatchInfoUploadOrUpdateRequest info = CurrentMatch.ToUploadRequest(Application.version);
            string data = recordedMatchData != null ? recordedMatchData.ToJson() : null;
            StartCoroutine(UploadRoutine(info, data));

            if (MultiplayerState != MultiplayerStateType.PlayingMatch)
            {
                ResetMatch();
            }
        }

        IEnumerator UploadRoutine(MatchInfoUploadOrUpdateRequest info, string data)
        {
            WebRequest<MatchViewResponse> request = new WebRequest<MatchViewResponse>("match/upload", HttpRequestMethod.POST, info);
            while (!request.IsDone())
            {
                yield return null;
            }

            WebResponse<MatchViewResponse> response = request.GetResponse();
            if (!string.IsNullOrEmpty(response.Error) || response.content == null)
            {
                Debug.LogError("MultiplayerController: match upload failed: " + response.Error);
                yield break;
            }

            string matchId = response.content.MatchId;
            if (CurrentMatch != null && string.IsNullOrEmpty(CurrentMatch.MatchId))
            {
                CurrentMatch.MatchId = matchId;
            }

            if (data == null)
            {
                yield break;
            }

            UploadMatchDataRequest dataRequest = new UploadMatchDataRequest { Data = data, MatchId = matchId };
            WebRequest<BoolResponse> uploadRequest = new WebRequest<BoolResponse>("match/uploaddata", HttpRequestMethod.POST, dataRequest);
            while (!uploadRequest.IsDone())
            {
                yield return null;
            }

            WebResponse<BoolResponse> uploadResponse = uploadRequest.GetResponse();
            if (!string.IsNullOrEmpty(uploadResponse.Error))
            {
                Debug.LogError("MultiplayerController: match data upload failed: " + uploadResponse.Error);
            }
        }

        #endregion

        #region Lobby

        /// <summary>
        /// The matches the player is in; callback(error), null on success.
        /// </summary>
        public void ListMatches(Action<string> callback)
        {
            StartCoroutine(ListMatchesRoutine(callback));
        }

        IEnumerator ListMatchesRoutine(Action<string> callback)
        {
            ListMatchesRequest reqData = new ListMatchesRequest { PlayerId = OwnPlayerId, FacebookId = GetOwnFacebookId(), AppVersion = Application.version };
            WebRequest<MatchesViewResponse> request = new WebRequest<MatchesViewResponse>("match/list", HttpRequestMethod.POST, reqData);
            while (!request.IsDone())
            {
                yield return null;
            }

            WebResponse<MatchesViewResponse> response = request.GetResponse();
            if (!string.IsNullOrEmpty(response.Error) || response.content == null)
            {
                if (callback != null)
                {
                    callback(string.IsNullOrEmpty(response.Error) ? "error_generic" : response.Error);
                }
                yield break;
            }

            Matches = new List<MatchLobbyInfoObj>();
            if (response.content.Views != null)
            {
                for (int i = 0; i < response.content.Views.Count; i++)
                {
                    Matches.Add(new MatchLobbyInfoObj(response.content.Views[i]));
                }
            }

            if (callback != null)
            {
                callback(null);
            }
        }

        /// <summary>
        /// A new match: joins a match that waits for a player (PlayingMatch against its recording),
        /// or, when none is found, a new match is to be recorded (None). callback(error), null when
        /// the race can start.
        /// </summary>
        public void FindRandomMatch(Action<string> callback)
        {
            ResetMatch();
            MultiplayerState = MultiplayerStateType.FindingRandom;
            StartCoroutine(FindRandomMatchRoutine(callback));
        }

        IEnumerator FindRandomMatchRoutine(Action<string> callback)
        {
            FindMatchRequest reqData = new FindMatchRequest { AppVersion = Application.version };
            reqData.ExcludingPlayerIds.Add(OwnPlayerId);
            for (int i = 0; i < Matches.Count; i++)
            {
                MatchPlayerObject other = Matches[i].GetOtherPlayer(null);
                if (other != null && !string.IsNullOrEmpty(other.Id))
                {
                    reqData.ExcludingPlayerIds.Add(other.Id);
                }
            }

            WebRequest<MatchViewResponse> request = new WebRequest<MatchViewResponse>("match/find", HttpRequestMethod.POST, reqData);
            while (!request.IsDone())
            {
                yield return null;
            }

            WebResponse<MatchViewResponse> response = request.GetResponse();
            if (response.Error == NoMatchFoundError)
            {
                // Nobody is waiting: the race records a new match for a random player.
                MultiplayerState = MultiplayerStateType.None;
                callback(null);
                yield break;
            }
            if (!string.IsNullOrEmpty(response.Error) || response.content == null)
            {
                MultiplayerState = MultiplayerStateType.None;
                callback(string.IsNullOrEmpty(response.Error) ? "error_generic" : response.Error);
                yield break;
            }

            MatchLobbyInfoObj match = new MatchLobbyInfoObj(response.content);

            MatchDataObject matchData = null;
            yield return StartCoroutine(DownloadMatchDataRoutine(match.MatchId, result => matchData = result));
            if (matchData == null)
            {
                // The match's race is not there (yet): the race records a new match instead.
                MultiplayerState = MultiplayerStateType.None;
                callback(null);
                yield break;
            }

            match.Players.Add(CreateOwnPlayer());
            match.SearchingForPlayer = false;

            // Join the match at once so that no other player finds it.
            WebRequest<MatchViewResponse> joinRequest = new WebRequest<MatchViewResponse>("match/upload", HttpRequestMethod.POST, match.ToUploadRequest(Application.version));
            while (!joinRequest.IsDone())
            {
                yield return null;
            }

            WebResponse<MatchViewResponse> joinResponse = joinRequest.GetResponse();
            if (!string.IsNullOrEmpty(joinResponse.Error))
            {
                MultiplayerState = MultiplayerStateType.None;
                callback(joinResponse.Error);
                yield break;
            }

            StartPlayingMatch(match, matchData);
            callback(null);
        }

        /// <summary>
        /// Races the opponent's recorded race of a match of the list (its IsOwnTurn).
        /// callback(error), null when the race can start.
        /// </summary>
        public void PlayExistingMatch(MatchLobbyInfoObj match, Action<string> callback)
        {
            ResetMatch();
            StartCoroutine(PlayExistingMatchRoutine(match, callback));
        }

        IEnumerator PlayExistingMatchRoutine(MatchLobbyInfoObj match, Action<string> callback)
        {
            string error = null;
            MatchDataObject matchData = null;
            yield return StartCoroutine(DownloadMatchDataRoutine(match.MatchId, result => matchData = result, downloadError => error = downloadError));
            if (matchData == null)
            {
                callback(error ?? "error_generic");
                yield break;
            }

            StartPlayingMatch(match, matchData);
            callback(null);
        }

        private void StartPlayingMatch(MatchLobbyInfoObj match, MatchDataObject matchData)
        {
            CurrentMatch = match;
            opponentMatchData = matchData;
            MultiplayerState = MultiplayerStateType.PlayingMatch;
        }

        /// <summary>
        /// The recorded race of a match; onData(null) when there is none, onError(error) as well.
        /// </summary>
        IEnumerator DownloadMatchDataRoutine(string matchId, Action<MatchDataObject> onData, Action<string> onError = null)
        {
            StringRequest reqData = new StringRequest { data = matchId };
            WebRequest<StringResponse> request = new WebRequest<StringResponse>("match/download", HttpRequestMethod.GET, reqData);
            while (!request.IsDone())
            {
                yield return null;
            }

            WebResponse<StringResponse> response = request.GetResponse();
            MatchDataObject matchData = null;
            if (string.IsNullOrEmpty(response.Error) && response.content != null)
            {
                matchData = MatchDataObject.FromJson(response.content.data);
            }

            if (matchData == null && onError != null)
            {
                onError(string.IsNullOrEmpty(response.Error) ? "error_generic" : response.Error);
            }
            onData(matchData);
        }

        #endregion

        private MatchPlayerObject CreateOwnPlayer()
        {
            MatchPlayerObject own = new MatchPlayerObject();
            own.Id = OwnPlayerId;
            own.FacebookId = GetOwnFacebookId();
            own.PlayerName = "Player";
            if (!string.IsNullOrEmpty(own.FacebookId))
            {
                own.PlayerName = SocialNetworkWrapper.Instance.GetNameFromNetwork(TSSocialNetwork.Facebook);
                own.ProfilePicture = SocialNetworkWrapper.Instance.GetProfilePictureFromNetwork(TSSocialNetwork.Facebook);
            }
            UpdateOwnSelection(own);
            return own;
        }

        private void UpdateOwnSelection(MatchPlayerObject own)
        {
            if (own == null || PlayerData == null)
            {
                return;
            }
            own.CharId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            own.RideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }

        private string GetOwnFacebookId()
        {
            if (!SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
            {
                return string.Empty;
            }
            return SocialNetworkWrapper.Instance.GetIdentifierFromNetwork(TSSocialNetwork.Facebook);
        }
    }
}
