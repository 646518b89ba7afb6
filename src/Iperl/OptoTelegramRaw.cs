namespace Common.Iperl
{
    /// <summary>
    /// One raw sample of the opto telegram between UID device and external microcontroller.
    /// </summary>
    public struct OptoTelegramRaw
    {
        public OptoTelegramFlags Flags;
        public int EmfRaw;
        public short FlowRaw;
        public short MagneticFieldRaw;
        public short Impedance;
        public short RefFlow;
    }
}
