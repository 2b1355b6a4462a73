namespace Data
{
    /// <summary>
    /// The bundles of packs: bundle i holds the next bundlecount[i] packs.
    /// </summary>
    public class PackBundle : Recordable<PackBundle.Record>
    {
        public class Record
        {
            public int lastClearBundle = -1;
        }

        public string[] bundlenames;
        public string[] bundledesc;
        public int[] bundlecount;
    }
}
