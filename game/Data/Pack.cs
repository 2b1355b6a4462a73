namespace Data
{
    /// <summary>
    /// A pack of levels with its clear reward.
    /// </summary>
    public class Pack : Recordable<Pack.Record>
    {
        public class Record
        {
            public bool isClearPack;
            public bool isClearAnimation;
        }

        public string name;
        public int index;
        public string desc;
        public int reward;
        public Level[] levels;
    }
}
