/*
 * Runs a station that prints and encodes business cards. The user fills in a vCard form, and each
 * Encode and Print takes a card from the printer's feeder, writes the vCard to its contactless
 * chip as NDEF, then prints the same data on the card. Control passes from take_another_card to
 * Launch_encoding_process, onTagRecognized, check_if_tag_is_prepared, check_if_tag_is_empty and
 * Encode_VCard. A worker thread then writes the tag and hands its result to onTagWritten, which
 * calls print, whose waiting thread calls take_another_card again, so cards keep coming until a
 * step stops the chain. The reader, channel and tag fields carry the current card between steps,
 * processing_card guards against starting a second card, and every printer command goes through
 * IOMEM with the printer name chosen at startup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EVOLIS;
using SpringCardNFC;
using SpringCardPCSC;
using SpringCardUtils;
using System.Drawing.Printing;

namespace NortaZo {

    /// <summary>
    /// Main window. It holds the form control, the selected reader and printer, and the per-card
    /// state that the encoding and printing steps share.
    /// </summary>
    public class MainForm : Form {
        /// <summary>
        /// Replaced by setReader whenever a reader is chosen, and null until then, which
        /// Launch_encoding_process checks before anything else.
        /// </summary>
        SpringCardPCSC.SCardReader reader = null;
        /// <summary>
        /// Channel to the card now under the encoder. It is rebuilt for each card and again after a
        /// DESFire format, and disconnected on exit.
        /// </summary>
        SpringCardPCSC.SCardChannel scard = null;
        /// <summary>
        /// Set by NfcTag.Recognize, or built as an NfcTagType4Desfire when Recognize finds no tag
        /// but reports the card as formatable. All later steps work on this object.
        /// </summary>
        SpringCardNFC.NfcTag nfc_tag = null;
        /// <summary>
        /// True while a card channel is open and being analysed or written, and while the card
        /// prints. Encode and Print feeds no card and Launch_encoding_process refuses to start a
        /// second analysis while it is set.
        /// </summary>
        bool processing_card = false;
        /// <summary>
        /// Out value of NfcTag.Recognize. When Recognize leaves nfc_tag null, this decides whether
        /// the card is wrapped for formatting or rejected.
        /// </summary>
        bool Desfire_formatable = false;

        /// <summary>
        /// Card layout in page units, which for printing default to hundredths of an inch. After
        /// the 90° rotation in formatBusinessCard, CardHeight runs along x and CardWidth along y.
        /// </summary>
        private const Int32 CardHeight = 340;
        private const Int32 CardWidth = 216;
        /// <summary>
        /// Margin between the printed text or photo and the card edges.
        /// </summary>
        private const Int32 border = 10;
        private const Int32 spaceBetweenCenterLines = 3;
        private const Int32 spaceBetweenContactLines = 1;
        private const Int32 spaceBetweenAddressLines = 1;
        /// <summary>
        /// Side of the square box the photo is scaled into, so the photo's longer side ends up this
        /// many units long.
        /// </summary>
        private const Int32 imageSize = 75;

        /// <summary>
        /// One document serves every card. setPrinter sets its printer name, and print attaches the
        /// page handler.
        /// </summary>
        PrintDocument docToPrint = new PrintDocument();
        /// <summary>
        /// The result IOMEM.send_command is compared with to count a printer command as successful.
        /// </summary>
        private const int ReturnOk = 0;
        /// <summary>
        /// Milliseconds the print wait thread sleeps before it starts polling the printer.
        /// </summary>
        private const int check_printing_complete = 20000;
        /// <summary>
        /// FormatDesFire goes on only when the format dialog's resultat equals FORMAT_OK.
        /// </summary>
        private const int FORMAT_OK = 1;
        private const int FORMAT_KO = 2;

        /// <summary>
        /// Holds the user's entries. It supplies both the NDEF message written to the tag and the
        /// fields printed on the card.
        /// </summary>
        private RtdVCardControl VCardControl;
        /// <summary>
        /// Worker thread for the latest tag write. It is replaced on each call to Encode_VCard.
        /// </summary>
        private System.Threading.Thread cardthread;
        /// <summary>
        /// Printer name passed to every IOMEM command. Only setPrinter assigns it.
        /// </summary>
        private string Printer;
        /// <summary>
        /// Dim overlay kept behind a modal dialog while it is open, then disposed and cleared.
        /// </summary>
        private ShadowForm shade;
        /// <summary>
        /// Cleared at the start of each card and set once a DESFire format succeeds. It lets
        /// onTagRecognized skip the preparation and emptiness checks on the second pass.
        /// </summary>
        private bool tag_has_been_formatted;

        private System.Windows.Forms.ToolStripMenuItem cardInsertToolStripMenuItem;
        private System.Windows.Forms.Label lPrinter;
        private System.Windows.Forms.Label lReader;
        private System.Windows.Forms.ToolStripMenuItem firmwareVersionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ejectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Windows.Forms.Button bPrintAndEncode;
        private System.Windows.Forms.Panel pMain;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Signature used to post a write result back onto the UI thread.
        /// </summary>
        private delegate void onTagWrittenInvoker(bool res);

        /// <summary>
        /// Builds the designer controls, then puts the vCard editor in the main panel and sends
        /// Trace output to a console window.
        /// </summary>
        public MainForm() {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();

            VCardControl = new RtdVCardControl();
            VCardControl.Visible = true;
            VCardControl.Dock = DockStyle.Fill;
            // The editor fills pMain, so the panel's designer size sets the editor's area.
            pMain.Controls.Add(VCardControl);

            SystemConsole.Show();
            // With this listener, the Trace.WriteLine calls in the encoding and printing steps
            // show in the console opened just before.
            Trace.Listeners.Add(new ConsoleTraceListener());
        }

/**
 *  Event handler when the form is shown for the first time
 *  the purpose is to let the user select the card reader
 *  and the printer he wants to use.
 *  If no printer or no reader is selected the application
 *  can't work and will exit.
 */
        private void MainFormShown(object sender, EventArgs e) {
            // Reader selection. The dialog only runs when a new ReaderSelectForm reports no reader
            // already selected.
            ReaderSelectForm rsf = new ReaderSelectForm();
            if(rsf.SelectedReader == null) {
                rsf.Preselect("SpringCard|tactless");
                // Keeps reopening the selector until a reader is chosen. The No button is the
                // default, so Enter on the question reopens the selector instead of quitting.
                while(true) {
                    rsf.ShowDialog();
                    if(rsf.SelectedReader != null) break;
                    if(MessageBox.Show("This application can't run without a reader. Do you want to leave the application now ?", "No reader selected", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
                        // Return straight after closing, so the printer setup below never runs on
                        // a form that is being disposed.
                        CloseApplication();
                        return;
                    }
                }
            }
            setReader(rsf.SelectedReader);
            
            // A printer name saved by an earlier setPrinter skips the dialog. Null or empty means
            // no printer is saved yet.
            Settings s = new Settings();

            if (s.Printer != null && !s.Printer.Equals(""))
            {
                setPrinter(s.Printer); // gets back the last setting
            }
            else
            {
                // Retry reopens the print dialog and Cancel quits. The loop ends only with a
                // chosen printer or a closed application.
                while (true)
                {
                    if (printDialog1.ShowDialog() == DialogResult.OK)
                    {
                        setPrinter(printDialog1.PrinterSettings.PrinterName);
                        break;
                    }
                    if (MessageBox.Show("This program needs a printer to work. Please choose a printer or the program will end", "No printer", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        CloseApplication();
                        return;

                    }
                }
                
            }
        }
/**
 * Evenet handler for the click on the Print and Encode button
*/

        private void BPrintAndEncodeClick(object sender, EventArgs e) {
            // Nothing touches the printer unless the form content passes validation, and no card is
            // fed while another one is still being processed (written, then printed).
            if(!processing_card && VCardControl.ValidateUserContent()) take_another_card();
        }
/*
 * Checks feeder has cards and positions a card under the encoder
 * If card present calls Launch_encoding_process to get the card encoded
 */

        void take_another_card() {
            // The previous card's processing ends here, before the feeder check, so the guard in
            // Launch_encoding_process never blocks a freshly loaded card and an empty feeder
            // leaves Encode and Print free.
            processing_card = false;
            // The feeder check comes first, so an empty feeder ends the chain of cards with one
            // message.
            if(!check_card_in_feeder()) {
                MessageBox.Show("No more card in feeder", "Feeder empty", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // If loading fails, the card is ejected but no next card is fed, so the chain stops
            // until the button is pressed again.
            if(position_card_under_encoder() != ReturnOk) {
                MessageBox.Show("Error while loading card", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else Launch_encoding_process();
        }

        /// <summary>
        /// Checks the reader, the card and the guard flag, opens a channel and identifies the tag.
        /// Then it hands over to onTagRecognized or rejects the card. Each rejection ejects the
        /// card and calls take_another_card directly, so every rejected card in a row adds a nested
        /// call until a card is accepted or the feeder is empty.
        /// </summary>
        void Launch_encoding_process() {
            Trace.WriteLine("---------------- Launching encoding process ----------------");
            // Cleared so that a format result from an earlier card cannot skip this card's checks.
            tag_has_been_formatted = false;
            // First, check if a Crazy Writer can be seen on the PC
            if(reader == null) {
                MessageBox.Show("No Crazy Writer has been found.\r\nPlease make sure your printer is connected and the Crazy Writer doesn't work in Legacy mode (through a virutal COM port).\r\nIf this is the case, please check the pin on your encoder: Pins 1 and 3 should be ON - Pins 2 and 4 should be OFF ", "No Crazy Writer found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Then, check if a card is present in the reader
            if(!reader.CardPresent) {
                Trace.WriteLine("No card");
                processing_card = false;
                MessageBox.Show("No Tag is present in the reader.\r\nThe inserted card may not be a contactless smartcard or the selected reader may not be the right one.", "No Tag Found", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                take_another_card();
                return;
            }
            // Then, check if this card is already being processed
            if(processing_card) {
                Trace.WriteLine("Can't encode card : a card is already being processed");
                return;
            }
            // Then, analyze the card
            processing_card = true;
            String reason;
            // A fresh channel is opened for each card, once the previous one is released.
            // Recognition needs a connected channel.
            if(scard != null) scard.Disconnect();
            scard = new SCardChannel(reader);
            if(!scard.Connect()) {
                SystemConsole.Verbose("Can't connected to the card");
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                take_another_card();
                return;
            }
            SystemConsole.Verbose("Is the card a NFC Forum Tag ???");
            // A false result is only logged. The code goes on to look at nfc_tag and
            // Desfire_formatable, because an unrecognised card may still be formatable.
            if(!(NfcTag.Recognize(scard, out nfc_tag, out reason, out Desfire_formatable))) SystemConsole.Verbose("Unrecognized or unsupported tag");
            if(nfc_tag != null) {
                // Locked tags cannot take new content, so they are ejected before any format or
                // overwrite prompt.
                if(!nfc_tag.IsLocked())
                    onTagRecognized();
                else {
                    MessageBox.Show("This tag is locked. It is not supported by this application", "Locked tag", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    processing_card = false;
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    take_another_card();
                    return;
                }
            }
            else {
                // The card is wrapped as an NfcTagType4Desfire over the same channel, so the
                // preparation step can offer to format it.
                if(Desfire_formatable) {
                    nfc_tag = new SpringCardNFC.NfcTagType4Desfire(scard);
                    onTagRecognized();
                }
                else {
                    MessageBox.Show("The card is not supported by this application", "Non-supported card", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    processing_card = false;
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    take_another_card();
                    return;
                }
            }
        }
/**
 * Called when the card is ready after being process. So the card can be encoded
 */
        public void onTagRecognized() {
            // Reached twice for a formatted DESFire card. The first pass, from
            // Launch_encoding_process, runs the checks. The second pass, from FormatDesFire with
            // the flag set, goes straight to encoding.
            if(tag_has_been_formatted)
                Encode_VCard();
            else {
                // The flag stays false through the preparation and emptiness checks and their
                // dialogs. Encode_VCard sets it again just before the write starts.
                processing_card = false;
                check_if_tag_is_prepared();
            }
        }

/**
 * This function is here to check that the card can be encoded i.e.
 * that the card structure is ready to accept encoding of NDEF contents.
 */

        void check_if_tag_is_prepared() {
            // A formatted tag skips formatting and goes to the emptiness check.
            if(nfc_tag.IsFormatted())
                check_if_tag_is_empty();
            else if(nfc_tag.IsFormattable()) {
                Settings s = new Settings();
                // The saved Prepare setting picks the action. Null, "Ask" or empty asks the user,
                // "Never" rejects the card, and "Always" formats without asking. Any other value
                // matches no branch, so nothing more happens to this card and no next card is fed.
                String prepare_behaviour = s.ReadRegister("Prepare");
                if(prepare_behaviour == null) {
                    ConfirmationForm cf = new ConfirmationForm();
                    cf.MainForm = this;
                    cf.Text = "Format the card ?";
                    cf.label_content = "The tag is not prepared.\r\n\r\nPlease confirm that you want to format it first and then encode its content.";
                    cf.type = "CC";
                    // OK formats and goes on, and Cancel ejects and feeds the next card. Any other
                    // dialog result matches neither test.
                    DialogResult re = cf.ShowDialog();
                    if(re == DialogResult.OK) {
                        // Type 4 tags are formatted through the DESFire dialog, which comes back
                        // through onTagRecognized. Other tags are formatted in place, then checked
                        // for content.
                        if(nfc_tag is SpringCardNFC.NfcTagType4)
                            FormatDesFire(nfc_tag);
                        else {
                            // A failed format shows a message and feeds the next card.
                            if(!nfc_tag.Format()) {
                                Trace.WriteLine("Error formating the tag");
                                MessageBox.Show("The tag can't be formatted", "Format KO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                take_another_card();
                                return;
                            }
                            check_if_tag_is_empty();
                        }
                    }
                    if(re == DialogResult.Cancel) {
                        Trace.WriteLine("Non formatted tag: encoding cancelled by user");
                        if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        take_another_card();
                    }
                }
                else if(prepare_behaviour.Equals("Ask") || prepare_behaviour.Equals("")) {
                    ConfirmationForm cf = new ConfirmationForm();
                    cf.MainForm = this;
                    cf.Text = "Format the card ?";
                    cf.label_content = "The tag is not prepared.\r\n\r\nPlease confirm that you want to format it first and then encode its content.";
                    cf.type = "CC";
                    DialogResult re = cf.ShowDialog();
                    if(re == DialogResult.OK) {
                        if(nfc_tag is SpringCardNFC.NfcTagType4)
                            FormatDesFire(nfc_tag);
                        else {
                            if(!nfc_tag.Format()) {
                                Trace.WriteLine("Error formating the tag");
                                MessageBox.Show("The tag can't be formatted", "Format KO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                take_another_card();
                                return;
                            }
                            check_if_tag_is_empty();
                        }
                    }
                    if(re == DialogResult.Cancel) {
                        Trace.WriteLine("Non formatted tag: encoding cancelled by user");
                        if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        take_another_card();
                    }
                }
                else if(prepare_behaviour.Equals("Never")) {
                    Trace.WriteLine("Default behaviour chosen by the user: don't prepare a card which doesn't have CC bytes set.");
                    MessageBox.Show("The tag is not prepared.\r\nYour current settings do not allow formatting and encoding a non-prepared tag.", "Non-prepared Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    take_another_card();
                }
                else if(prepare_behaviour.Equals("Always")) {
                    if(nfc_tag is SpringCardNFC.NfcTagType4)
                        FormatDesFire(nfc_tag);
                    else {
                        if(!nfc_tag.Format()) {
                            Trace.WriteLine("Error formating the tag");
                            MessageBox.Show("The tag can't be formatted", "Format KO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            take_another_card();
                            return;
                        }
                        check_if_tag_is_empty();
                    }
                }
            }
            else {
                // The tag is neither formatted nor formattable, so it cannot hold NDEF content and
                // is rejected.
                MessageBox.Show("The tag is not prepared and cannot be formatted with this application.\r\nTherefore, it cannot be encoded.", "Non-prepared Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                take_another_card();
            }
        }

        /// <summary>
        /// Formats the card through a separate dialog that works from a reader index. On success it
        /// reconnects, identifies the tag again and calls onTagRecognized with
        /// tag_has_been_formatted set. On any other dialog result the method just returns, so the
        /// card stays in place and no next card is fed.
        /// </summary>
        void FormatDesFire(SpringCardNFC.NfcTag tag) {
            Int32 readerindex = 0;
            // Matches the chosen reader's name against the PC/SC reader list. The last match wins,
            // and if none matches the index stays 0.
            for(Int32 i = 0; i < SCARD.Readers.Length; i++ ) {
                if(SCARD.Readers[i].Equals(reader.Name)) readerindex = i;
            }
            DesfireFormatForm dff = new DesfireFormatForm(readerindex);
            dff.ShowDialog();
            if(dff.resultat == FORMAT_OK) {
                tag_has_been_formatted = true;
                // The card is marked busy again for the encoding that follows.
                processing_card = true;
                Trace.WriteLine("DESFire EV1: Format OK");
                String reason;
                // The old channel is dropped and a new one opened, so the tag is identified afresh
                // in its formatted state.
                scard.Disconnect();
                scard = new SCardChannel(reader);
                if(!scard.Connect()) {
                    SystemConsole.Verbose("Can't connected to the card");
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    take_another_card();
                    return;
                }
                // The Recognize result is not checked here. Encode_VCard tests IsFormatted and
                // IsLocked on the new tag before it writes.
                NfcTag.Recognize(scard, out nfc_tag, out reason, out Desfire_formatable);
                onTagRecognized();
            }
        }
/**
 * This function is here to check that the tag contains actual vcard data or not.
 * Depending on the user's settings, it will encode the card if it is not empty,
 * prompt the user to ask if he wants to overwrite the contents, or not encode it at all.
 */
        void check_if_tag_is_empty() {
            // An empty tag is encoded with no prompt. Otherwise the saved Overwrite setting
            // decides, with the same values and meanings as Prepare in check_if_tag_is_prepared.
            if(nfc_tag.IsEmpty())
                Encode_VCard();
            else {
                Settings s = new Settings();
                String action = s.ReadRegister("Overwrite");
                if(action == null) {
                    ConfirmationForm cf = new ConfirmationForm();
                    cf.MainForm = this;
                    cf.Text = "Overwrite the card's content ?";
                    cf.label_content = "Card is not empty.\r\n\r\nPlease confirm that you want to overwrite the existing content of this card with the new content.";
                    cf.type = "Empty_card";
                    DialogResult re = cf.ShowDialog();
                    if(re == DialogResult.OK) Encode_VCard();
                    if(re == DialogResult.Cancel) {
                        Trace.WriteLine("Card not empty: encoding cancelled by user");
                        if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        take_another_card();
                    }
                }
                else if(action.Equals("Ask") || action.Equals("")) {
                    ConfirmationForm cf = new ConfirmationForm();
                    cf.MainForm = this;
                    cf.Text = "Overwrite the card's content ?";
                    cf.label_content = "Card is not empty.\r\n\r\nPlease confirm that you want to overwrite the existing content of this card with the new content.";
                    cf.type = "Empty_card";
                    DialogResult re = cf.ShowDialog();
                    if(re == DialogResult.OK) Encode_VCard();
                    if(re == DialogResult.Cancel) {
                        Trace.WriteLine("Card not empty: encoding cancelled by user");
                        if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        take_another_card();
                    }
                }
                else if(action.Equals("Never")) {
                    Trace.WriteLine("Default behaviour chosen by the user: don't overwrite a non-empty card.");
                    MessageBox.Show("Card is not empty.\r\n Your current settings do not allow overwriting a non-empty card.", "Non-empty Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    take_another_card();
                }
                else if(action.Equals("Always")) {
                    // Overwrites without asking.
                    Encode_VCard();
                }
            }
        }

        /// <summary>
        /// Checks the tag again because this is also reached straight after a DESFire format. Then
        /// it builds the NDEF content, checks it fits and starts the write on a worker thread.
        /// </summary>
        void Encode_VCard() {
            if(!(nfc_tag.IsFormatted() && (!nfc_tag.IsLocked()))) {
                MessageBox.Show("The card is not writable.", "Card not_writable", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                take_another_card();
            }
            else {
                // A null message from the form stops the chain. The card is ejected but no next
                // card is fed.
                Ndef content = VCardControl.GetContent();
                if(content == null) {
                    MessageBox.Show("Failed to create the NDEF message to be written onto the Tag");
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The tag's content list is emptied, so the written tag holds exactly this one
                // message.
                nfc_tag.Content.Clear();
                nfc_tag.Content.Add(content);
                // Example: with a capacity of 137 and a content size of 200, the message reads
                // "The capacity of the Tag is 137B, but the content you're trying to write makes
                // 200B". The card is ejected and the next one fed.
                long content_size = nfc_tag.ContentSize();
                long tag_capacity = nfc_tag.Capacity();
                if(content_size > tag_capacity) {
                    MessageBox.Show("The capacity of the Tag is " + tag_capacity + "B, but the content you're trying to write makes " + content_size + "B", "This Tag is too small");
                    if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    processing_card = false;
                    take_another_card();
                    return;
                }

                // The write runs off the UI thread so the window stays responsive. The card is being
                // processed until the result comes back through onTagWritten.
                processing_card = true;
                cardthread = new Thread(card_write_proc);
                // The tag is passed as the thread argument. card_write_proc works on this object,
                // not on the field.
                cardthread.Start(nfc_tag);
            }
        }

        /// <summary>
        /// Worker thread body. It writes the tag and posts the result to onTagWritten on the UI
        /// thread. Only a non-null NfcTag is written; for anything else the thread returns without
        /// posting a result.
        /// </summary>
        private void card_write_proc(Object _tag) {
            if(_tag == null) return;
            if(!(_tag is NfcTag)) return;
            NfcTag tag = _tag as SpringCardNFC.NfcTag;
            if(!tag.Write()) {
                // BeginInvoke queues the callback on the UI thread and returns at once, so the
                // worker ends without waiting for dialogs.
                this.BeginInvoke(new onTagWrittenInvoker(onTagWritten), new object[] { false });
                return;
            }
            this.BeginInvoke(new onTagWrittenInvoker(onTagWritten), new object[] { true });
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it posts itself with the same result
        /// and returns, so the dialogs and printing below always run on the UI thread.
        /// </summary>
        public void onTagWritten(bool res) {
            if(this.InvokeRequired) {
                this.BeginInvoke(new onTagWrittenInvoker(onTagWritten), new object[] { res });
                return;
            }
            // The write has finished either way. A written card is processed again while it prints.
            processing_card = false;
            // A failed write ejects the card and feeds the next one. Success goes on to print the
            // card.
            if(!res) {
                MessageBox.Show("Encoding has not been performed", "Error while encoding", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
                take_another_card();
            }
            else print();
        }

        /// <summary>
        /// PrintPage handler that lays out the card. The fields are read from the form at print
        /// time. Name and job title are centred on the card, the company sits above them, contact
        /// details go at the bottom left, the address at the bottom right and the photo at the top
        /// right.
        /// </summary>
        void formatBusinessCard(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
            SpringCardNFC.RtdVCard rtd = VCardControl.GetContentEx();

            Font NameFont = new Font("Arial", 16, FontStyle.Regular);
            Font JobTitleFont = new Font("Arial", 14, FontStyle.Regular);
            Font ContactFont = new Font("Arial", 10, FontStyle.Regular);
            Font AddFont = new Font("Arial", 8, FontStyle.Regular);

            float height;

            // After a 90° rotation a point (x, y) appears at (−y, x). The card's printable area is
            // therefore x from 0 to CardHeight and y from −CardWidth to 0, which is why every y
            // below is negative.
            e.Graphics.RotateTransform(90);

            String fullname = rtd.First_name + " " + rtd.Family_name.ToUpper();
            SizeF namestringsize = e.Graphics.MeasureString(fullname, NameFont);
            String jobinfo = rtd.Title;
            SizeF jobstringsize = e.Graphics.MeasureString(jobinfo, JobTitleFont);
            // Total height of the centred block: name line, job title line and the gap between
            // them.
            height = namestringsize.Height + jobstringsize.Height + spaceBetweenCenterLines;

            // Centred on the long edge. Example: a name 140 wide starts at (340 − 140) / 2 = 100.
            Single xPosOfNameL = (CardHeight - namestringsize.Width) / 2;
            Single xPosOfJobTitleL = (CardHeight - jobstringsize.Width) / 2;
            // Centres the block on the short edge. Example: a block height of 50 gives −(216 − 50)
            // / 2 − 50 = −133, so the block spans −133 to −83, around the midpoint −108.
            Single yPosOfNameL = -(CardWidth - height) / 2 - height;
            Single yPosOfJobTitleL = yPosOfNameL + namestringsize.Height + spaceBetweenCenterLines;

            String company = rtd.Company.ToUpper();
            SizeF companystringsize = e.Graphics.MeasureString(company, JobTitleFont);
            Single xPosOfCompany = border;
            // Centres the company line between the top edge at −CardWidth and the top of the name.
            // Example: with the name at −133, the midpoint is −216 + 83 / 2 = −174.5, less half
            // the company line's height.
            Single yPosOfCompany = -CardWidth + (CardWidth + yPosOfNameL) / 2 - companystringsize.Height / 2;

            // Contact Information
            String tel = "";
            String fax = "";

            // Empty phone or fax fields leave the label string empty instead of printing a bare
            // "Tel: " or "Fax: ".
            if(!rtd.Business_phone.Equals("")) tel = "Tel: " + rtd.Business_phone;
            if(!rtd.Fax.Equals("")) fax = "Fax: " + rtd.Fax;
            String email = rtd.Email;
            SizeF telstringsize = e.Graphics.MeasureString(tel, ContactFont);
            SizeF faxstringsize = e.Graphics.MeasureString(fax, ContactFont);
            SizeF mailstringsize = e.Graphics.MeasureString(email, ContactFont);
            // Height of the three contact lines and their two gaps. It is used to anchor the block
            // so its bottom sits a border above the card's bottom edge.
            height = telstringsize.Height + faxstringsize.Height + mailstringsize.Height + spaceBetweenContactLines * 2;

            Single xPosOfTelL = border;
            Single yPosOfTelL = -border - height;

            Single xPosOfFaxL = border;
            Single yPosOfFaxL = yPosOfTelL + telstringsize.Height + spaceBetweenContactLines;

            Single xPosOfEmailL = border;
            Single yPosOfEmailL = yPosOfFaxL + faxstringsize.Height + spaceBetweenContactLines;

            // Pro Address Information
            String adrbureau1 = rtd.Pro_Address1;
            String adrbureau2 = rtd.Pro_Address2;
            // Post code and town share the third address line.
            String adrbureau3 = rtd.Pro_Post_Code + " " + rtd.Pro_Town;
            String adrbureau4 = rtd.Pro_Country.ToUpper();
            SizeF adrbureau1size = e.Graphics.MeasureString(adrbureau1, AddFont);
            SizeF adrbureau2size = e.Graphics.MeasureString(adrbureau2, AddFont);
            SizeF adrbureau3size = e.Graphics.MeasureString(adrbureau3, AddFont);
            SizeF adrbureau4size = e.Graphics.MeasureString(adrbureau4, AddFont);

            Single Photo_xOffset = 0;
            Single Photo_yOffset = 0;

            // Photo taken from the vCard. When it is null, no photo is placed.
            Image base64img = VCardControl.Base64ToImage(rtd.get_photo());
            Image img = null;
            // copy the image and then resizes the copy. At the end of the process, it will
            // be printed in the card
            if(base64img != null) {
                // Scales so the photo's longer side becomes imageSize while keeping its aspect.
                // Example: 150×100 gives ratios 2 and 1.33. The larger ratio, 2, is used, giving
                // 75×50.
                float imageRatio = (float)base64img.Width / imageSize;
                float imageRatio2 = (float)base64img.Height / imageSize;
                float newWidth;
                float newHeight;
                if(imageRatio < imageRatio2) {
                    newWidth = base64img.Width / imageRatio2;
                    newHeight = base64img.Height / imageRatio2;
                }
                else {
                    newWidth = base64img.Width / imageRatio;
                    newHeight = base64img.Height / imageRatio;
                }

                // Resized copy that is drawn. Both it and the decoded image are disposed at the
                // end of the handler.
                img = new Bitmap(base64img, new Size((Int32)newWidth, (Int32)newHeight));

                if(img != null) {
                    // Give Offset to insert picture in white border
                    if(img.Width == img.Height) {
                        Photo_xOffset = CardHeight - border - img.Width;
                        Photo_yOffset = -CardWidth + border;
                    }
                    // if picture is too small in height offset to center in both axis x and y
                    else if(img.Height < img.Width) {
                        Photo_xOffset = CardHeight - border - img.Width;
                        // Example: a 75×50 photo gets x = 340 − 10 − 75 = 255 and y = −216 + 10 +
                        // 25 / 2 = −194, because integer division drops the half.
                        Photo_yOffset = -CardWidth + border + (img.Width - img.Height) / 2;
                        // if picture is too small in width offset to center in both axis x and y
                    }
                    else if(img.Height > img.Width) {
                        // A tall photo is moved left by half the width it lacks, so it sits in the
                        // middle of the box.
                        Photo_xOffset = CardHeight - border - img.Width - (img.Height - img.Width) / 2;
                        Photo_yOffset = -CardWidth + border;
                    }
                }
            }



            e.Graphics.DrawString(fullname, NameFont, Brushes.Black, xPosOfNameL, yPosOfNameL);
            e.Graphics.DrawString(jobinfo, JobTitleFont, Brushes.Black, xPosOfJobTitleL, yPosOfJobTitleL);

            e.Graphics.DrawString(tel, ContactFont, Brushes.Black, xPosOfTelL, yPosOfTelL);
            e.Graphics.DrawString(fax, ContactFont, Brushes.Black, xPosOfFaxL, yPosOfFaxL);
            e.Graphics.DrawString(email, ContactFont, Brushes.Black, xPosOfEmailL, yPosOfEmailL);

            Single xPosOfAdressBureau1;
            Single xPosOfAdressBureau2;
            Single xPosOfAdressBureau3;
            Single xPosOfAdressBureau4;
            Single yPosOfAdressBureau1;
            Single yPosOfAdressBureau2;
            Single yPosOfAdressBureau3;
            Single yPosOfAdressBureau4;

            // An empty second address line is left out, so the remaining three lines close up.
            // Every line is right-aligned a border in from the right edge.
            if(adrbureau2.Equals("")) {
                height = adrbureau1size.Height + adrbureau3size.Height + adrbureau4size.Height + spaceBetweenAddressLines * 2;
                xPosOfAdressBureau1 = CardHeight - adrbureau1size.Width - border;
                // Anchored so the address block ends a border above the card's bottom edge, level
                // with the contact block.
                yPosOfAdressBureau1 = -border - height;
                xPosOfAdressBureau3 = CardHeight - adrbureau3size.Width - border;
                yPosOfAdressBureau3 = yPosOfAdressBureau1 + adrbureau1size.Height + spaceBetweenAddressLines;
                xPosOfAdressBureau4 = CardHeight - adrbureau4size.Width - border;
                yPosOfAdressBureau4 = yPosOfAdressBureau3 + adrbureau3size.Height + spaceBetweenAddressLines;

                e.Graphics.DrawString(adrbureau1, AddFont, Brushes.Black, xPosOfAdressBureau1, yPosOfAdressBureau1);
                e.Graphics.DrawString(adrbureau3, AddFont, Brushes.Black, xPosOfAdressBureau3, yPosOfAdressBureau3);
                e.Graphics.DrawString(adrbureau4, AddFont, Brushes.Black, xPosOfAdressBureau4, yPosOfAdressBureau4);
            }
            else {
                // Four lines and three gaps, anchored the same way.
                height = adrbureau1size.Height + adrbureau2size.Height + adrbureau3size.Height + adrbureau4size.Height + (spaceBetweenAddressLines * 3);
                xPosOfAdressBureau1 = CardHeight - adrbureau1size.Width - border;
                yPosOfAdressBureau1 = -border - height;

                xPosOfAdressBureau2 = CardHeight - adrbureau2size.Width - border;
                yPosOfAdressBureau2 = yPosOfAdressBureau1 + adrbureau1size.Height + spaceBetweenAddressLines;

                xPosOfAdressBureau3 = CardHeight - adrbureau3size.Width - border;
                yPosOfAdressBureau3 = yPosOfAdressBureau2 + adrbureau2size.Height + spaceBetweenAddressLines;

                xPosOfAdressBureau4 = CardHeight - adrbureau4size.Width - border;
                yPosOfAdressBureau4 = yPosOfAdressBureau3 + adrbureau3size.Height + spaceBetweenAddressLines;

                e.Graphics.DrawString(adrbureau1, AddFont, Brushes.Black, xPosOfAdressBureau1, yPosOfAdressBureau1);
                e.Graphics.DrawString(adrbureau2, AddFont, Brushes.Black, xPosOfAdressBureau2, yPosOfAdressBureau2);
                e.Graphics.DrawString(adrbureau3, AddFont, Brushes.Black, xPosOfAdressBureau3, yPosOfAdressBureau3);
                e.Graphics.DrawString(adrbureau4, AddFont, Brushes.Black, xPosOfAdressBureau4, yPosOfAdressBureau4);
            }


            /*******************  Insert Image into the white border *******************/
            if(base64img != null) {
                if(img != null) {
                    e.Graphics.DrawImage(img, (int)Photo_xOffset, (int)Photo_yOffset);
                }
            }

            e.Graphics.DrawString(company, JobTitleFont, Brushes.Black, xPosOfCompany, yPosOfCompany);

            // Each card prints a single page.
            e.HasMorePages = false;
            // The fonts and images are created for each page and released here once the page has
            // been drawn.
            NameFont.Dispose();
            JobTitleFont.Dispose();
            ContactFont.Dispose();
            AddFont.Dispose();
            if(img != null) img.Dispose();
            if(base64img != null) base64img.Dispose();
        }
        /// <summary>
        /// Prints the card, then waits at least 20 s on a background thread, so the window keeps
        /// responding. It then polls the printer with "Rfv" once a second, up to 40 times, and
        /// feeds the next card on the UI thread on the first ReturnOk reply. The card is being
        /// processed until then.
        /// </summary>
        void print() {
            // Queues the page, then waits on a background thread so the UI stays responsive. The
            // flag stays set until the next card is fed or the wait gives up.
            Trace.WriteLine("---------------- Printing ----------------");
            // The handler is removed before it is added, so each page is laid out once however
            // many cards the same PrintDocument has printed.
            docToPrint.PrintPage -= new PrintPageEventHandler(formatBusinessCard);
            docToPrint.PrintPage += new PrintPageEventHandler(formatBusinessCard);
            printDialog1.Document = docToPrint;
            docToPrint.Print();
            processing_card = true;
            Thread wait = new Thread(delegate() {
                Thread.Sleep(check_printing_complete);
                for(int t = 0; t < 40; t += 1) {
                    // The first command that returns ReturnOk ends the wait and feeds the next
                    // card on the UI thread.
                    if(IOMEM.send_command(Printer, "Rfv") == ReturnOk) {
                        this.BeginInvoke(new MethodInvoker(take_another_card));
                        return;
                    }
                    Thread.Sleep(1000);
                }
                // After the 20 s wait and 40 failed polls a second apart, roughly 60 s in all, the
                // card is marked done and the chain stops with a message.
                this.BeginInvoke(new MethodInvoker(delegate() {
                    processing_card = false;
                    MessageBox.Show("No response from the printer after 60 seconds", "No response", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            });
            // Background, so a pending wait does not keep the process alive once the window
            // closes.
            wait.IsBackground = true;
            wait.Start();
        }

        /// <summary>
        /// True only when the printer's answer is exactly "CARD". Any other answer counts as an
        /// empty feeder.
        /// </summary>
        public bool check_card_in_feeder() {
            String ret = IOMEM.get_printer_answer(this.Printer, "Rlr;f");
            if(ret.Equals("CARD")) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Returns the raw command result. take_another_card compares it with ReturnOk, and the
        /// Card Insert menu item ignores it.
        /// </summary>
        public int position_card_under_encoder() {
            return IOMEM.send_command(this.Printer, "Sic");
        }

        /// <summary>
        /// True only when the command returns ReturnOk. Every caller shows an error message on
        /// false.
        /// </summary>
        public bool eject_card() {
            if(IOMEM.send_command(this.Printer, "Se") == ReturnOk) {
                return true;
            }
            else {
                return false;
            }
        }

        /* Menus methods */

        void EjectToolStripMenuItemClick(object sender, EventArgs e) {
            if(!eject_card()) MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        void FirmwareVersionToolStripMenuItemClick(object sender, EventArgs e) {
            String answer = IOMEM.get_printer_answer(this.Printer, "Rfv");
            MessageBox.Show("Printer: " + this.Printer + "\r\nFirmware Version: " + answer, "Version", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        void CardInsertToolStripMenuItemClick(object sender, EventArgs e) {
            // Only loads a card. No encoding starts, and the return code is not checked.
            position_card_under_encoder();
        }

        void ChangeSettingsToolStripMenuItemClick(object sender, EventArgs e) {
            ChangeSettings();
        }

        /// <summary>
        /// Shows the settings dialog modally over a dimmed window. The overlay is disposed once the
        /// dialog closes.
        /// </summary>
        void ChangeSettings() {
            shade = new ShadowForm();
            shade.ShowShadow(this);
            SettingsFrm frmSettingsForm = new SettingsFrm(this);
            frmSettingsForm.ShowDialog();

            shade.Dispose();
            shade = null;
        }

        /// <summary>
        /// Opens the selector with the current reader name from the label. A null selection keeps
        /// the current reader.
        /// </summary>
        void LReaderClick(object sender, EventArgs e) {
            ReaderSelectForm rsf = new ReaderSelectForm();
            rsf.SelectedReader = lReader.Text;
            rsf.ShowDialog();
            if (rsf.SelectedReader != null) setReader(rsf.SelectedReader);
        }

        /// <summary>
        /// Same loop as at startup. Cancel closes the whole application even when a printer is
        /// already set.
        /// </summary>
        void LPrinterClick(object sender, EventArgs e)
        {
            while (true)
            {
                if (printDialog1.ShowDialog() == DialogResult.OK)
                {
                    setPrinter(printDialog1.PrinterSettings.PrinterName);
                    break;
                }
                if(MessageBox.Show("This program needs a printer to work. Please choose a printer or the program will end", "No printer", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    CloseApplication();
                    return;

                }
            }
        }

        /// <summary>
        /// Creates a reader object for the named reader and shows the name. Launch_encoding_process
        /// opens a channel from it for each card.
        /// </summary>
        public void setReader(String readerName)
        {
            reader = new SpringCardPCSC.SCardReader(readerName);
            lReader.Text = readerName;
        }

        /// <summary>
        /// Sends later IOMEM commands and print jobs to this printer and saves the name, so
        /// MainFormShown skips the print dialog at the next start.
        /// </summary>
        public void setPrinter(String printerName)
        {
            Printer = printerName;
            docToPrint.PrinterSettings.PrinterName = printerName;
            lPrinter.Text = printerName;
            Settings s = new Settings();
            s.Printer = printerName;
            s.Save();
        }

        /* Help */
        void AboutToolStripMenuItemClick(object sender, EventArgs e) {
            shade = new ShadowForm();
            shade.ShowShadow(this);
            AboutForm af = new AboutForm();
            // The DLL path is relative, so FileVersionInfo looks for it in the current directory.
            FileVersionInfo iomemDLLVersion = FileVersionInfo.GetVersionInfo("iomem.dll");
            af.setIomemVersion(iomemDLLVersion.FileVersion);
            // The firmware line comes from the printer's answer to the same command that the Read
            // Firmware Version menu item sends.
            af.setFirmWareVersion(IOMEM.get_printer_answer(this.Printer, "Rfv"));
            af.ShowDialog();
            shade.Dispose();
            shade = null;
        }

        void QuitToolStripMenuItemClick(object sender, EventArgs e) {
            CloseApplication();
        }

        /// <summary>
        /// Disconnects the card channel and stops the reader monitor before the form is closed and
        /// disposed. Both fields are cleared.
        /// </summary>
        private void CloseApplication() {
            if (scard != null) {
                scard.Disconnect();
                scard = null;
            }
            if (reader != null) {
                reader.StopMonitor();
                reader = null;
            }
            Close();
            Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Designer components are released only on an explicit dispose; the base class then
            // releases the form itself.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.pMain = new System.Windows.Forms.Panel();
            this.bPrintAndEncode = new System.Windows.Forms.Button();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ejectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lReader = new System.Windows.Forms.Label();
            this.lPrinter = new System.Windows.Forms.Label();
            this.cardInsertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pMain
            // 
            this.pMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.pMain.Location = new System.Drawing.Point(0, 24);
            this.pMain.Name = "pMain";
            this.pMain.Size = new System.Drawing.Size(602, 702);
            this.pMain.TabIndex = 0;
            // 
            // bPrintAndEncode
            // 
            this.bPrintAndEncode.Location = new System.Drawing.Point(438, 733);
            this.bPrintAndEncode.Name = "bPrintAndEncode";
            this.bPrintAndEncode.Size = new System.Drawing.Size(126, 23);
            this.bPrintAndEncode.TabIndex = 1;
            this.bPrintAndEncode.Text = "Encode and Print";
            this.bPrintAndEncode.UseVisualStyleBackColor = true;
            this.bPrintAndEncode.Click += new System.EventHandler(this.BPrintAndEncodeClick);
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.cardToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(602, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeSettingsToolStripMenuItem,
            this.quitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // changeSettingsToolStripMenuItem
            // 
            this.changeSettingsToolStripMenuItem.Name = "changeSettingsToolStripMenuItem";
            this.changeSettingsToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.changeSettingsToolStripMenuItem.Text = "Change Settings";
            this.changeSettingsToolStripMenuItem.Click += new System.EventHandler(this.ChangeSettingsToolStripMenuItemClick);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.QuitToolStripMenuItemClick);
            // 
            // cardToolStripMenuItem
            // 
            this.cardToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cardInsertToolStripMenuItem,
            this.ejectToolStripMenuItem,
            this.firmwareVersionToolStripMenuItem});
            this.cardToolStripMenuItem.Name = "cardToolStripMenuItem";
            this.cardToolStripMenuItem.Size = new System.Drawing.Size(113, 20);
            this.cardToolStripMenuItem.Text = "Direct commands";
            // 
            // ejectToolStripMenuItem
            // 
            this.ejectToolStripMenuItem.Name = "ejectToolStripMenuItem";
            this.ejectToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.ejectToolStripMenuItem.Text = "Card Eject";
            this.ejectToolStripMenuItem.Click += new System.EventHandler(this.EjectToolStripMenuItemClick);
            // 
            // firmwareVersionToolStripMenuItem
            // 
            this.firmwareVersionToolStripMenuItem.Name = "firmwareVersionToolStripMenuItem";
            this.firmwareVersionToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.firmwareVersionToolStripMenuItem.Text = "Read Firmware Version";
            this.firmwareVersionToolStripMenuItem.Click += new System.EventHandler(this.FirmwareVersionToolStripMenuItemClick);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
            // 
            // lReader
            // 
            this.lReader.AutoSize = true;
            this.lReader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lReader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lReader.Location = new System.Drawing.Point(189, 738);
            this.lReader.Name = "lReader";
            this.lReader.Size = new System.Drawing.Size(122, 13);
            this.lReader.TabIndex = 3;
            this.lReader.Text = "No Reader Selected";
            this.lReader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lReader.Click += new System.EventHandler(this.LReaderClick);
            // 
            // lPrinter
            // 
            this.lPrinter.AutoSize = true;
            this.lPrinter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lPrinter.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lPrinter.Location = new System.Drawing.Point(42, 738);
            this.lPrinter.Name = "lPrinter";
            this.lPrinter.Size = new System.Drawing.Size(118, 13);
            this.lPrinter.TabIndex = 4;
            this.lPrinter.Text = "No Printer Selected";
            this.lPrinter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lPrinter.Click += new System.EventHandler(this.LPrinterClick);
            // 
            // cardInsertToolStripMenuItem
            // 
            this.cardInsertToolStripMenuItem.Name = "cardInsertToolStripMenuItem";
            this.cardInsertToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.cardInsertToolStripMenuItem.Text = "Card Insert";
            this.cardInsertToolStripMenuItem.Click += new System.EventHandler(this.CardInsertToolStripMenuItemClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(602, 765);
            this.Controls.Add(this.lPrinter);
            this.Controls.Add(this.lReader);
            this.Controls.Add(this.bPrintAndEncode);
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "VCard demo for Pridalio";
            this.Shown += new System.EventHandler(this.MainFormShown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void ViewLogToolStripMenuItemClick(object sender, EventArgs e) {

        }



        private void ViewLogToolStripMenuItemDoubleClick(object sender, System.EventArgs e) {

        }
    }
}
