using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NortaZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One test's world: a fresh printer stand-in folder (feeder/, encoder/, hopper/), fresh
    /// settings, and a timer that answers each modal dialog the programs open, noting its title
    /// and text.
    /// </summary>
    public sealed class Bench : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "evolis-test-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Titles = new List<string>();
        public readonly List<string> Texts = new List<string>();
        /// <summary>Answers a dialog: a result to set, or None when the answer clicked a button itself.</summary>
        public Func<Form, DialogResult> Answer = f => Press(f, "OK");

        private static readonly string Pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
        private readonly int printed = PdfCount();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly List<Form> windows = new List<Form>();

        public Bench(bool printerChosen = true)
        {
            foreach (string sub in new[] { "feeder", "encoder", "hopper" }) Directory.CreateDirectory(Path.Combine(Folder, sub));
            Environment.SetEnvironmentVariable("EVOLIS_STUB", Folder);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\NortaZo", false);
            if (printerChosen) new Settings { Printer = "Evolis" }.Save();
            timer.Interval = 50;
            timer.Tick += (s, e) => AnswerDialogs();
            timer.Start();
        }

        public void Feeder(byte[] card, params string[] names)
        {
            foreach (string name in names) File.WriteAllBytes(Path.Combine(Folder, "feeder", name), card);
        }

        public byte[] Card(string place, string name)
        {
            return File.ReadAllBytes(Path.Combine(Folder, place, name));
        }

        public string[] Cards(string place)
        {
            return Directory.GetFiles(Path.Combine(Folder, place)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        /// <summary>Shows a main window and waits until its start (reader, then printer) is over.</summary>
        public T Start<T>() where T : Form, new()
        {
            T window = new T();
            windows.Add(window);
            window.Show();
            Until(() => window.IsDisposed || window.Controls["lPrinter"].Text != "No Printer Selected");
            return window;
        }

        public void Until(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException("Dialogs seen: " + string.Join(" / ", Titles));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Presses Encode and Print, and waits until the dialog with that title has been answered.</summary>
        public void Encode(Form window, string title = "Feeder empty")
        {
            Press(window, "bPrintAndEncode");
            Until(() => Titles.Contains(title));
        }

        /// <summary>Waits for the card printer's (cups-pdf's) PDFs of that many cards printed since the bench was made.</summary>
        public void UntilPrinted(int cards = 1)
        {
            Until(() => PdfCount() >= printed + cards, 20);
        }

        private static int PdfCount()
        {
            return Directory.Exists(Pdfs) ? Directory.GetFiles(Pdfs).Length : 0;
        }

        public static void Fill(Form window, string field, string text)
        {
            window.Controls.Find(field, true)[0].Text = text;
        }

        /// <summary>Clicks a button (by name or text) or a menu item (by name) of a window.</summary>
        public static DialogResult Press(Form window, string name)
        {
            Button button = All(window).OfType<Button>().FirstOrDefault(b => b.Name == name || b.Text.Replace("&", "") == name);
            if (button != null)
            {
                button.PerformClick();
                return DialogResult.None;
            }
            ToolStripMenuItem item = All(window).OfType<MenuStrip>().SelectMany(m => Items(m.Items)).FirstOrDefault(i => i.Name == name);
            if (item != null)
            {
                item.PerformClick();
                return DialogResult.None;
            }
            return DialogResult.OK;
        }

        /// <summary>Clicks a control that has no PerformClick, such as a label.</summary>
        public static void ClickOn(Form window, string name)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.Controls.Find(name, true)[0], new object[] { EventArgs.Empty });
        }

        /// <summary>Ticks ConfirmationForm's "remember this choice" box, then answers.</summary>
        public static DialogResult Remember(Form dialog, DialogResult answer)
        {
            ((CheckBox)dialog.Controls["cbRemember"]).Checked = true;
            return answer;
        }

        /// <summary>A main window's card document.</summary>
        public static PrintDocument Document(Form window)
        {
            return (PrintDocument)window.GetType().GetField("docToPrint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        /// <summary>The printer that a main window's card document prints on.</summary>
        public static string PrintsOn(Form window)
        {
            return Document(window).PrinterSettings.PrinterName;
        }

        /// <summary>The handlers that lay out a page of a main window's card document.</summary>
        public static Delegate[] PageLayouts(Form window)
        {
            FieldInfo handlers = typeof(PrintDocument).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).First(f => f.FieldType == typeof(PrintPageEventHandler));
            return ((Delegate)handlers.GetValue(Document(window))).GetInvocationList();
        }

        /// <summary>Puts a picture in a main window's vCard form, as its Load photo button does.</summary>
        public static void Photo(Form window, Image picture)
        {
            MemoryStream png = new MemoryStream();
            picture.Save(png, ImageFormat.Png);
            Control form = All(window).OfType<SpringCardNFC.RtdVCardControl>().First();
            typeof(SpringCardNFC.RtdVCardControl).GetField("photo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Convert.ToBase64String(png.ToArray()));
        }

        public static string Setting(string name)
        {
            return new Settings().ReadRegister(name);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child)) yield return grandchild;
            }
        }

        private static IEnumerable<ToolStripMenuItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem sub in Items(item.DropDownItems)) yield return sub;
            }
        }

        private void AnswerDialogs()
        {
            answered.RemoveWhere(dialog => !dialog.Visible);
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Modal || !dialog.Visible || !answered.Add(dialog)) continue;
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Titles.Add(dialog.Text);
                Texts.Add(message != null ? (string)message.GetValue(dialog) : string.Join("\n", All(dialog).Where(c => c is Label || c is TextBox).Select(c => c.Text)));
                DialogResult result = Answer(dialog);
                if (result != DialogResult.None) dialog.DialogResult = result;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            foreach (Form window in windows) if (!window.IsDisposed) window.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>A Type 2 tag of that size: CC (0 for blank) and, when formatted, the NDEF TLV holding message.</summary>
        public static byte[] Type2(int size, byte[] cc, byte[] message = null)
        {
            byte[] card = new byte[size];
            cc.CopyTo(card, 12);
            if (cc[0] == 0xE1) new byte[] { 0x03, (byte)message.Length }.Concat(message).Concat(new byte[] { 0xFE }).ToArray().CopyTo(card, 16);
            return card;
        }

        public static byte[] FormattedType2(int size, byte access = 0x00, byte[] message = null)
        {
            return Type2(size, new byte[] { 0xE1, 0x10, (byte)((size - 16) / 8), access }, message ?? new byte[0]);
        }

        /// <summary>A one-record NDEF message: a text record "T" holding text.</summary>
        public static byte[] TextMessage(string text)
        {
            byte[] payload = new byte[] { 0x02, (byte)'e', (byte)'n' }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
            return new byte[] { 0xD1, 0x01, (byte)payload.Length, (byte)'T' }.Concat(payload).ToArray();
        }

        /// <summary>The NDEF message in a Type 2 tag's first TLV.</summary>
        public static byte[] Type2Message(byte[] card)
        {
            Assert.Equal(0x03, card[16]);
            return card.Skip(18).Take(card[17]).ToArray();
        }

        /// <summary>The vCard text of a one-record message whose record is the text/x-vCard MIME record.</summary>
        public static string VCard(byte[] message)
        {
            Assert.Equal(0xD2, message[0] & 0xF7);
            string type = Encoding.ASCII.GetString(message, 3, message[1]);
            Assert.Equal("text/x-vCard", type);
            Assert.Equal(3 + message[1] + message[2], message.Length);
            return Encoding.UTF8.GetString(message, 3 + message[1], message[2]);
        }
    }
}
