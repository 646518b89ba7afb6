using System;
using System.Collections.Generic;
using System.Text;

namespace Common {
    public static class Telegram {

        /// In order to treat m the external compatibility requirements inferred by our demand to comply with the standard arrangement od registers of WMBUS stack, we changed the polynom used for data integrity check
        const ushort crcSeed = 0xFFFF;
        /// <summary>
        /// 0xA001 is the reflected form of x16 + x15 + x2 + 1, processed LSB first.
        /// </summary>
        const ushort crcGP = 0xA001;

        private static void UpdateCRC(byte b, ref ushort crc) {
            // Polynomial for CRC is ==> x16 + x15 + x2
            ushort xorIn = (ushort) (crc ^ b);

            for(int i = 0; i < 8; ++i) {
                bool isCurrentBitSet = ((xorIn & 0x01) > 0);
                xorIn >>= 1;
                if(isCurrentBitSet)
                    xorIn ^= crcGP;
            }
            crc = xorIn;
        }

        /// <summary>
        /// Typically the OK response telegrams do not have any checksum
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort CalculateTelegramCRC(byte[] data, int enforcedLen = 0) {
            // A nonzero enforcedLen limits the range; the last two bytes of that range are always
            // left out.
            int len = (enforcedLen != 0 ? Math.Min(enforcedLen, data.Length) : data.Length);
            ushort crc = crcSeed;
            // Arrays shorter than 3 bytes return the seed 0xFFFF unchanged.
            for(int i = 0; i < len - 2; i++)    // Exclude the checksum bytes
                UpdateCRC(data[i], ref crc);
            return crc;
        }

        /// <summary>
        /// Computes the telegram CRC, considering the individual telegram starting at the array element indicated by offset
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="data"></param>
        /// <param name="enforcedLen"></param>
        /// <returns></returns>
        public static ushort CalculateTelegramCRC(int offset, byte[] data, int enforcedLen = 0) {
            int len = (enforcedLen != 0 ? Math.Min(enforcedLen, data.Length - offset) : data.Length - offset);
            ushort crc = crcSeed;
            for(int i = 0; i < len - 2; i++)    // Exclude the checksum bytes
                UpdateCRC(data[offset + i], ref crc);
            return crc;
        }

        /// <summary>
        /// Stores the CRC code into the last two bytes of the array
        /// </summary>
        /// <param name="data"></param>
        public static void UpdateTelegramCRC(byte[] data) {
            int len = data.Length;
            if(len < 2)
                return;
            ushort crc = CalculateTelegramCRC(data);
            // Stored little endian: low byte first.
            data[len - 2] = (byte) (crc & 0xFF);
            data[len - 1] = (byte) (crc >> 8);
        }

        public static bool VerifyTelegramCRC(byte[] data, int enforcedLen = 0) {    // for the streaming telegrams (like MBUS/WMBUS) the enforced length usage helps to overcome the redundancy of some frames where they have more data bytes than they should
            // A negative enforcedLen passes this check, and CalculateTelegramCRC then uses the
            // full array.
            if(data == null  ||  data.Length == 0 ||  enforcedLen > data.Length)
                return false;
            int len = (enforcedLen != 0 ? enforcedLen : data.Length);
            if(len < 2)     //  the shortest possible telegram
                return false;
            ushort crc = CalculateTelegramCRC(data, len);
            return data[len - 2] == (byte) (crc & 0xFF)  &&  data[len - 1] == (byte) (crc >> 8);
        }

        /// <summary>
        /// Considers the telegram defined by offset, which does not necessarily starts at the begining of the data array
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="data"></param>
        /// <param name="enforcedLen"></param>
        /// <returns></returns>
        public static bool VerifyTelegramCRC(int offset, byte[] data, int enforcedLen = 0) {    // for the streaming telegrams (like MBUS/WMBUS) the enforced length usage helps to overcome the redundancy of some frames where they have more data bytes than they should
            if(data == null  ||  data.Length == 0 ||  enforcedLen > data.Length - offset)
                return false;
            int len = (enforcedLen != 0 ? enforcedLen : data.Length - offset);
            if(len < 2)     //  the shortest possible telegram
                return false;
            ushort crc = CalculateTelegramCRC(offset, data, len);
            return data[offset + len - 2] == (byte) (crc & 0xFF)  &&  data[offset + len - 1] == (byte) (crc >> 8);
        }

        public static byte CalculateTelegramChecksum(byte[] data) {
            byte cksm = 0;
            // XOR of all bytes except the last, which holds the checksum; an empty array gives 0.
            for(int i = 0; i < data.Length - 1; i++)
                cksm ^= data[i];
            return cksm;
        }

        public static byte CalculateTelegramChecksum(int hartPreambLen, byte[] data) {    // Last byte of the telegram is the received checksum, so it is not taken into account. The preamble bytes are excluded as well
            byte cksm = 0;
            // Preamble bytes before hartPreambLen are not part of the checksum.
            for(int i = hartPreambLen; i < data.Length - 1; i++)
                cksm ^= data[i];
            return cksm;
        }

        public static void UpdateTelegramChecksum(byte[] data) {
            int len = data.Length;
            if(len < 1)
                return;
            data[len - 1] = CalculateTelegramChecksum(data);
        }

        public static void UpdateTelegramChecksum(int hartPreambLen, byte[] data) {
            if(data.Length - hartPreambLen < 1)
                return;
            data[data.Length - 1] = CalculateTelegramChecksum(hartPreambLen, data);
        }

        public static bool VerifyTelegramChecksum(byte[] data) {
            int len = data.Length;
            if(len < 1)     //  the shortest possible telegram
                return false;
            return data[len - 1] == CalculateTelegramChecksum(data);
        }

        public static bool VerifyTelegramChecksum(int hartPreambLen, byte[] data) {
            if(data.Length - hartPreambLen < 1)     
                return false;
            return data[data.Length - 1] == CalculateTelegramChecksum(hartPreambLen, data);
        }

        public static string LogTelegram(string intro, byte[] data, int from = 0, int len = -1) {
            StringBuilder sb = new StringBuilder(256);
            // A negative len means dump to the end; a range past the end throws.
            int defLen = (len >= 0 ? len : data.Length - from);
            sb.Append(intro);
            sb.Append(defLen.ToString());
            sb.Append(" bytes:");
            for(int i = from; i < from + defLen; i++) {
                sb.Append(" ");
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static string LogTelegram(string intro, IList<byte> data, int from = 0, int len = -1) {
            StringBuilder sb = new StringBuilder(256);
            int defLen = (len >= 0 ? len : data.Count - from);
            sb.Append(intro);
            sb.Append(defLen.ToString());
            sb.Append(" bytes:");
            for(int i = from; i < from + defLen; i++) {
                sb.Append(" ");
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each char is printed as its code in hex, so codes above 0xFF take more than two digits.
        /// </summary>
        public static string LogTelegram(string intro, string data) {
            StringBuilder sb = new StringBuilder(80);
            sb.Append(intro);
            sb.Append(data.Length);
            sb.Append(" bytes:");
            foreach(char c in data) {
                sb.Append(" ");
                sb.Append(((int) c).ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
