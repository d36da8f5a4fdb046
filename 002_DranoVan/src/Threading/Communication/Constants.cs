namespace DranoVan
{
    /// <summary>
    /// The pipe of the message server that the programs share.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Pipe name of the message server; a server with an id listens on "PipeName_id".
        /// </summary>
        public const string PipeName = "DranoVan.MessageServer";

        /// <summary>
        /// Server instances on the pipe, so the number of programs connected at one time.
        /// </summary>
        public const int NumThreads = 10;
    }
}
