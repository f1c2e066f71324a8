namespace PP
{
    /// <summary>
    /// Receives the result of a passport or pay-centre request.
    /// </summary>
    public delegate void PassportCallback(CallbackData data);
}
