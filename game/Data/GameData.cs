namespace Data
{
    /// <summary>
    /// The player's place in the game: DataBuilder reads only its key.
    /// </summary>
    public class GameData : Recordable<GameData.Record>
    {
        public class Record
        {
            public int currentPackIndex;
            public int currentLevelIndex;
            /// <summary>Per tile of the current level: 0 hidden, 1 shown, 2 under the butterfly.</summary>
            public int[] levelSaveData;
            public int totalCookieJarCount;
            public int cookieJarRewardCount;
        }
    }
}
