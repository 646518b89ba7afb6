namespace Common.Iperl
{
    /// <summary>
    /// Opto telegram flags to describe communication or state
    /// between UID device and external microcontroller.
    /// </summary>
    public enum OptoTelegramFlags : byte
    {
        /// <summary>
        /// Transfer is ok.
        /// Start or continue UID measurement.
        /// </summary>
        OK = 0,
        /// <summary>
        /// Transfer is ok.
        /// Start UID measurement.
        /// </summary>
        OK_TestStart = 1,
        /// <summary>
        /// Transfer is ok.
        /// End UID measurement(s).
        /// </summary>
        OK_TestEnd = 2,

        /// <summary>
        /// Serial command or telegram is not valid.
        /// </summary>
        InvalidTelegram = 3,
        /// <summary>
        /// Synchronous transfer between UID device and external microcontroller is not possible.
        /// </summary>
        SyncError = 4
    }
}
