// Stands for Steamworks.NET's SteamAPI, SteamUser, SteamFriends and SteamUserStats (sign-in and leaderboards), backed by a signed-in user name and a local leaderboard file; SteamHost is the host's side.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    // Host side (tests and the example): who is signed in, the overlay, boards with a chosen sort.
    public static class SteamHost
    {
        private static bool _userSet;
        private static string _user;

        // The signed-in user's persona name; null or empty means nobody is signed in (Steam is off).
        // Until set here, the STEAM_USER environment variable decides.
        public static string User
        {
            get
            {
                if (_userSet)
                {
                    return _user;
                }
                return Environment.GetEnvironmentVariable("STEAM_USER");
            }
            set
            {
                _userSet = true;
                _user = value;
            }
        }

        // Raises GameOverlayActivated_t on the next SteamAPI.RunCallbacks.
        public static void SetOverlayActive(bool active)
        {
            GameOverlayActivated_t callback = new GameOverlayActivated_t();
            callback.m_bActive = (byte)(active ? 1 : 0);
            CallbackDispatcher.Post(callback);
        }

        // Makes a board (or changes its sort) before the game finds it; FindLeaderboard makes Descending ones.
        public static void CreateLeaderboard(string name, ELeaderboardSortMethod sortMethod)
        {
            LeaderboardStore.FindOrCreate(name).SortMethod = sortMethod;
            LeaderboardStore.Save();
        }

        // Another player's entry on a board (made when missing), as if they had uploaded it.
        public static void SetEntry(string board, string user, int score, params int[] details)
        {
            LeaderboardStore.Board found = LeaderboardStore.FindOrCreate(board);
            ulong id = IdOf(user).m_SteamID;
            LeaderboardStore.Entry entry = found.Find(id);
            if (entry == null)
            {
                entry = new LeaderboardStore.Entry();
                entry.SteamId = id;
                found.Entries.Add(entry);
            }
            entry.Name = user;
            entry.Score = score;
            entry.Details = (int[])details.Clone();
            LeaderboardStore.Save();
        }

        // What a board holds for a user; false when the board or the entry does not exist.
        public static bool GetEntry(string board, string user, out int score, out int[] details)
        {
            score = 0;
            details = null;
            LeaderboardStore.Board found = LeaderboardStore.Get(LeaderboardStore.HandleOf(board));
            LeaderboardStore.Entry entry = found == null ? null : found.Find(IdOf(user).m_SteamID);
            if (entry == null)
            {
                return false;
            }
            score = entry.Score;
            details = (int[])entry.Details.Clone();
            return true;
        }

        // Back to the environment setting, with no pending results and no listeners.
        public static void Reset()
        {
            _userSet = false;
            _user = null;
            SteamAPI.Shutdown();
            CallbackDispatcher.Clear();
            LeaderboardStore.ForgetDownloads();
        }

        // Stable id for a persona name (individual account range).
        internal static CSteamID IdOf(string name)
        {
            uint hash = 2166136261;
            for (int i = 0; i < name.Length; i++)
            {
                hash = (hash ^ name[i]) * 16777619;
            }
            return new CSteamID(76561197960265728UL + hash);
        }

        internal static bool SignedIn
        {
            get
            {
                return SteamAPI.IsInitialized && !string.IsNullOrEmpty(User);
            }
        }
    }

    public static class SteamAPI
    {
        private static bool _initialized;

        internal static bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }

        // Succeeds only when a user is signed in. No licence or ownership check is made.
        public static bool Init()
        {
            _initialized = !string.IsNullOrEmpty(SteamHost.User);
            return _initialized;
        }

        public static void Shutdown()
        {
            _initialized = false;
        }

        public static void RunCallbacks()
        {
            if (_initialized)
            {
                CallbackDispatcher.Run();
            }
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            if (!SteamHost.SignedIn)
            {
                return new CSteamID(0);
            }
            return SteamHost.IdOf(SteamHost.User);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            if (!SteamHost.SignedIn)
            {
                return string.Empty;
            }
            return SteamHost.User;
        }

        // Names are known for the signed-in user and for everyone with a leaderboard entry.
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (SteamHost.SignedIn && SteamHost.IdOf(SteamHost.User) == steamIDFriend)
            {
                return SteamHost.User;
            }
            string name = LeaderboardStore.NameOf(steamIDFriend.m_SteamID);
            if (name == null)
            {
                return "[unknown]";
            }
            return name;
        }
    }

    public static class SteamUserStats
    {
        private const int MaxDetails = 64;

        // Finds the board by name, making it (sorted descending) when it does not exist yet.
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (!SteamHost.SignedIn)
            {
                return SteamAPICall_t.Invalid;
            }

            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            if (!string.IsNullOrEmpty(pchLeaderboardName) && pchLeaderboardName.Length <= 128)
            {
                LeaderboardStore.FindOrCreate(pchLeaderboardName);
                LeaderboardStore.Save();
                result.m_hSteamLeaderboard = new SteamLeaderboard_t(LeaderboardStore.HandleOf(pchLeaderboardName));
                result.m_bLeaderboardFound = 1;
            }
            return CallbackDispatcher.CompleteCall(result);
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
        {
            LeaderboardStore.Board board = LeaderboardStore.Get(hSteamLeaderboard.m_SteamLeaderboard);
            if (board == null)
            {
                return 0;
            }
            return board.Entries.Count;
        }

        // Keeps the signed-in user's entry: KeepBest changes it only for a better score (by the board's sort),
        // ForceUpdate always replaces score and details.
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            if (!SteamHost.SignedIn)
            {
                return SteamAPICall_t.Invalid;
            }

            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t();

            LeaderboardStore.Board board = LeaderboardStore.Get(hSteamLeaderboard.m_SteamLeaderboard);
            if (board != null && cScoreDetailsCount >= 0 && cScoreDetailsCount <= MaxDetails
                && (cScoreDetailsCount == 0 || (pScoreDetails != null && pScoreDetails.Length >= cScoreDetailsCount)))
            {
                ulong id = SteamHost.IdOf(SteamHost.User).m_SteamID;
                LeaderboardStore.Entry entry = board.Find(id);

                bool replace = entry == null
                    || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                    || board.IsBetter(nScore, entry.Score);
                if (entry == null)
                {
                    entry = new LeaderboardStore.Entry();
                    entry.SteamId = id;
                    board.Entries.Add(entry);
                }
                entry.Name = SteamHost.User;
                if (replace)
                {
                    entry.Score = nScore;
                    entry.Details = new int[cScoreDetailsCount];
                    if (cScoreDetailsCount > 0)
                    {
                        Array.Copy(pScoreDetails, entry.Details, cScoreDetailsCount);
                    }
                }
                LeaderboardStore.Save();
                result.m_bSuccess = 1;
            }
            return CallbackDispatcher.CompleteCall(result);
        }

        // Global: ranks nRangeStart..nRangeEnd (from 1). GlobalAroundUser: offsets from the user's rank
        // (-4, 5 = four above to five below), the window moved at the top or bottom so that as many come back
        // as asked when the board holds them (rank 1 with -2, 2 gives ranks 1 to 5); nothing when the user has
        // no entry. Clamped to the board.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            if (!SteamHost.SignedIn)
            {
                return SteamAPICall_t.Invalid;
            }

            LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t();

            List<LeaderboardStore.Entry> rows = new List<LeaderboardStore.Entry>();
            List<int> ranks = new List<int>();
            LeaderboardStore.Board board = LeaderboardStore.Get(hSteamLeaderboard.m_SteamLeaderboard);
            if (board != null)
            {
                List<LeaderboardStore.Entry> sorted = board.Sorted();
                int first = nRangeStart;
                int last = nRangeEnd;
                bool valid = true;
                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                {
                    LeaderboardStore.Entry mine = board.Find(SteamHost.IdOf(SteamHost.User).m_SteamID);
                    if (mine == null)
                    {
                        valid = false;
                    }
                    else
                    {
                        int rank = board.RankOf(mine);
                        first = rank + nRangeStart;
                        last = rank + nRangeEnd;
                        if (first < 1)
                        {
                            last += 1 - first;
                        }
                        else if (last > sorted.Count)
                        {
                            first -= last - sorted.Count;
                        }
                    }
                }
                if (valid)
                {
                    if (first < 1)
                    {
                        first = 1;
                    }
                    if (last > sorted.Count)
                    {
                        last = sorted.Count;
                    }
                    for (int rank = first; rank <= last; rank++)
                    {
                        rows.Add(sorted[rank - 1]);
                        ranks.Add(rank);
                    }
                }
            }

            result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(LeaderboardStore.KeepDownload(rows, ranks));
            result.m_cEntryCount = rows.Count;
            return CallbackDispatcher.CompleteCall(result);
        }

        // Copies entry index of a download, and up to cDetailsMax of its details into pDetails.
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            LeaderboardStore.Entry entry;
            int rank;
            if (!LeaderboardStore.GetDownloaded(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, index, out entry, out rank))
            {
                return false;
            }

            pLeaderboardEntry.m_steamIDUser = new CSteamID(entry.SteamId);
            pLeaderboardEntry.m_nGlobalRank = rank;
            pLeaderboardEntry.m_nScore = entry.Score;

            if (pDetails != null)
            {
                int count = Math.Min(Math.Min(cDetailsMax, pDetails.Length), entry.Details.Length);
                Array.Copy(entry.Details, pDetails, Math.Max(0, count));
            }
            return true;
        }
    }
}
