/*
 * Stand-in for the card reader SDK's PC/SC part (not this project's code; see the README).
 * The one reader is the encoder built into the printer stand-in (stubs/iomem.c): same state
 * folder ($EVOLIS_STUB, else ./evolis-stub), and a card is present while a card file is in encoder/.
 */
using System;
using System.IO;
using System.Linq;

namespace SpringCardPCSC
{
    public static class SCARD
    {
        internal static string StateFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("EVOLIS_STUB");
                return string.IsNullOrEmpty(folder) ? Path.GetFullPath("evolis-stub") : folder;
            }
        }

        /// <summary>The encoder's reader while the printer's state folder exists, else none.</summary>
        public static string[] Readers
        {
            get { return Directory.Exists(StateFolder) ? new[] { "SpringCard CrazyWriter Contactless 0" } : new string[0]; }
        }
    }

    public class SCardReader
    {
        public SCardReader(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool CardPresent
        {
            get { return CardFile() != null; }
        }

        /// <summary>The file of the card under the encoder, or null.</summary>
        internal string CardFile()
        {
            string encoder = Path.Combine(SCARD.StateFolder, "encoder");
            if (!Directory.Exists(encoder)) return null;
            return Directory.GetFiles(encoder).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        public void StopMonitor()
        {
        }
    }

    /// <summary>A connection to the card under the reader: its memory is the card file's bytes.</summary>
    public class SCardChannel
    {
        private readonly SCardReader reader;

        public SCardChannel(SCardReader reader)
        {
            this.reader = reader;
        }

        internal string CardFile { get; private set; }

        public bool Connect()
        {
            CardFile = reader.CardFile();
            return CardFile != null;
        }

        public void Disconnect()
        {
            CardFile = null;
        }

        /// <summary>The card's memory; null when the card is gone.</summary>
        internal byte[] ReadMemory()
        {
            if (CardFile == null || !File.Exists(CardFile)) return null;
            return File.ReadAllBytes(CardFile);
        }

        internal bool WriteMemory(byte[] memory)
        {
            if (CardFile == null || !File.Exists(CardFile)) return false;
            File.WriteAllBytes(CardFile, memory);
            return true;
        }
    }
}
