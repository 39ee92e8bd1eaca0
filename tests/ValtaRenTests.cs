/*
 * Drives the main window end to end through a Bench that feeds card files from folders, answers
 * each dialog through its Answer callback and records dialog titles, texts and saved settings.
 * Each test builds a Bench and may load the feeder with card images. It then starts MainForm, sets
 * Answer before the action that raises the dialogs it should handle, and checks the recorded
 * titles, the cards moved into the "hopper" folder and the saved settings.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MainForm = ValtaRen.MainForm;

namespace Tests
{
    /// <summary>ValtaRen's jobs, through its main window, on the stand-ins.</summary>
    public class ValtaRenTests
    {
        [Fact]
        public void StartAsksForTheReaderUntilChosenThenForThePrinter()
        {
            using (Bench bench = new Bench(printerChosen: false))
            {
                int shown = 0;
                // The reader dialog is cancelled only the first time (shown goes from 0 to 1),
                // which raises "No reader selected". Answering No there brings the reader dialog
                // back, and that one gets OK like every other dialog.
                bench.Answer = f => Bench.Press(f, f.Text == "No reader selected" ? "No" : f.Text == "Select the reader" && shown++ == 0 ? "Cancel" : "OK");
                MainForm window = bench.Start<MainForm>();
                Assert.Equal(new[] { "Select the reader", "No reader selected", "Select the reader" }, bench.Titles.Take(3));
                // A fourth title follows the three above because the Bench was built with no
                // printer chosen.
                Assert.Equal(4, bench.Titles.Count);
                Assert.Equal("SpringCard CrazyWriter Contactless 0", window.Controls["lReader"].Text);
                Assert.Equal("Evolis", Bench.Setting("Printer"));
                // On a second start, cancelling the reader dialog and then answering Yes to "No
                // reader selected" closes the window, so Start hands back a disposed form.
                bench.Answer = f => Bench.Press(f, f.Text == "No reader selected" ? "Yes" : "Cancel");
                Assert.True(bench.Start<MainForm>().IsDisposed);
            }
        }

        [Fact]
        public void EncodeAndPrintWritesTheVCardAndPrintsEachCard()
        {
            using (Bench bench = new Bench())
            {
                // Two formatted type 2 images of 1024 bytes are fed under the names 01.ntag and
                // 02.ntag.
                bench.Feeder(Bench.FormattedType2(1024), "01.ntag", "02.ntag");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "First_name", "Grace");
                Bench.Fill(window, "Family_name", "Hopper");
                Bench.Fill(window, "Pro_Town", "Arlington");
                Bench.Press(window, "bPrintAndEncode");
                bench.UntilPrinted();
                // While the first card prints, the window answers and Encode and Print feeds no card.
                Assert.Equal(new[] { "Select the reader" }, bench.Titles);
                // A second press while the first card is still printing must feed nothing, so
                // 02.ntag stays in the feeder.
                Bench.Press(window, "bPrintAndEncode");
                Assert.Equal(new[] { "02.ntag" }, bench.Cards("feeder"));
                // An 8 by 16 bitmap is taller than wide, and its pure blue pixels mark exactly
                // where the photo lands on the page.
                Bitmap tall = new Bitmap(8, 16);
                using (Graphics g = Graphics.FromImage(tall)) g.Clear(Color.Blue);
                Bench.Photo(window, tall);
                PreviewPrintController preview = new PreviewPrintController();
                // Swapping in a preview controller before the second card prints captures that
                // page as an image.
                Bench.Document(window).PrintController = preview;
                // "Feeder empty" comes after the second card, so waiting for it means both cards
                // are done.
                bench.Until(() => bench.Titles.Contains("Feeder empty"));
                Assert.Equal(new[] { "Select the reader", "Feeder empty" }, bench.Titles);
                // The first card, now in the hopper, is read back from its type 2 message as vCard
                // text.
                string vcard = Bench.VCard(Bench.Type2Message(bench.Card("hopper", "01.ntag")));
                Assert.Contains("\r\nN:Hopper;Grace\r\n", vcard);
                Assert.Contains("\r\nADR;TYPE=WORK:;;;Arlington;;;\r\n", vcard);
                Assert.Single(Bench.PageLayouts(window));

                // The page is turned: the card's length runs down it. The tall photo sits centred in
                // its 75-wide box, which ends 10 short of the card's 340 length: from 255 to 330.
                Bitmap page = (Bitmap)preview.GetPreviewPageInfo().Single().Image;
                // Scans the first 400 rows and 216 columns of the page for blue pixels to find the
                // rows the photo covers.
                int[] rows = Enumerable.Range(0, 400).Where(y => Enumerable.Range(0, 216).Any(x => page.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb())).ToArray();
                // The gap above the photo (first row minus 255) and the gap below it (330 minus
                // last row) must agree within 2. For example, rows 260 to 325 give gaps of 5 and
                // 5.
                Assert.InRange(rows.First() - 255 - (330 - rows.Last()), -2, 2);
            }
        }

        [Fact]
        public void EncodeEjectsTheCardWhenTheFamilyNameIsEmpty()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(Bench.FormattedType2(1024), "01.ntag");
                MainForm window = bench.Start<MainForm>();
                // No family name is filled in, so Encode waits for the "Error on VCard" title, and
                // the card must still reach the hopper.
                bench.Encode(window, "Error on VCard");
                bench.Until(() => bench.Cards("hopper").Length == 1);
            }
        }

        [Fact]
        public void BlankDesfireIsEjectedOnCancelAndFormattedOnOkThenAlways()
        {
            using (Bench bench = new Bench())
            {
                // Three blank 64-byte images named as DESFire cards.
                bench.Feeder(new byte[64], "01.desfire", "02.desfire", "03.desfire");
                int asked = 0;
                // The first "Format the card ?" is cancelled and the second is accepted with its
                // remember choice set, so the third card is formatted without asking. The format
                // dialog is confirmed with its Format button and any other dialog with OK.
                bench.Answer = f => f.Text == "Format the card ?" ? (asked++ == 0 ? DialogResult.Cancel : Bench.Remember(f, DialogResult.OK)) : Bench.Press(f, f.Text == "Format a DESFire card" ? "Format" : "OK");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Hopper");
                bench.Encode(window);
                // Skip(1) drops the reader dialog from start-up. The second and third cards are
                // each formatted and then raise "Error while encoding".
                Assert.Equal(new[] { "Format the card ?", "Format the card ?", "Format a DESFire card", "Error while encoding", "Format a DESFire card", "Error while encoding", "Feeder empty" }, bench.Titles.Skip(1));
                // The card whose format was cancelled reaches the hopper unchanged.
                Assert.Equal(new byte[64], bench.Card("hopper", "01.desfire"));
                Assert.Equal(0xE1, bench.Card("hopper", "03.desfire")[9]);
                // Remembering OK is saved as "Always".
                Assert.Equal("Always", Bench.Setting("Prepare"));
            }
        }

        [Fact]
        public void NonEmptyTagIsOverwrittenOnOkAndRefusedWhenRememberedNever()
        {
            using (Bench bench = new Bench())
            {
                // Every card already holds a text message, so each one triggers the overwrite
                // question.
                byte[] used = Bench.FormattedType2(64, message: Bench.TextMessage("old"));
                bench.Feeder(used, "01.ntag", "02.ntag", "03.ntag");
                int asked = 0;
                // The overwrite question gets OK the first time and Cancel with the remember
                // choice set the second time; any other dialog gets OK.
                bench.Answer = f => f.Text != "Overwrite the card's content ?" ? Bench.Press(f, "OK") : asked++ == 0 ? DialogResult.OK : Bench.Remember(f, DialogResult.Cancel);
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Hopper");
                bench.Encode(window);
                // The third card is refused without asking and reported as "Non-empty Tag".
                Assert.Equal(new[] { "Overwrite the card's content ?", "Error while encoding", "Overwrite the card's content ?", "Non-empty Tag", "Feeder empty" }, bench.Titles.Skip(1));
                // None of the three cards is rewritten, not even the one whose overwrite was
                // accepted before the encoding error.
                Assert.All(bench.Cards("hopper"), card => Assert.Equal(used, bench.Card("hopper", card)));
                Assert.Equal("Never", Bench.Setting("Overwrite"));
            }
        }

        [Fact]
        public void CardsThatCannotBeEncodedAreEjectedAndLogged()
        {
            using (Bench bench = new Bench())
            {
                // Four cards, each failing in its own way: an unsupported type, an unformatted
                // type 2 tag, a corrupt message, and a tag with access byte 0x0F.
                bench.Feeder(new byte[64], "01.mifare");
                bench.Feeder(Bench.Type2(64, new byte[] { 0x12, 0x34, 0x56, 0x78 }), "02.ntag");
                bench.Feeder(Bench.FormattedType2(64, message: new byte[] { 0x11, 0x01, 0x00, 0x54 }), "03.ntag");
                bench.Feeder(Bench.FormattedType2(1024, access: 0x0F), "04.ntag");
                MainForm window = bench.Start<MainForm>();
                Bench.Fill(window, "Family_name", "Hopper");
                // Encode runs twice, waiting for the titles raised by the third and the fourth
                // card.
                bench.Encode(window, "Non compliant tag");
                bench.Encode(window, "Card not_writable");
                Assert.Equal(new[] { "Non-supported card", "Non-prepared Tag", "Non compliant tag", "Card not_writable" }, bench.Titles.Skip(1));
                bench.Until(() => bench.Cards("hopper").Length == 4);

                bool open = false;
                bench.Answer = f =>
                {
                    // Records whether the window reports its log form as open, and as log_box,
                    // while that dialog is shown.
                    open = window.IsLogFormOn && window.log_box == f;
                    // The log dialog is cleared and then closed with Cancel, so the next view
                    // starts empty.
                    return f.Text == "Log" ? Bench.Press(f, "Clear") | DialogResult.Cancel : DialogResult.OK;
                };
                Bench.Press(window, "viewLogToolStripMenuItem");
                // The captured log text holds a separator line and the corrupt-message entry.
                Assert.Contains(": ----", bench.Texts.Last());
                Assert.Contains(": The tag's NDEF message is corrupt\r\n", bench.Texts.Last());
                Assert.True(open);
                // Once the log dialog has closed, the window no longer reports it as open.
                Assert.False(window.IsLogFormOn);
                Bench.Press(window, "viewLogToolStripMenuItem");
                Assert.Equal("", bench.Texts.Last());
            }
        }

        [Fact]
        public void ChangedSettingsAreShownSavedAndFollowed()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(new byte[64], "01.desfire");
                bench.Feeder(Bench.FormattedType2(64, message: Bench.TextMessage("old")), "02.ntag");
                string shown = null;
                bench.Answer = f =>
                {
                    if (f.Text != "Settings") return Bench.Press(f, "OK");
                    ComboBox prepare = (ComboBox)f.Controls["cbPrepare"], overwrite = (ComboBox)f.Controls["cbOverwrite"];
                    // Records the indexes the dialog shows before they are changed; the assertion
                    // below expects 2 for both.
                    shown = prepare.SelectedIndex + "," + overwrite.SelectedIndex;
                    prepare.SelectedIndex = 0;
                    overwrite.SelectedIndex = 1;
                    return Bench.Press(f, "buttonOk");
                };
                MainForm window = bench.Start<MainForm>();
                Bench.Press(window, "changeSettingsToolStripMenuItem");
                Assert.Equal("2,2", shown);
                Bench.Fill(window, "Family_name", "Hopper");
                bench.Encode(window);
                // Skip(2) drops the reader and settings titles. The blank DESFire card is refused
                // without asking, and the used tag is taken without the overwrite question.
                Assert.Equal(new[] { "Non-prepared Tag", "Error while encoding", "Feeder empty" }, bench.Titles.Skip(2));
                // Index 0 of the prepare box is saved as "Never" and index 1 of the overwrite box
                // as "Always".
                Assert.Equal("Never", Bench.Setting("Prepare"));
                Assert.Equal("Always", Bench.Setting("Overwrite"));
            }
        }

        [Fact]
        public void DirectCommandsAboutLabelsAndQuit()
        {
            using (Bench bench = new Bench())
            {
                // A card placed straight into the encoder folder gives eject something to move
                // without using the feeder.
                File.WriteAllBytes(Path.Combine(bench.Folder, "encoder", "01.ntag"), new byte[64]);
                // A printer name saved before start is the one the window prints on.
                new NortaZo.Settings { Printer = "Other" }.Save();
                MainForm window = bench.Start<MainForm>();
                Assert.Equal("Other", Bench.PrintsOn(window));
                Bench.Press(window, "ejectToolStripMenuItem");
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("hopper"));
                Bench.Press(window, "firmwareVersionToolStripMenuItem");
                Assert.Equal("Printer: Other\r\nFirmware Version: Printer stand-in 1.0", bench.Texts.Last());
                Bench.Press(window, "aboutToolStripMenuItem");
                Assert.Contains("Printer firmware version: Printer stand-in 1.0", bench.Texts.Last());
                Bench.ClickOn(window, "lReader");
                Assert.Equal("Select the reader", bench.Titles.Last());
                // Clicking the printer label chooses the printer again, and the chosen name is
                // saved.
                Bench.ClickOn(window, "lPrinter");
                Assert.Equal("Evolis", Bench.Setting("Printer"));
                // Once this variable names a folder that does not exist, the next eject fails with
                // the message checked below.
                Environment.SetEnvironmentVariable("EVOLIS_STUB", bench.Folder + "-gone");
                Bench.Press(window, "ejectToolStripMenuItem");
                Assert.Equal("The card has not been ejected", bench.Texts.Last());
                Bench.Press(window, "quitToolStripMenuItem");
                Assert.True(window.IsDisposed);
            }
        }
    }
}
