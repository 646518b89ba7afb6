/*
 * Tests the Telegram framing helpers: a 16-bit CRC stored in the last two bytes, an XOR checksum
 * in the last byte with an optional preamble offset, and hex logging. Overloads take an offset
 * into a longer buffer and an enforced telegram length, so bytes around the telegram can be
 * ignored. The assembly attribute turns off parallel test runs for every test class here, which
 * matters because several tests change shared static state such as CurrentUser and GlobalData.
 */
using System.Collections.Generic;
using System.Text;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    public class TelegramTests
    {
        [Fact]
        public void Crc_UpdatedTelegramVerifiesAndAChangedByteFails()
        {
            byte[] data = { 0x01, 0x10, 0x22, 0x33, 0x00, 0x00 };
            // UpdateTelegramCRC overwrites the two trailing zero bytes with the CRC of the bytes
            // before them.
            Telegram.UpdateTelegramCRC(data);
            Assert.True(Telegram.VerifyTelegramCRC(data));
            // Flipping a single bit in the payload must make verification fail.
            data[2] ^= 0x40;
            Assert.False(Telegram.VerifyTelegramCRC(data));
        }

        [Fact]
        public void Crc_OfCheckString_Is4B37()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789\0\0");
            Assert.Equal(0x4B37, Telegram.CalculateTelegramCRC(data));
            Telegram.UpdateTelegramCRC(data);
            // The CRC is stored low byte first: 0x37 at index 9, then 0x4B at index 10.
            Assert.Equal(0x37, data[9]);
            Assert.Equal(0x4B, data[10]);
        }

        [Fact]
        public void Crc_TelegramInsideLongerBuffer_VerifiesByOffsetAndEnforcedLen()
        {
            byte[] telegram = { 0x05, 0x06, 0x07, 0x00, 0x00 };
            Telegram.UpdateTelegramCRC(telegram);
            byte[] buffer = new byte[12];
            buffer[0] = 0xAA;
            buffer[1] = 0xBB;
            telegram.CopyTo(buffer, 2);
            buffer[7] = 0xCC;

            // With offset 2 and the real length of 5, the stray bytes around the telegram are
            // ignored. Without the length, the check covers the rest of the 12-byte buffer and
            // fails.
            Assert.True(Telegram.VerifyTelegramCRC(2, buffer, telegram.Length));
            Assert.False(Telegram.VerifyTelegramCRC(2, buffer));
            Assert.Equal(Telegram.CalculateTelegramCRC(telegram), Telegram.CalculateTelegramCRC(2, buffer, telegram.Length));

            byte[] head = new byte[9];
            telegram.CopyTo(head, 0);
            head[6] = 0x99;
            // At offset 0 the enforced length likewise skips the extra 0x99 byte and the zeros
            // after the telegram.
            Assert.True(Telegram.VerifyTelegramCRC(head, telegram.Length));
            Assert.False(Telegram.VerifyTelegramCRC(head));
        }

        [Fact]
        public void Crc_TooShortNullOrEnforcedLenPastEnd_IsFalse()
        {
            // Null, empty, a single byte, an enforced length past the end, or an offset that
            // leaves too few bytes all give false instead of throwing.
            Assert.False(Telegram.VerifyTelegramCRC(null));
            Assert.False(Telegram.VerifyTelegramCRC(new byte[0]));
            Assert.False(Telegram.VerifyTelegramCRC(new byte[] { 0xFF }));
            Assert.False(Telegram.VerifyTelegramCRC(new byte[4], 5));
            Assert.False(Telegram.VerifyTelegramCRC(0, null));
            Assert.False(Telegram.VerifyTelegramCRC(3, new byte[4]));
            Assert.False(Telegram.VerifyTelegramCRC(1, new byte[4], 4));
        }

        [Fact]
        public void Checksum_XorOfBytes_WithAndWithoutPreamble()
        {
            byte[] data = { 0x12, 0x34, 0x56, 0x00 };
            Telegram.UpdateTelegramChecksum(data);
            // The checksum is the XOR of every byte before the last one: 0x12 ^ 0x34 ^ 0x56 =
            // 0x70.
            Assert.Equal(0x12 ^ 0x34 ^ 0x56, data[3]);
            Assert.True(Telegram.VerifyTelegramChecksum(data));
            data[0] = 0x13;
            Assert.False(Telegram.VerifyTelegramChecksum(data));

            byte[] hart = { 0xFF, 0xFF, 0x12, 0x34, 0x00 };
            // With offset 2, the two 0xFF preamble bytes are left out of the XOR, so changing them
            // afterwards does not matter.
            Telegram.UpdateTelegramChecksum(2, hart);
            Assert.Equal(0x12 ^ 0x34, hart[4]);
            Assert.True(Telegram.VerifyTelegramChecksum(2, hart));
            hart[0] = 0x00;
            Assert.True(Telegram.VerifyTelegramChecksum(2, hart));
            // Checked from offset 0, the preamble is included and the check fails; an offset of 5
            // leaves no bytes and also fails.
            Assert.False(Telegram.VerifyTelegramChecksum(hart));
            Assert.False(Telegram.VerifyTelegramChecksum(5, hart));
        }

        [Fact]
        public void LogTelegram_GivesIntroLengthAndHex()
        {
            byte[] data = { 0x01, 0xAB, 0x10, 0xFF };
            // The output is the intro, the byte count, then upper-case hex bytes separated by
            // spaces. The list overloads take a start and an optional count, and a string is
            // logged by its character codes.
            Assert.Equal("TX 4 bytes: 01 AB 10 FF", Telegram.LogTelegram("TX ", data));
            Assert.Equal("RX 2 bytes: AB 10", Telegram.LogTelegram("RX ", new List<byte>(data), 1, 2));
            Assert.Equal("RX 3 bytes: AB 10 FF", Telegram.LogTelegram("RX ", new List<byte>(data), 1));
            Assert.Equal("S 2 bytes: 41 7A", Telegram.LogTelegram("S ", "Az"));
        }
    }
}
