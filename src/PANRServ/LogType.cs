namespace PANRServ
{
    /// <summary>
    /// Levels given to UpdateStatusLine. A lower value is more important; the log level filter
    /// shows a line when its level is at or below the selected index.
    /// </summary>
    public static class LogType
    {
        public const int Critical = 0;
        public const int Error = 1;
        public const int Info = 2;
        public const int Pending = 3;
        public const int Debug = 4;
    }
}
