namespace KlothoTracker.Utility
{
    /// <summary>
    /// A single shared last-error slot. GetMessage clears it, so each message can be read only
    /// once.
    /// </summary>
    public static class KlothoTrackerError
    {
        private static string _message;

        public static void SetMessage(string message)
        {
            _message = message;
        }

        public static string GetMessage()
        {
            string message = _message;
            _message = "";
            return message;
        }
    }
}
