/*
 * Stand-in for the card reader SDK's NDEF records (not this project's code; see the README):
 * one NDEF record, the encoding and decoding of an NDEF message, and the vCard record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SpringCardNFC
{
    /// <summary>One NDEF record: TNF, type and payload.</summary>
    public class Ndef
    {
        public const byte TNF_EMPTY = 0x00;
        public const byte TNF_MEDIA_TYPE = 0x02;

        private const byte MB = 0x80, ME = 0x40, CF = 0x20, SR = 0x10, IL = 0x08;

        public Ndef(byte tnf, byte[] type, byte[] payload)
        {
            TNF = tnf;
            Type = type;
            Payload = payload;
        }

        public byte TNF { get; private set; }
        public byte[] Type { get; private set; }
        public virtual byte[] Payload { get; private set; }

        public bool IsEmpty()
        {
            return TNF == TNF_EMPTY || (Type.Length == 0 && Payload.Length == 0);
        }

        /// <summary>The records as one NDEF message (no bytes for no record).</summary>
        public static byte[] Encode(List<Ndef> records)
        {
            MemoryStream message = new MemoryStream();
            for (int i = 0; i < records.Count; i++)
            {
                byte[] type = records[i].Type, payload = records[i].Payload;
                bool shortRecord = payload.Length < 256;
                message.WriteByte((byte)((i == 0 ? MB : 0) | (i == records.Count - 1 ? ME : 0) | (shortRecord ? SR : 0) | records[i].TNF));
                message.WriteByte((byte)type.Length);
                if (shortRecord)
                    message.WriteByte((byte)payload.Length);
                else
                    message.Write(new[] { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length }, 0, 4);
                message.Write(type, 0, type.Length);
                message.Write(payload, 0, payload.Length);
            }
            return message.ToArray();
        }

        /// <summary>The records of an NDEF message; null when the message is corrupt.</summary>
        public static List<Ndef> Decode(byte[] message)
        {
            List<Ndef> records = new List<Ndef>();
            int p = 0;
            while (p < message.Length)
            {
                byte header = message[p++];
                if (((header & MB) != 0) != (records.Count == 0) || (header & CF) != 0) return null;
                int headerLength = 1 + ((header & SR) != 0 ? 1 : 4) + ((header & IL) != 0 ? 1 : 0);
                if (p + headerLength > message.Length) return null;
                int typeLength = message[p++];
                long payloadLength = message[p++];
                if ((header & SR) == 0)
                {
                    payloadLength = (payloadLength << 24) | ((long)message[p] << 16) | ((long)message[p + 1] << 8) | message[p + 2];
                    p += 3;
                }
                int idLength = (header & IL) != 0 ? message[p++] : 0;
                if (p + typeLength + idLength + payloadLength > message.Length) return null;
                byte[] type = new byte[typeLength];
                Array.Copy(message, p, type, 0, typeLength);
                p += typeLength + idLength;
                byte[] payload = new byte[payloadLength];
                Array.Copy(message, p, payload, 0, payloadLength);
                p += (int)payloadLength;
                records.Add(new Ndef((byte)(header & 0x07), type, payload));
                if ((header & ME) != 0) return p == message.Length ? records : null;
            }
            return records.Count == 0 ? records : null;
        }
    }

    /// <summary>The vCard record: a MIME record text/x-vCard whose payload is the vCard text of its fields.</summary>
    public class RtdVCard : Ndef
    {
        private string photo = "";

        public RtdVCard() : base(TNF_MEDIA_TYPE, Encoding.ASCII.GetBytes("text/x-vCard"), new byte[0])
        {
            First_name = Family_name = Title = Company = Business_phone = Fax = Email = "";
            Pro_Address1 = Pro_Address2 = Pro_Post_Code = Pro_Town = Pro_Country = "";
        }

        public string First_name { get; set; }
        public string Family_name { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
        public string Business_phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Pro_Address1 { get; set; }
        public string Pro_Address2 { get; set; }
        public string Pro_Post_Code { get; set; }
        public string Pro_Town { get; set; }
        public string Pro_Country { get; set; }

        /// <summary>The photo as base64, "" when none.</summary>
        public string get_photo()
        {
            return photo;
        }

        public void set_photo(string base64)
        {
            photo = base64 ?? "";
        }

        public override byte[] Payload
        {
            get
            {
                StringBuilder vcard = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
                vcard.Append("N:" + Escape(Family_name) + ";" + Escape(First_name) + "\r\n");
                vcard.Append("FN:" + Escape((First_name + " " + Family_name).Trim()) + "\r\n");
                AppendLine(vcard, "TITLE:", Escape(Title));
                AppendLine(vcard, "ORG:", Escape(Company));
                AppendLine(vcard, "TEL;TYPE=WORK,VOICE:", Escape(Business_phone));
                AppendLine(vcard, "TEL;TYPE=WORK,FAX:", Escape(Fax));
                AppendLine(vcard, "EMAIL;TYPE=INTERNET:", Escape(Email));
                string address = ";" + Escape(Pro_Address2) + ";" + Escape(Pro_Address1) + ";" + Escape(Pro_Town) + ";;" + Escape(Pro_Post_Code) + ";" + Escape(Pro_Country);
                AppendLine(vcard, "ADR;TYPE=WORK:", address.Trim(';') == "" ? "" : address);
                AppendLine(vcard, "PHOTO;ENCODING=b;TYPE=JPEG:", photo);
                vcard.Append("END:VCARD\r\n");
                return Encoding.UTF8.GetBytes(vcard.ToString());
            }
        }

        private static void AppendLine(StringBuilder vcard, string name, string value)
        {
            if (value != "") vcard.Append(name + value + "\r\n");
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }
    }

    /// <summary>The vCard record under the name the older window uses.</summary>
    public class NfcVCard : RtdVCard
    {
    }
}
