// Stands for Steam's leaderboard servers: boards and entries kept in a text file beside the PlayerPrefs file (UnityEngine.Host.PrefsPath + ".leaderboards").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Steamworks
{
    internal static class LeaderboardStore
    {
        public class Entry
        {
            public ulong SteamId;
            public string Name;
            public int Score;
            public int[] Details;

            public Entry Copy()
            {
                Entry copy = new Entry();
                copy.SteamId = SteamId;
                copy.Name = Name;
                copy.Score = Score;
                copy.Details = (int[])Details.Clone();
                return copy;
            }
        }

        public class Board
        {
            public string Name;
            public ELeaderboardSortMethod SortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
            // In upload order; equal scores keep it.
            public List<Entry> Entries = new List<Entry>();

            public bool IsBetter(int score, int than)
            {
                if (SortMethod == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
                {
                    return score < than;
                }
                return score > than;
            }

            public List<Entry> Sorted()
            {
                List<Entry> sorted = new List<Entry>();
                for (int i = 0; i < Entries.Count; i++)
                {
                    // Insertion after every entry that is not worse keeps ties in upload order.
                    int at = sorted.Count;
                    while (at > 0 && IsBetter(Entries[i].Score, sorted[at - 1].Score))
                    {
                        at--;
                    }
                    sorted.Insert(at, Entries[i]);
                }
                return sorted;
            }

            public Entry Find(ulong steamId)
            {
                for (int i = 0; i < Entries.Count; i++)
                {
                    if (Entries[i].SteamId == steamId)
                    {
                        return Entries[i];
                    }
                }
                return null;
            }

            // Global rank from 1.
            public int RankOf(Entry entry)
            {
                return Sorted().IndexOf(entry) + 1;
            }
        }

        private static string _loadedPath;
        private static DateTime _loadedStamp;
        private static bool _loaded;
        private static List<Board> _boards = new List<Board>();

        private static ulong _lastDownload;
        private static Dictionary<ulong, List<Entry>> _downloads = new Dictionary<ulong, List<Entry>>();
        private static Dictionary<ulong, List<int>> _downloadRanks = new Dictionary<ulong, List<int>>();

        #region Boards
        // A board handle is its place in the store, from 1.
        public static Board Get(ulong handle)
        {
            Load();
            if (handle < 1 || handle > (ulong)_boards.Count)
            {
                return null;
            }
            return _boards[(int)handle - 1];
        }

        public static ulong HandleOf(string name)
        {
            Load();
            for (int i = 0; i < _boards.Count; i++)
            {
                if (_boards[i].Name == name)
                {
                    return (ulong)(i + 1);
                }
            }
            return 0;
        }

        public static Board FindOrCreate(string name)
        {
            ulong handle = HandleOf(name);
            if (handle != 0)
            {
                return _boards[(int)handle - 1];
            }
            Board board = new Board();
            board.Name = name;
            _boards.Add(board);
            return board;
        }

        public static string NameOf(ulong steamId)
        {
            Load();
            for (int i = 0; i < _boards.Count; i++)
            {
                Entry entry = _boards[i].Find(steamId);
                if (entry != null)
                {
                    return entry.Name;
                }
            }
            return null;
        }
        #endregion

        #region Downloads
        public static ulong KeepDownload(List<Entry> rows, List<int> ranks)
        {
            List<Entry> copies = new List<Entry>();
            for (int i = 0; i < rows.Count; i++)
            {
                copies.Add(rows[i].Copy());
            }
            _lastDownload++;
            _downloads[_lastDownload] = copies;
            _downloadRanks[_lastDownload] = new List<int>(ranks);
            return _lastDownload;
        }

        public static bool GetDownloaded(ulong handle, int index, out Entry entry, out int rank)
        {
            entry = null;
            rank = 0;
            List<Entry> rows;
            if (!_downloads.TryGetValue(handle, out rows) || index < 0 || index >= rows.Count)
            {
                return false;
            }
            entry = rows[index];
            rank = _downloadRanks[handle][index];
            return true;
        }

        public static void ForgetDownloads()
        {
            _downloads.Clear();
            _downloadRanks.Clear();
        }
        #endregion

        #region File
        private static string FilePath()
        {
            string prefsPath = UnityEngine.Host.PrefsPath;
            if (string.IsNullOrEmpty(prefsPath))
            {
                return null;
            }
            return prefsPath + ".leaderboards";
        }

        private static DateTime Stamp(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return DateTime.MinValue;
            }
            return File.GetLastWriteTimeUtc(path);
        }

        // Reads the file again when the PlayerPrefs path changes (each test has its own) or the file was changed.
        private static void Load()
        {
            string path = FilePath();
            if (_loaded && path == _loadedPath && (path == null || Stamp(path) == _loadedStamp))
            {
                return;
            }
            _loaded = true;
            _loadedPath = path;
            _loadedStamp = Stamp(path);
            _boards = new List<Board>();
            if (path == null || !File.Exists(path))
            {
                return;
            }

            Board current = null;
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split('\t');
                if (fields[0] == "board" && fields.Length >= 3)
                {
                    current = new Board();
                    current.Name = Uri.UnescapeDataString(fields[1]);
                    current.SortMethod = (ELeaderboardSortMethod)int.Parse(fields[2], CultureInfo.InvariantCulture);
                    _boards.Add(current);
                }
                else if (fields[0] == "entry" && fields.Length >= 5 && current != null)
                {
                    Entry entry = new Entry();
                    entry.SteamId = ulong.Parse(fields[1], CultureInfo.InvariantCulture);
                    entry.Name = Uri.UnescapeDataString(fields[2]);
                    entry.Score = int.Parse(fields[3], CultureInfo.InvariantCulture);
                    string[] details = fields[4].Length == 0 ? new string[0] : fields[4].Split(',');
                    entry.Details = new int[details.Length];
                    for (int j = 0; j < details.Length; j++)
                    {
                        entry.Details[j] = int.Parse(details[j], CultureInfo.InvariantCulture);
                    }
                    current.Entries.Add(entry);
                }
            }
        }

        public static void Save()
        {
            Load();
            string path = FilePath();
            if (path == null)
            {
                return;
            }

            StringBuilder text = new StringBuilder();
            for (int i = 0; i < _boards.Count; i++)
            {
                Board board = _boards[i];
                text.Append("board\t").Append(Uri.EscapeDataString(board.Name)).Append('\t')
                    .Append(((int)board.SortMethod).ToString(CultureInfo.InvariantCulture)).Append('\n');
                for (int j = 0; j < board.Entries.Count; j++)
                {
                    Entry entry = board.Entries[j];
                    text.Append("entry\t").Append(entry.SteamId.ToString(CultureInfo.InvariantCulture)).Append('\t')
                        .Append(Uri.EscapeDataString(entry.Name ?? string.Empty)).Append('\t')
                        .Append(entry.Score.ToString(CultureInfo.InvariantCulture)).Append('\t');
                    for (int k = 0; k < entry.Details.Length; k++)
                    {
                        if (k > 0)
                        {
                            text.Append(',');
                        }
                        text.Append(entry.Details[k].ToString(CultureInfo.InvariantCulture));
                    }
                    text.Append('\n');
                }
            }

            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, text.ToString());
            _loadedStamp = Stamp(path);
        }
        #endregion
    }
}
