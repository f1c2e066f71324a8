namespace UI
{
    /// <summary>
    /// Names for the exchange store's shelf states. normal, willOff, off and coming are the server's
    /// shelf Status values (1 selling, 2 leaving soon, 3 gone, 4 coming soon); willOn is the filter
    /// slot of the coming shelves, so willOn, normal, willOff and off index the store screen's four
    /// state filter flags.
    /// </summary>
    public static class ExchangeStore
    {
        public enum State
        {
            willOn = 0,
            normal = 1,
            willOff = 2,
            off = 3,
            coming = 4
        }
    }
}
