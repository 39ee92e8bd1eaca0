/*
 * Stand-in for the card reader SDK's NFC Forum tags (not this project's code; see the README).
 * It does the real work on the card's memory (SCardChannel): a Type 2 tag (capability container
 * at bytes 12-15, TLVs from byte 16) and a DESFire card with the NFC Forum Type 4 application
 * (CC file at bytes 0-14, then the NDEF file: a 2-byte length and the message).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SpringCardPCSC;

namespace SpringCardNFC
{
    public class NfcBase
    {
        public delegate void delegate_log(string s);

        public static delegate_log add_log;

        protected static void Log(string s)
        {
            if (add_log != null) add_log(s);
        }
    }

    public abstract class NfcTag : NfcBase
    {
        public delegate void BackgroundTerminated(bool result);

        protected readonly SCardChannel channel;
        protected bool formatted, formattable, locked;
        protected long capacity;
        private readonly bool readable;
        private string problem;

        public List<Ndef> Content = new List<Ndef>();

        protected NfcTag(SCardChannel channel)
        {
            this.channel = channel;
            readable = Read();
        }

        public bool IsFormatted() { return formatted; }
        public bool IsFormattable() { return formattable; }
        public bool IsLocked() { return locked; }
        public long Capacity() { return capacity; }

        public bool IsEmpty()
        {
            return Content.Count == 0 || (Content.Count == 1 && Content[0].IsEmpty());
        }

        /// <summary>Bytes of Content as one NDEF message.</summary>
        public long ContentSize()
        {
            return Ndef.Encode(Content).Length;
        }

        public bool IsPrepared() { return IsFormatted(); }
        public bool IsFormatable() { return IsFormattable(); }
        public bool IsWritable() { return IsFormatted() && !IsLocked(); }

        /// <summary>Reads the card's structure and records. False, with the problem, when the card is gone or its data is corrupt.</summary>
        protected bool Read()
        {
            formatted = formattable = locked = false;
            capacity = 0;
            Content = new List<Ndef>();
            byte[] memory = channel.ReadMemory();
            problem = memory == null ? "The card has been removed" : null;
            byte[] message = memory == null ? null : ReadMessage(memory);
            if (message == null)
            {
                if (formatted) problem = "The tag's data is not a valid NFC Forum structure";
                return problem == null;
            }
            List<Ndef> records = Ndef.Decode(message);
            if (records == null)
            {
                problem = "The tag's NDEF message is corrupt";
                return false;
            }
            Content = records;
            return true;
        }

        /// <summary>Logs what the last read found.</summary>
        private bool LogRead(bool read)
        {
            Log(!read ? problem : GetType().Name + (formatted ? " recognized: " + Content.Count + " record(s), capacity " + capacity + " bytes" + (locked ? ", read-only" : "") : " recognized, not formatted"));
            return read;
        }

        /// <summary>Sets formatted, formattable, locked and capacity from the memory; the NDEF message, or null when there is none or it is corrupt.</summary>
        protected abstract byte[] ReadMessage(byte[] memory);

        /// <summary>The memory with the message in place (Write has checked that it fits).</summary>
        protected abstract byte[] WriteMessage(byte[] memory, byte[] message);

        /// <summary>The memory with the empty NDEF structure, or null when the card cannot be formatted.</summary>
        protected abstract byte[] FormatMemory(byte[] memory);

        public bool Format()
        {
            byte[] memory = channel.ReadMemory();
            if (memory == null || !formattable || (memory = FormatMemory(memory)) == null || !channel.WriteMemory(memory))
            {
                Log("Format failed");
                return false;
            }
            Log("Format OK");
            return Read();
        }

        /// <summary>Writes Content onto the tag; false when it cannot.</summary>
        public bool Write()
        {
            byte[] message = Ndef.Encode(Content);
            byte[] memory = channel.ReadMemory();
            if (!IsWritable() || memory == null)
            {
                Log("The tag is not writable");
                return false;
            }
            if (message.Length > capacity)
            {
                Log("The NDEF message (" + message.Length + " bytes) does not fit in the tag (" + capacity + " bytes)");
                return false;
            }
            if (!channel.WriteMemory(WriteMessage(memory, message)))
            {
                Log("Write failed");
                return false;
            }
            Log("Write OK: " + message.Length + " bytes");
            return true;
        }

        /// <summary>Reads the tag of the connected card: a Type 2 tag, or a DESFire card with the NFC application.</summary>
        public static bool Recognize(SCardChannel channel, out NfcTag tag, out string reason, out bool desfireFormatable)
        {
            tag = Create(channel);
            reason = "";
            desfireFormatable = tag is NfcTagType4Desfire && tag.IsFormattable();
            if (tag == null)
                reason = "The card is not an NFC Forum tag";
            else if (!tag.readable)
                reason = tag.problem;
            else if (tag is NfcTagType4Desfire && !tag.IsFormatted())
                reason = desfireFormatable ? "DESFire card without the NFC Forum application" : "The card is not an NFC Forum tag";
            else
                return tag.LogRead(true);
            Log(reason);
            tag = null;
            return false;
        }

        /// <summary>Connects to the card under the reader and makes the tag object of its kind.</summary>
        public static bool IdentifyTagType(SCardReader reader, ref NfcTag tag)
        {
            SCardChannel channel = new SCardChannel(reader);
            if (!channel.Connect()) return false;
            tag = Create(channel);
            return tag != null;
        }

        private static NfcTag Create(SCardChannel channel)
        {
            switch (Path.GetExtension(channel.CardFile))
            {
                case ".ntag": return new NfcTagType2(channel);
                case ".desfire": return new NfcTagType4Desfire(channel);
                default: return null;
            }
        }

        public void BackgroundRecognize(BackgroundTerminated callback)
        {
            new Thread(() => callback(LogRead(Read()))).Start();
        }

        public void BackgroundWrite(BackgroundTerminated callback)
        {
            new Thread(() => callback(Write())).Start();
        }
    }

    /// <summary>NFC Forum Type 2 tag: 4-byte pages, CC E1 10 (data size / 8) (access) at byte 12, TLVs from byte 16.</summary>
    public class NfcTagType2 : NfcTag
    {
        private const int DataStart = 16;

        public NfcTagType2(SCardChannel channel) : base(channel)
        {
        }

        protected override byte[] ReadMessage(byte[] memory)
        {
            if (memory.Length < DataStart) return null;
            formattable = memory.Skip(12).Take(4).All(b => b == 0);
            if (memory[12] != 0xE1) return null;
            formatted = true;
            locked = (memory[15] & 0x0F) != 0;
            int end = Math.Min(memory.Length, DataStart + memory[14] * 8);
            capacity = end - DataStart - 3;
            if (capacity > 254) capacity -= 2;
            for (int p = DataStart; p < end && memory[p] != 0xFE;)
            {
                byte t = memory[p++];
                if (t == 0x00) continue;
                if (p >= end) return null;
                int length = memory[p++];
                if (length == 0xFF)
                {
                    if (p + 2 > end) return null;
                    length = (memory[p] << 8) | memory[p + 1];
                    p += 2;
                }
                if (p + length > end) return null;
                if (t == 0x03) return memory.Skip(p).Take(length).ToArray();
                p += length;
            }
            return null;
        }

        protected override byte[] WriteMessage(byte[] memory, byte[] message)
        {
            int end = Math.Min(memory.Length, DataStart + memory[14] * 8);
            byte[] tlv = message.Length < 255
                ? new byte[] { 0x03, (byte)message.Length }
                : new byte[] { 0x03, 0xFF, (byte)(message.Length >> 8), (byte)message.Length };
            byte[] data = tlv.Concat(message).Concat(new byte[] { 0xFE }).ToArray();
            Array.Clear(memory, DataStart, end - DataStart);
            data.CopyTo(memory, DataStart);
            return memory;
        }

        protected override byte[] FormatMemory(byte[] memory)
        {
            int dataSize = Math.Min(memory.Length - DataStart, 255 * 8) / 8 * 8;
            if (dataSize < 8) return null;
            new byte[] { 0xE1, 0x10, (byte)(dataSize / 8), 0x00, 0x03, 0x00, 0xFE }.CopyTo(memory, 12);
            return memory;
        }
    }

    /// <summary>NFC Forum Type 4 tag: CC file (bytes 0-14), then the NDEF file (2-byte length, message).</summary>
    public abstract class NfcTagType4 : NfcTag
    {
        protected const int NdefFile = 15;
        protected static readonly byte[] CcFile = { 0x00, 0x0F, 0x20, 0x00, 0x3B, 0x00, 0x34, 0x04, 0x06, 0xE1, 0x04 };

        protected NfcTagType4(SCardChannel channel) : base(channel)
        {
        }

        protected override byte[] ReadMessage(byte[] memory)
        {
            if (memory.Length < NdefFile + 2) return null;
            formattable = memory.Take(NdefFile).All(b => b == 0);
            if (!memory.Take(CcFile.Length).SequenceEqual(CcFile)) return null;
            formatted = true;
            locked = memory[14] != 0x00;
            capacity = Math.Min((memory[11] << 8) | memory[12], memory.Length - NdefFile) - 2;
            int length = (memory[NdefFile] << 8) | memory[NdefFile + 1];
            if (length > capacity) return null;
            return memory.Skip(NdefFile + 2).Take(length).ToArray();
        }

        protected override byte[] WriteMessage(byte[] memory, byte[] message)
        {
            memory[NdefFile] = (byte)(message.Length >> 8);
            memory[NdefFile + 1] = (byte)message.Length;
            message.CopyTo(memory, NdefFile + 2);
            return memory;
        }
    }

    /// <summary>A DESFire card: Format() creates the NFC Forum Type 4 application on a blank card.</summary>
    public class NfcTagType4Desfire : NfcTagType4
    {
        public NfcTagType4Desfire(SCardChannel channel) : base(channel)
        {
        }

        protected override byte[] FormatMemory(byte[] memory)
        {
            int fileSize = Math.Min(memory.Length - NdefFile, 0xFFFE);
            CcFile.CopyTo(memory, 0);
            memory[11] = (byte)(fileSize >> 8);
            memory[12] = (byte)fileSize;
            memory[13] = memory[14] = memory[NdefFile] = memory[NdefFile + 1] = 0x00;
            return memory;
        }
    }
}
