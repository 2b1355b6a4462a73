namespace Data
{
    /// <summary>
    /// The game's data file: the player's game data, the packs and the bundles.
    /// </summary>
    public class Root
    {
        public GameData gameData;
        public Pack[] packs;
        public PackBundle packBundle;

        /// <summary>
        /// The data set in use: "", "A" or "B".
        /// </summary>
        public static string GetPostfix()
        {
            return DataContainer<Root>.GetPostfix();
        }
    }
}
