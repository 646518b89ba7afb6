using System;
using Common;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // A flow of 2.5 m3/h shown in the unit a user picked by its label.
            Unit unit = Units.FromDescription("l/m");
            Console.WriteLine("2.5 m3/h = {0:F2} {1}", Units.ConvertTo(unit, 2.5), unit.ToDescription());

            Console.WriteLine("Water density at 23.5 °C: {0:F3} kg/m3", Formulas.WaterDensityFromTemp(23.5));

            // A meter gave 10150 pulses at 100 pulses per litre while the reference measured 100 l.
            double volume = Formulas.VolumeFromPulses(10150, 100.0);
            Console.WriteLine("Meter volume {0:F2} l, error {1:F2} %", volume, Formulas.ErrorFromVolumes(volume, 100.0));

            byte[] telegram = { 0x01, 0x03, 0x00, 0x10, 0x00, 0x02, 0x00, 0x00 };
            Telegram.UpdateTelegramCRC(telegram);
            Console.WriteLine(Telegram.LogTelegram("Telegram ", telegram));
            Console.WriteLine("CRC valid: {0}", Telegram.VerifyTelegramCRC(telegram));
        }
    }
}
