namespace Data
{
    /// <summary>
    /// One level: a width by height board, its words with their tile indices ("answers", '/'
    /// between words and ',' between tiles), the wheel's letters, and the optional bonus and
    /// visible words.
    /// </summary>
    public class Level : Recordable<Level.Record>
    {
        public class Record
        {
            public bool isClear;
            public System.Collections.Generic.List<string> extraWords;
            public System.Collections.Generic.List<int> hintIndex;
        }

        public int width;
        public int height;
        public string answers;
        public string[] words;
        public char[] spellings;
        public bool isSpecialLevel;
        public string[] bonus;
        public string visibleanswers;
        public string[] visiblewords;
        public int packIndex;
        public int levelIndex;
    }
}
