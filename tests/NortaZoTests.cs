/*
 * Runs NortaZo's main window against the printer and reader stubs. Each test fills vCard fields
 * and clicks buttons, menu items or labels, while the Bench timer answers every modal dialog
 * through bench.Answer. The tests then check the ordered dialog titles, the folder each card file
 * ends in and its bytes, and the settings saved in the registry. An Answer that clicks a button
 * returns None, which leaves the dialog's result to that click; an Answer that returns a result
 * has Bench set it on the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MainForm = NortaZo.MainForm;

namespace Tests
{
    /// <summary>NortaZo's jobs, through its main window, on the stand-ins.</summary>
    public class NortaZoTests
    {
        [Fact]
        public void StartPreselectsTheEncoderAndKeepsTheChosenPrinter()
        {
            // With no printer saved, the start selects the Evolis printer and saves it; Start
            // returns once lPrinter no longer reads "No Printer Selected".
            using (Bench bench = new Bench(printerChosen: false))
            {
                MainForm window = bench.Start<MainForm>();
                Assert.Equal("SpringCard CrazyWriter Contactless 0", window.Controls["lReader"].Text);
                Assert.Equal("Evolis", window.Controls["lPrinter"].Text);
                Assert.Equal("Evolis", Bench.Setting("Printer"));
                new NortaZo.Settings { Printer = "Other" }.Save();
                int dialogs = bench.Titles.Count;
                // The second start prints on the saved "Other" and adds exactly one dialog, so a
                // saved printer is used without asking for one.
                Assert.Equal("Other", Bench.PrintsOn(bench.Start<MainForm>()));
                Assert.Equal(dialogs + 1, bench.Titles.Count);
            }
        }

        [Fact]
        public void DirectCommandsAndAbout()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(new byte[64], "01.ntag");
                MainForm window = bench.Start<MainForm>();
                // These menu commands act before Press returns: insert moves the feeder's card to
                // the encoder, and eject moves it to the hopper.
                Bench.Press(window, "cardInsertToolStripMenuItem");
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("encoder"));
                Bench.Press(window, "ejectToolStripMenuItem");
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("hopper"));
                Bench.Press(window, "firmwareVersionToolStripMenuItem");
                Assert.Equal("Printer: Evolis\r\nFirmware Version: Printer stand-in 1.0", bench.Texts.Last());
                Bench.Press(window, "aboutToolStripMenuItem");
                Assert.Contains("Printer firmware version: Printer stand-in 1.0", bench.Texts.Last());
                Assert.Contains("iomem.dll version: ", bench.Texts.Last());
            }
        }

        [Fact]
        public void StartWithoutReaderAsksToLeave()
        {
            using (Bench bench = new Bench())
            {
                int asked = 0;
                // Trace: Cancel on the reader choice brings up "No reader selected". The first
                // answer, No, shows the reader choice again, which is cancelled again. The second
                // answer, Yes, closes the window, which ends Start's wait through IsDisposed.
                bench.Answer = f => Bench.Press(f, f.Text != "No reader selected" ? "Cancel" : asked++ == 0 ? "No" : "Yes");
                MainForm window = bench.Start<MainForm>();
                Assert.True(window.IsDisposed);
                Assert.Equal(new[] { "Select the reader", "No reader selected", "Select the reader", "No reader selected" }, bench.Titles);
            }
        }

        [Fact]
        public void EncodeAndPrintWritesTheVCardAndPrintsEachCard()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(Bench.FormattedType2(1024), "01.ntag", "02.ntag");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "First_name", "Ada");
                Bench.Fill(window, "Family_name", "Lovelace");
                Bench.Fill(window, "Company", "Analytical Engines");
                Bench.Fill(window, "Email", "ada@example.org");
                Bench.Press(window, "bPrintAndEncode");
                // UntilPrinted counts only the PDFs added since the bench was made, so one new
                // file means the first card has printed.
                bench.UntilPrinted();
                // While the first card prints, the window answers and Encode and Print feeds no card.
                Assert.Equal(new[] { "Select the reader" }, bench.Titles);
                Bench.Press(window, "bPrintAndEncode");
                // Right after the second click the last card is still in the feeder, so the click
                // returns before that card is fed; the rest runs while Until pumps messages.
                Assert.Equal(new[] { "02.ntag" }, bench.Cards("feeder"));
                bench.Until(() => bench.Titles.Contains("Feeder empty"));
                Assert.Equal(new[] { "Select the reader", "Feeder empty" }, bench.Titles);
                // The first card, now in the hopper, holds exactly the bytes of the second card,
                // so both cards received the same vCard.
                Assert.Equal(bench.Card("hopper", "01.ntag"), bench.Card("encoder", "02.ntag"));
                string vcard = Bench.VCard(Bench.Type2Message(bench.Card("encoder", "02.ntag")));
                Assert.StartsWith("BEGIN:VCARD\r\n", vcard);
                // N carries the family name first, then the first name, separated by a semicolon.
                Assert.Contains("\r\nN:Lovelace;Ada\r\n", vcard);
                Assert.Contains("\r\nORG:Analytical Engines\r\n", vcard);
                Assert.Contains("\r\nEMAIL;TYPE=INTERNET:ada@example.org\r\n", vcard);
                bench.UntilPrinted(2);
                // After two runs the document still has a single PrintPage handler, so a run does
                // not add a second layout.
                Assert.Single(Bench.PageLayouts(window));
            }
        }

        [Fact]
        public void EncodeRefusesAnEmptyFamilyName()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(Bench.FormattedType2(1024), "01.ntag");
                MainForm window = bench.Start<MainForm>();
                Bench.Press(window, "bPrintAndEncode");
                // The vCard check runs before any card is fed, so the refusal leaves the card in
                // the feeder.
                Assert.Equal("Error on VCard", bench.Titles.Last());
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("feeder"));
            }
        }

        [Fact]
        public void BlankType2TagIsFormattedOnOkEjectedOnCancelAndRefusedWhenRemembered()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(new byte[64], "01.ntag", "02.ntag", "03.ntag");
                int asked = 0;
                // Trace: the first format question is answered OK. The second ticks the remember
                // box and cancels, which saves Prepare as Never, so the third blank card is
                // ejected with no dialog.
                bench.Answer = f => f.Text != "Format the card ?" ? Bench.Press(f, "OK") : asked++ == 0 ? DialogResult.OK : Bench.Remember(f, DialogResult.Cancel);
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Lovelace");
                bench.Encode(window);
                // The first card is formatted, but a 64-byte tag cannot hold the vCard, hence the
                // too-small message; the second card is refused as non-prepared.
                Assert.Equal(new[] { "Select the reader", "Format the card ?", "This Tag is too small", "Format the card ?", "Non-prepared Tag", "Feeder empty" }, bench.Titles);
                // Worked: the CC is E1 10, then (64 - 16) / 8 = 6 blocks of data area, then access
                // 00. After it come an empty NDEF TLV (03 00) and the terminator FE.
                Assert.Equal(new byte[] { 0xE1, 0x10, 0x06, 0x00, 0x03, 0x00, 0xFE }, bench.Card("hopper", "01.ntag").Skip(12).Take(7));
                Assert.All(new[] { "02.ntag", "03.ntag" }, card => Assert.Equal(new byte[64], bench.Card("hopper", card)));
                Assert.Equal("Never", Bench.Setting("Prepare"));
            }
        }

        [Fact]
        public void BlankDesfireIsFormattedThroughTheFormatFormAndRememberedAlways()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(new byte[64], "01.desfire", "02.ntag");
                // Remembering OK on the format question saves Prepare as Always, so 02.ntag is
                // formatted without a question and fails only on size.
                bench.Answer = f => f.Text == "Format the card ?" ? Bench.Remember(f, DialogResult.OK) : Bench.Press(f, f.Text == "Format a DESFire card" ? "Format" : "OK");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Lovelace");
                bench.Encode(window);
                Assert.Equal(new[] { "Select the reader", "Format the card ?", "Format a DESFire card", "This Tag is too small", "This Tag is too small", "Feeder empty" }, bench.Titles);
                Assert.Equal(new byte[] { 0x00, 0x0F, 0x20, 0x00, 0x3B, 0x00, 0x34, 0x04, 0x06, 0xE1, 0x04, 0x00, 49, 0x00, 0x00, 0x00, 0x00 }, bench.Card("hopper", "01.desfire").Take(17));
                // Byte 12 holds the CC's first byte, which is 0xE1 once the card is formatted.
                Assert.Equal(0xE1, bench.Card("hopper", "02.ntag")[12]);
                Assert.Equal("Always", Bench.Setting("Prepare"));
            }
        }

        [Fact]
        public void NonEmptyTagIsEjectedOnCancelAndOverwrittenWhenRememberedAlways()
        {
            using (Bench bench = new Bench())
            {
                byte[] used = Bench.FormattedType2(64, message: Bench.TextMessage("old"));
                bench.Feeder(used, "01.ntag", "02.ntag", "03.ntag");
                int asked = 0;
                // Trace: 01.ntag is cancelled and ejected unchanged. 02.ntag is answered OK with
                // remember ticked, which saves Overwrite as Always, so 03.ntag is overwritten
                // without a question. Both of these 64-byte tags then fail on size.
                bench.Answer = f => f.Text != "Overwrite the card's content ?" ? Bench.Press(f, "OK") : asked++ == 0 ? DialogResult.Cancel : Bench.Remember(f, DialogResult.OK);
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Lovelace");
                bench.Encode(window);
                Assert.Equal(new[] { "Select the reader", "Overwrite the card's content ?", "Overwrite the card's content ?", "This Tag is too small", "This Tag is too small", "Feeder empty" }, bench.Titles);
                Assert.Equal(used, bench.Card("hopper", "01.ntag"));
                Assert.Equal("Always", Bench.Setting("Overwrite"));
            }
        }

        [Fact]
        public void CardsThatCannotBeEncodedAreEjectedWithTheirMessage()
        {
            using (Bench bench = new Bench())
            {
                // Access byte 0x0F in the CC denies writing under the Type 2 tag rules, which
                // brings up the locked-tag message.
                bench.Feeder(Bench.FormattedType2(1024, access: 0x0F), "01.ntag");
                bench.Feeder(new byte[64], "02.mifare");
                // A CC whose first byte is neither 0 nor 0xE1 is refused as non-prepared, without
                // the format question a blank card gets.
                bench.Feeder(Bench.Type2(64, new byte[] { 0x12, 0x34, 0x56, 0x78 }), "03.ntag");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Lovelace");
                bench.Encode(window);
                Assert.Equal(new[] { "Select the reader", "Locked tag", "Non-supported card", "Non-prepared Tag", "Feeder empty" }, bench.Titles);
                Assert.Equal(new[] { "01.ntag", "02.mifare", "03.ntag" }, bench.Cards("hopper"));
            }
        }

        [Fact]
        public void ChangedSettingsAreShownSavedAndFollowed()
        {
            using (Bench bench = new Bench())
            {
                new NortaZo.Settings { Prepare = "Always", Overwrite = "Ask" }.Save();
                byte[] used = Bench.FormattedType2(1024, message: Bench.TextMessage("old"));
                bench.Feeder(used, "01.ntag");
                string shown = null;
                bench.Answer = f =>
                {
                    if (f.Text != "Settings") return Bench.Press(f, "OK");
                    ComboBox prepare = (ComboBox)f.Controls["cbPrepare"], overwrite = (ComboBox)f.Controls["cbOverwrite"];
                    // The indexes "1,2" show Always for Prepare and Ask for Overwrite; index 0 is
                    // saved as Never, as the next assertion shows.
                    shown = prepare.SelectedIndex + "," + overwrite.SelectedIndex;
                    overwrite.SelectedIndex = 0;
                    return Bench.Press(f, "buttonOk");
                };
                MainForm window = bench.Start<MainForm>();
                Bench.Press(window, "changeSettingsToolStripMenuItem");
                Assert.Equal("1,2", shown);
                Assert.Equal("Never", Bench.Setting("Overwrite"));
                Bench.Fill(window, "Family_name", "Lovelace");
                bench.Encode(window);
                // Skip(2) passes over the reader choice and Settings dialogs; with Overwrite at
                // Never, the used card is refused with no question and ejected unchanged.
                Assert.Equal(new[] { "Non-empty Tag", "Feeder empty" }, bench.Titles.Skip(2));
                Assert.Equal(used, bench.Card("hopper", "01.ntag"));
            }
        }

        [Fact]
        public void ReaderAndPrinterLabelsChangeThemAndQuitCloses()
        {
            using (Bench bench = new Bench())
            {
                MainForm window = bench.Start<MainForm>();
                Bench.ClickOn(window, "lReader");
                // Clicking the reader label reopens the reader choice; answered with OK, it keeps
                // the same reader.
                Assert.Equal("Select the reader", bench.Titles.Last());
                Assert.Equal("SpringCard CrazyWriter Contactless 0", window.Controls["lReader"].Text);
                new NortaZo.Settings { Printer = "Other" }.Save();
                Bench.ClickOn(window, "lPrinter");
                // Clicking the printer label saves Evolis over the "Other" saved just before it.
                Assert.Equal("Evolis", Bench.Setting("Printer"));
                Bench.Press(window, "quitToolStripMenuItem");
                Assert.True(window.IsDisposed);
            }
        }

        [Fact]
        public void DirectCommandsReportAPrinterOutOfReach()
        {
            using (Bench bench = new Bench())
            {
                MainForm window = bench.Start<MainForm>();
                // Pointing the variable at a folder that doesn't exist cuts the printer off after
                // the start; Dispose still deletes only the bench's own folder.
                Environment.SetEnvironmentVariable("EVOLIS_STUB", bench.Folder + "-gone");
                Bench.Press(window, "ejectToolStripMenuItem");
                Assert.Equal("The card has not been ejected", bench.Texts.Last());
                Bench.Press(window, "firmwareVersionToolStripMenuItem");
                // A failed command shows Communication Error as the firmware text.
                Assert.Equal("Printer: Evolis\r\nFirmware Version: Communication Error", bench.Texts.Last());
            }
        }
    }
}
