namespace RO
{
    /// <summary>
    /// Names that some abyss screens take from here rather than from the global
    /// AbyssServiceController.
    /// </summary>
    public static class AbyssServiceController
    {
        /// <summary>
        /// State of a cargo product ("state" of CargoProductsData): 0 can be bought; 1 and 2 (bought
        /// up, uses spent) both show the product as locked.
        /// </summary>
        public enum CargoProductsState
        {
            NORMAL = 0,
            LOCK = 1,
            UNLOCK = 2
        }
    }
}
