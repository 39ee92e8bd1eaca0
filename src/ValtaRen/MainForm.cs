using System;
using System.Text;
using System.Windows.Forms;
using SpringCardNFC;
using SpringCardPCSC;
using NortaZo;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using iomem = EVOLIS.IOMEM;


namespace ValtaRen
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// These are in the print graphics' default units of hundredths of an inch, so 340 x 216 is
		/// 3.4 x 2.16 inches. "Height" is the long side because the page is drawn rotated.
		/// </summary>
		private const int CardHeight = 340;
		private const int CardWidth = 216;
		private const int border = 10;
		private const int spaceBetweenCenterLines = 3;
		private const int spaceBetweenContactLines = 1;
		private const int spaceBetweenAddressLines = 1;
		private const int imageSize = 75;
		private const int ReturnOk = 0;
		private const int check_printing_complete = 20000;
		private const int FORMAT_OK = 1;
		private const int FORMAT_KO = 2;
		PrintDocument docToPrint = new PrintDocument();

		NfcVCardControl VCardControl;

        private SCardReader reader;
		private SCardChannel scard;
		private NfcTag NFCTag;
		private bool processing_card;
		private delegate void onTagRecognizedInvoker(bool res);
		private delegate void onTagWrittenInvoker(bool res);
		private String Printer;
		ShadowForm shade;
		string log_txt = "";
		bool tag_has_been_formatted= false;
		public bool IsLogFormOn = false;
		public LogForm log_box;

		public MainForm()
		{
			InitializeComponent();

			VCardControl = new NfcVCardControl();
			VCardControl.Visible = true;
			VCardControl.Dock = DockStyle.Fill;
			pMain.Controls.Add(VCardControl);

			// This routes the NFC library's log output into this form's log text.
			NfcBase.add_log = new NfcBase.delegate_log(add_log_text);
			
		}

		/// <summary>
        /// Event triggered when the app is fully loaded and visible
        /// </summary>
        private void MainFormShown(object sender, EventArgs e)
        {
            ReaderSelectForm ds = new ReaderSelectForm();

            if (ds.SelectedReader == null)
            {
                // Try to preselect a SpringCard contactless reader
                ds.Preselect("SpringCard|tactless");

                // Wait for a reader to be selected by the user
                while (true)
                {
                    ds.ShowDialog();
                    if (ds.SelectedReader == null)
                    {
                        // User said Cancel, warn him that the application cannot run without a reader
                        if (MessageBox.Show("This application can't run without a reader. Do you want to leave the application now ?", "No reader selected", MessageBoxButtons.YesNo,MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            CloseApplication();
                            return;
                        }
                    }
                    else
                        break;
                }
            }
			setReader(ds.SelectedReader);

			// Look for a default printer in the settings
			Settings sfile = new Settings();
			// A printer name saved by an earlier run skips the print dialog.
			if (sfile.Printer != null && !sfile.Printer.Equals("")) {
				setPrinter(sfile.Printer);
				return;
			}

			DialogResult result;
			do
			{
				result = printDialog1.ShowDialog();

				if (result == DialogResult.OK)
				{
					setPrinter(printDialog1.PrinterSettings.PrinterName);
					return;
				
				}
				// Retry shows the print dialog again. Cancel ends the loop and closes the
				// application.
				result = MessageBox.Show("This program needs a printer to work. Please choose a printer or the program will end", "No printer", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);

			} while (result!=DialogResult.Cancel);
			// User said Cancel, warn him that the application cannot run without a printer
			CloseApplication();

		}


		private void BPrintAndEncodeClick(object sender, EventArgs e)
		{
			// No card is fed while another one is still being processed (written, then printed).
			if (processing_card)
				return;
			if (!check_card_in_feeder())
			{
				MessageBox.Show("No card in feeder, or wrong printer.", "Feeder empty", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// A non-zero return means the card was not positioned. The card is ejected so the
			// transport is left empty.
			if(position_card_under_encoder() != ReturnOk)
			{
				MessageBox.Show("Error while loading card", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			Launch_encoding_process();
			
			
		}


		private void take_another_card()
		{
			if (!check_card_in_feeder())
			{
				// This ends the batch loop: the loop stops when the feeder is empty.
				MessageBox.Show("No more card in feeder", "Feeder empty", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			
			if (position_card_under_encoder() != ReturnOk)
			{
				MessageBox.Show("Error while loading card", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
				
			Launch_encoding_process();
			
			
		}


		private void Launch_encoding_process()
		{

			add_log_text("----------------------------------------------Launching encoding process------------------------------------------------");

			// This is cleared for every new card so a format done on a previous card cannot skip
			// the checks for this one.
			tag_has_been_formatted = false;
			if (reader == null)
			{
				MessageBox.Show("No Crazy Writer has been found.\r\nPlease make sure your printer is connected and the Crazy Writer doesn't work in Legacy mode (through a virutal COM port).\r\nIf this is the case, please check the pin on your encoder: Pins 1 and 3 should be ON - Pins 2 and 4 should be OFF ", "No Crazy Writer found", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Eject the card
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}

			// Test the presence of a card
			if (!reader.CardPresent)
			{
				add_log_text("No card");
				processing_card = false;
				MessageBox.Show("No Tag is present in the reader.\r\nThe inserted card may not be a contactless smartcard or the selected reader may not be the right one.", "No Tag Found", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				// Eject the card
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				
				// The bad card is ejected and the next one is loaded, so a batch keeps going past
				// cards without a tag.
				take_another_card();

				return;
			}


			// This check comes after the card-presence test, so a missing card is rejected even
			// while another card is being processed. From here on, every ending path of the
			// callbacks has to clear the flag.
			if (processing_card == true)
			{
				add_log_text("Can't encode card : a card is already being processed");
				return;
			}
			processing_card = true;

			if (NfcTag.IdentifyTagType(reader, ref NFCTag))
			{
				NFCTag.BackgroundRecognize(new NfcTag.BackgroundTerminated(onTagRecognized));
			}
			else
			{
				// No tag present
				MessageBox.Show("The card is not supported by this application", "Non-supported card", MessageBoxButtons.OK, MessageBoxIcon.Error);
				processing_card = false;

				// Eject the card
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				take_another_card();
				return;
			}

		}


		public void onTagRecognized(bool res)
		{
			// Background recognition calls back on a worker thread. BeginInvoke queues the call on
			// the UI thread and returns at once, so the dialogs and the card flow always run on
			// the UI thread.
			if (InvokeRequired)
			{
				// This function is called from a different thread: relaunch it on the good thread to update the GUI
				BeginInvoke(new onTagRecognizedInvoker(onTagRecognized), new object[] { res });
			}
			else
			{
				if (res)
				{
					// After FormatDesFire the tag is recognised a second time. That pass goes
					// straight to encoding, skipping the field, prepared and empty checks, and
					// processing_card stays true until onTagWritten.
					if (tag_has_been_formatted)
					{
						// We've just formatted the tag, no need to check if it's prepared
						Encode_VCard();
						return;
					}
					processing_card = false;
					process_tag_after_recognition();
				}
				else
				{
					// Tag not recognized
					MessageBox.Show("The tag is not compliant with NFC Forum specifications", "Non compliant tag", MessageBoxButtons.OK, MessageBoxIcon.Error);
					processing_card = false;
					add_log_text("Tag not recognized");
					// Eject the card
					if (!eject_card())
					{
						MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}


		private void process_tag_after_recognition()
		{
			if (VCardControl.CheckFields())
			{
				check_if_tag_is_prepared();
			}
			else
			{
				MessageBox.Show(VCardControl.Message, "Error on VCard", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				// Eject the card
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

		}


		private void check_if_tag_is_prepared()
		{
			if (NFCTag.IsPrepared())
			{
				// Check if tag is empty and encode the card
				check_if_tag_is_empty();
			}
			else
			{
				if (NFCTag.IsFormatable())
				{
					// Get settings for the "prepare" option
					Settings sfile = new Settings();
					// The stored value decides the action: null, "" and "Ask" ask the user, "Never"
					// refuses and ejects, and "Always" formats without asking. Formatting is only
					// offered for NfcTagType4 tags.
					String s = sfile.ReadRegister("Prepare");

					// If this value is not set, or set to ask, ask the user his preference
					if (s == null || s.Equals("") || s.Equals("Ask"))
					{
						ConfirmationForm cForm = new ConfirmationForm();
						cForm.MainForm = this;
						cForm.Text = "Format the card ?";

						cForm.label_content = "The tag is not prepared.\r\n\r\nPlease confirm that you want to format it first and then encode its content.";
						cForm.type = "CC";
						DialogResult result = cForm.ShowDialog();

						if (result == DialogResult.OK && (NFCTag is NfcTagType4))
						{
							FormatDesFire(NFCTag);
						}
							
						// Cancel option
						if (result == DialogResult.Cancel)
						{
							add_log_text("Non formatted tag: encoding cancelled by user");
							// Eject the card
							if (!eject_card())
							{
								MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							take_another_card();
							return;
						}
					}
					else
					{
						// Don't format: return without formatting
						if (s.Equals("Never"))
						{
							add_log_text("Default behaviour chosen by the user: don't prepare a card which doesn't have CC bytes set.");
							MessageBox.Show("The tag is not prepared.\r\nYour current settings do not allow formatting and encoding a non-prepared tag.", "Non-prepared Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
							// Eject the card
							if (!eject_card())
							{
								MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							take_another_card();
							return;
						}
						// Format default value: format then encode the card
						else if (s.Equals("Always") && (NFCTag is NfcTagType4))
						{
							FormatDesFire(NFCTag);
							return;
						}
					}
				}


				else
				{
					MessageBox.Show("The tag is not prepared and cannot be formatted with this application.\r\nTherefore, it cannot be encoded.", "Non-prepared Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					// Eject the card
					if (!eject_card())
					{
						MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					take_another_card();
				}	
			}
		}

		private void FormatDesFire(NfcTag tag)
		{
			int selectedchoice = 0;
			// This finds the position of the current reader in the PC/SC reader list so the format
			// form opens on the same reader. If the name is not found, index 0 is used.
			for (int i=0; i<SCARD.Readers.Length; i++)
			{
				if(SCARD.Readers[i].Equals(reader.Name))
					selectedchoice = i;
			}
			DesfireFormatForm frm = new DesfireFormatForm(selectedchoice);
			frm.ShowDialog();
			if(frm.resultat == FORMAT_OK)
			{
				tag_has_been_formatted = true;
				// This is set again because the earlier recognition pass cleared it before the
				// format dialog opened. It keeps a new click from starting a second process while
				// the re-recognition runs.
				processing_card = true;
				NfcTag.IdentifyTagType(reader, ref NFCTag);
				NFCTag.BackgroundRecognize(new NfcTag.BackgroundTerminated(onTagRecognized));
			}
		}

		private void check_if_tag_is_empty()
		{
			if (NFCTag.IsEmpty())
			{
				Encode_VCard();
			}
			else
			{

				Settings sfile = new Settings();
				// The stored value decides the action: null, "" and "Ask" ask the user, "Never"
				// refuses and ejects, and "Always" overwrites without asking.
				String s = sfile.ReadRegister("Overwrite");

				// If this value is not set, or set to ask, ask the user
				if (s == null || s.Equals("") || s.Equals("Ask"))
				{
					ConfirmationForm cForm = new ConfirmationForm();
					cForm.MainForm = this;
					cForm.Text = "Overwrite the card's content ?";

					cForm.label_content = "Card is not empty.\r\n\r\nPlease confirm that you want to overwrite the existing content of this card with the new content.";
					cForm.type = "Empty_card";

					DialogResult result = cForm.ShowDialog();
					if (result == DialogResult.OK)
					{
						Encode_VCard();
					}
					// Cancel option
					if (result == DialogResult.Cancel)
					{
						add_log_text("Card not empty: encoding cancelled by user");
						// Eject the card
						if (!eject_card())
						{
							MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						take_another_card();
						return;
					}
				}
				else
				{
					// Don't overwrite the card: return without encoding
					if (s.Equals("Never"))
					{
						add_log_text("Default behaviour chosen by the user: don't overwrite a non-empty card.");
						MessageBox.Show("Card is not empty.\r\n Your current settings do not allow overwriting a non-empty card.", "Non-empty Tag", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
						// Eject the card
						if (!eject_card())
						{
							MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						take_another_card();
						return;
					}
					// Overwrite automatically: encode the card
					else if (s.Equals("Always"))
					{
						Encode_VCard();
					}
				}	


			}
		}

		private void Encode_VCard()
		{
			
			// Writability is checked before Content is touched, so a rejected card leaves the
			// tag's content list as it was.
			if (!NFCTag.IsWritable())
			{
				MessageBox.Show("The card is not writable.", "Card not_writable", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				processing_card = false;
				// Eject the card
				if (!eject_card())
				{
					MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
					
				return;
			}
			// This clears the content so the tag ends up holding only the new vCard record.
			NFCTag.Content.Clear();

			NfcVCard card = new NfcVCard();
			VCardControl.ToNfcCard(card);
			NFCTag.Content.Add(card);

			// Effective writing: the card is being processed until onTagWritten

			processing_card = true;
			NFCTag.BackgroundWrite(new NfcTag.BackgroundTerminated(onTagWritten));
		}


		public void onTagWritten(bool res)
		{
			if (InvokeRequired)
			{
				// This function is called from a different thread: relaunch it on the good thread to update the GUI
				BeginInvoke(new onTagWrittenInvoker(onTagWritten), new object[] { res });
			}
			else
			{
				processing_card = false;

				if (!res)
				{
					MessageBox.Show("Encoding has not been performed: please view the log", "Error while encoding", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Eject the card
					if (!eject_card())
					{
						MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					take_another_card();
					return;
				}
				
				print();
			}
		}


		private void formatBusinessCard(object sender, PrintPageEventArgs e)
		{
			// The card is rebuilt from the form's fields at print time, so the print shows the
			// fields as they are now, not the record that was encoded.
			NfcVCard card = new NfcVCard();
			VCardControl.ToNfcCard(card);
			float blockHeight; 

			// Create fonts.
			Font nameFont = new Font("Arial", 16, FontStyle.Regular);
			Font classicFont = new Font("Arial", 14, FontStyle.Regular);
			Font contactFont = new Font("Arial", 10, FontStyle.Regular);
			Font addressFont = new Font("Arial", 8, FontStyle.Regular);

			// After a 90° clockwise rotation, x runs along the card's long side (0 to CardHeight)
			// and the card occupies negative y, from -CardWidth at the top edge to 0 at the bottom
			// edge. Every y below is therefore negative.
			e.Graphics.RotateTransform(90f);

			// PREPARE FIRST AND LAST NAME
			string name = card.First_name + " " + card.Family_name.ToUpper();
			SizeF nameSize = e.Graphics.MeasureString(name, nameFont);

			// PREPARE TITLE
			string title = card.Title;
			SizeF titleSize = e.Graphics.MeasureString(title, classicFont);


			// PREPARE COORDINATES (FULL CENTERED)
			blockHeight = nameSize.Height + titleSize.Height + spaceBetweenCenterLines;

			// This centres the text along the long side: (340 - width) / 2.
			float xName = (CardHeight - nameSize.Width) / 2;
			float xTitle = (CardHeight - titleSize.Width) / 2;

			// This centres the name-and-title block across the card. With a block height of 50:
			// yName = -(216 - 50) / 2 - 50 = -133, so the block spans -133 to -83, and its centre
			// is -108, which is -216 / 2.
			float yName = -(CardWidth - blockHeight) / 2 - blockHeight;
			float yTitle = yName + nameSize.Height + spaceBetweenCenterLines;

			// DRAW CENTERED LINES
			e.Graphics.DrawString(name, nameFont, Brushes.Black, xName, yName);
			e.Graphics.DrawString(title, classicFont, Brushes.Black, xTitle, yTitle);



			// PREPARE COMPANY
			string company = card.Company.ToUpper();
			SizeF companySize = e.Graphics.MeasureString(company, classicFont);



			// PREPARE COORDINATES (LEFT ALIGNED)
			float xCompany = border;
			// This centres the company line in the band between the top edge and the name block.
			// With yName = -133 and a line height of 20: -216 + 83 / 2 - 10 = -184.5.
			float yCompany = -CardWidth + (CardWidth + yName) / 2 - companySize.Height / 2;



			// PREPARE CONTACT INFO
			string phone = "";
			string fax = "";
			if (!card.Business_phone.Equals(""))
			{
				phone = "Tel: " + card.Business_phone;
			}

			if (!card.Fax.Equals(""))
			{
				fax = "Fax: " + card.Fax;
			}
			string email = card.Email;
			SizeF phoneSize = e.Graphics.MeasureString(phone, contactFont);
			SizeF faxSize = e.Graphics.MeasureString(fax, contactFont);
			SizeF emailSize = e.Graphics.MeasureString(email, contactFont);


			// PREPARE COORDINATES (BOTTOM LEFT ALIGNED)
			blockHeight = phoneSize.Height + faxSize.Height + emailSize.Height + 2 * spaceBetweenContactLines; 

			float xPhone = border;
			// The contact block is anchored `border` above the bottom edge, and each following
			// line goes below the previous one. Phone and fax get a prefix only when they are
			// non-empty.
			float yPhone = -border - blockHeight;

			float xFax = border;
			float yFax = yPhone + phoneSize.Height + spaceBetweenContactLines;

			float xEmail = border;
			float yEmail = yFax + faxSize.Height + spaceBetweenContactLines;

			// DRAW BOTTOM LEFT ALIGNED LINES
			e.Graphics.DrawString(phone, contactFont, Brushes.Black, xPhone, yPhone);
			e.Graphics.DrawString(fax, contactFont, Brushes.Black, xFax, yFax);
			e.Graphics.DrawString(email, contactFont, Brushes.Black, xEmail, yEmail);


			// PREPARE ADDRESS
			string adrLine1 = card.Pro_Address1;
			string adrLine2 = card.Pro_Address2;
			string adrLine3 = card.Pro_Post_Code + " " + card.Pro_Town;
			string adrLine4 = card.Pro_Country.ToUpper();

			// MEASURE WIDTH OF EACH LINE
			SizeF adrLine1Size = e.Graphics.MeasureString(adrLine1, addressFont);
			SizeF adrLine2Size = e.Graphics.MeasureString(adrLine2, addressFont);
			SizeF adrLine3Size = e.Graphics.MeasureString(adrLine3, addressFont);
			SizeF adrLine4Size = e.Graphics.MeasureString(adrLine4, addressFont);


			// DRAW BOTTOM RIGHT ALIGNED LINES
			float xAdrLine4, xAdrLine3, xAdrLine2, xAdrLine1;
			float yAdrLine4, yAdrLine3, yAdrLine2, yAdrLine1;

			// CASE 1 : ADDRESS HAS ONLY 3 LINES
			if (adrLine2.Equals(""))
			{
				// PREPARE COORDINATES
				blockHeight = adrLine1Size.Height + adrLine3Size.Height + adrLine4Size.Height + 2 * spaceBetweenAddressLines;

				// Right-aligned: the line ends `border` short of the card's right edge.
				xAdrLine1 = CardHeight - border - adrLine1Size.Width;
				yAdrLine1 = -border - blockHeight;

				xAdrLine3 = CardHeight - border - adrLine3Size.Width;
				yAdrLine3 = yAdrLine1 + adrLine1Size.Height + spaceBetweenAddressLines;

				xAdrLine4 = CardHeight - border - adrLine4Size.Width;
				yAdrLine4 = yAdrLine3 + adrLine3Size.Height + spaceBetweenAddressLines;

				// DRAW LINES
				e.Graphics.DrawString(adrLine1, addressFont, Brushes.Black, xAdrLine1, yAdrLine1);
                e.Graphics.DrawString(adrLine3, addressFont, Brushes.Black, xAdrLine3, yAdrLine3);
				e.Graphics.DrawString(adrLine4, addressFont, Brushes.Black, xAdrLine4, yAdrLine4);
			}
			else // CASE 2 : ADDRESS HAS 4 LINES
			{
				// PREPARE COORDINATES
				blockHeight = adrLine1Size.Height + adrLine2Size.Height + adrLine3Size.Height + adrLine4Size.Height + 3 * spaceBetweenAddressLines;

				xAdrLine1 = CardHeight - border - adrLine1Size.Width;
				yAdrLine1 = -border - blockHeight;

				xAdrLine2 = CardHeight - border - adrLine2Size.Width;
				yAdrLine2 = yAdrLine1 + adrLine1Size.Height + spaceBetweenAddressLines;

				xAdrLine3 = CardHeight - border - adrLine3Size.Width;
				yAdrLine3 = yAdrLine2 + adrLine2Size.Height + spaceBetweenAddressLines;

				xAdrLine4 = CardHeight - border - adrLine4Size.Width;
				yAdrLine4 = yAdrLine3 + adrLine3Size.Height + spaceBetweenAddressLines;

				// DRAW LINES
				e.Graphics.DrawString(adrLine1, addressFont, Brushes.Black, xAdrLine1, yAdrLine1);
				e.Graphics.DrawString(adrLine2, addressFont, Brushes.Black, xAdrLine2, yAdrLine2);
				e.Graphics.DrawString(adrLine3, addressFont, Brushes.Black, xAdrLine3, yAdrLine3);
				e.Graphics.DrawString(adrLine4, addressFont, Brushes.Black, xAdrLine4, yAdrLine4);
			}

			// DISPLAY IMAGE IF THERE IS ONE
			Image base64Img = VCardControl.Base64ToImage(card.get_photo());
			Image picImg = null;

			float xImage = 0;
			float yImage = 0;

			if (base64Img != null)
			{
				float ratioW, ratioH;
				int curWidth;
				int curHeight;

				// This scales the photo to fit a 75 x 75 box, keeping its aspect ratio, by
				// dividing by the larger ratio. A 300 x 150 photo gives ratioW 4 and ratioH 2, so
				// it becomes 75 x 37.
				ratioW = base64Img.Width / (float)imageSize;
				ratioH = base64Img.Height / (float)imageSize;

				if (ratioW < ratioH)
				{
					curWidth = (int)(base64Img.Width / ratioH);
					curHeight = (int)(base64Img.Height / ratioH);
				}
				else
				{
					curWidth = (int)(base64Img.Width / ratioW);
					curHeight = (int)(base64Img.Height / ratioW);
				}

				picImg = new Bitmap(base64Img, new Size(curWidth, curHeight));

				if (picImg != null)
				{
					// image is square
					if (picImg.Width == picImg.Height)
					{
						xImage = CardHeight - border - picImg.Width;
						yImage = -CardWidth + border;
					}
					// image is horizontal
					else if (picImg.Height < picImg.Width)
					{
						xImage = CardHeight - border - picImg.Width;
						// A wide photo is pushed down by half the unused height so it sits centred
						// in the 75-high box. For 75 x 37 the offset is (75 - 37) / 2 = 19, using
						// integer division.
						yImage = -CardWidth + border + ((picImg.Width - picImg.Height) / 2);
					}
					// image is vertical
					else if (picImg.Height > picImg.Width)
					{
						// A tall photo is pushed left by half the unused width, so it sits centred
						// in the 75-wide box that ends `border` from the right edge.
						xImage = CardHeight - border - picImg.Width - ((picImg.Height - picImg.Width) / 2);
						yImage = -CardWidth + border;
					}
				}
			}

			// DRAW IMAGE
			if (base64Img != null && picImg != null)
			{
				e.Graphics.DrawImage(picImg, (int)xImage, (int)yImage);
			}



			// DRAW LEFT ALIGNED TEXT
			e.Graphics.DrawString(company, classicFont, Brushes.Black, xCompany, yCompany);
			e.HasMorePages = false;
			nameFont.Dispose();
			classicFont.Dispose();
			contactFont.Dispose();
			addressFont.Dispose();
			if (picImg != null)
				picImg.Dispose();
			if (base64Img != null)
				base64Img.Dispose();
		}
		
		private void print()
		{
			// The handler is removed before it is added, so each page is drawn once however many
			// cards the same document has printed.
			docToPrint.PrintPage -= new PrintPageEventHandler(formatBusinessCard);
			docToPrint.PrintPage += new PrintPageEventHandler(formatBusinessCard);
			printDialog1.Document = docToPrint;
			docToPrint.Print();


			// This waits 20 s, then polls up to 40 times at 1 s intervals, about 60 s in all,
			// which matches the timeout message. Any ReturnOk answer to "Rfv" counts as the
			// printer being free again. The wait runs on a background thread so the window keeps
			// responding, and the card is being processed until it ends.
			processing_card = true;
			Thread wait = new Thread(delegate()
			{
				Thread.Sleep(check_printing_complete);
				for (int i = 0; i < 40; i++)
				{
					if (iomem.send_command(Printer, "Rfv") == ReturnOk)
					{
						// Once the printer answers, the next card is loaded. The encode-and-print
						// cycle repeats until check_card_in_feeder fails.
						BeginInvoke(new MethodInvoker(delegate()
						{
							processing_card = false;
							take_another_card();
						}));
						return;
					}
					Thread.Sleep(1000);
				}

				BeginInvoke(new MethodInvoker(delegate()
				{
					processing_card = false;
					MessageBox.Show("No response from the printer after 60 seconds", "No response", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}));
			});
			wait.IsBackground = true;
			wait.Start();
		}

		
		public bool check_card_in_feeder()
		{
			string answer = iomem.get_printer_answer(Printer, "Rlr;f");

			// Only the exact answer "CARD" counts as a card present.
			if (answer.Equals("CARD"))
				return true;
			else
				return false;
		}

		public int position_card_under_encoder()
		{
			return iomem.send_command(Printer, "Sic");
		}

		public bool eject_card()
		{
			// Any return code other than ReturnOk counts as a failed eject.
			if (iomem.send_command(Printer, "Se") == ReturnOk)
				return true;
			else
				return false;
		}
		
		private void EjectToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (!eject_card())
			{
				MessageBox.Show("The card has not been ejected", "No Card ejected", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		private void FirmwareVersionToolStripMenuItemClick(object sender, EventArgs e)
		{
			string answer = iomem.get_printer_answer(Printer, "Rfv");
			MessageBox.Show("Printer: " + Printer + "\r\nFirmware Version: " + answer, "Version", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		private void ChangeSettingsToolStripMenuItemClick(object sender, EventArgs e)
		{
			ChangeSettings();
		}

		private void ChangeSettings()
		{
			// The shadow form covers the main window while the modal dialog is open and is
			// disposed right after it closes.
			shade = new ShadowForm();
			shade.ShowShadow(this);
			SettingsFrm sForm = new SettingsFrm(this);
			sForm.ShowDialog();
			shade.Dispose();
			shade = null;

		}

		private void LReaderClick(object sender, EventArgs e)
		{
			ReaderSelectForm ds = new ReaderSelectForm();
			ds.SelectedReader = lReader.Text;
			ds.ShowDialog();

			// The user has cancelled ?
			if (ds.SelectedReader != null)
				setReader(ds.SelectedReader);

		}

		private void LPrinterClick(object sender, EventArgs e)
		{
			DialogResult result;
			do
			{
				result = printDialog1.ShowDialog();

				if (result == DialogResult.OK)
				{
					setPrinter(printDialog1.PrinterSettings.PrinterName);
					return;

				}
				// Cancel here closes the whole application, even when a printer was already
				// chosen.
				result = MessageBox.Show("This program needs a printer to work. Please choose a printer or the program will end", "No printer", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);

			} while (result != DialogResult.Cancel);
			// User said Cancel, warn him that the application cannot run without a printer
			CloseApplication();
		}


		public void setReader(string readerName)
		{
            reader = new SCardReader(readerName);
			lReader.Text = readerName;
		}

		public void setPrinter(string printerName)
		{
			Printer = printerName;
			docToPrint.PrinterSettings.PrinterName = printerName;
			lPrinter.Text = printerName;

			// Record the printer name
			Settings sfile = new Settings();
			// The chosen printer is saved so the next start can skip the dialog.
			sfile.Printer = printerName;
			sfile.Save();
		}

		private void ViewLogToolStripMenuItemClick(object sender, EventArgs e)
		{
			ShowLogForm();
		}

		private void ShowLogForm()
		{
			// If the log window is already open, it is refreshed and focused instead of opening a
			// second one.
			if (!IsLogFormOn)
			{
				shade = new ShadowForm();
				shade.ShowShadow(this);
				LogForm l_box = new LogForm();
				l_box.MainForm = this;
				l_box.specify_log_text(log_txt);
				l_box.ShowDialog();
				shade.Dispose();
				shade = null;
			}
			else
			{
				log_box.specify_log_text(log_txt);
				log_box.Focus();
			}
		}

		public void erase_log_txt()
		{
			log_txt = "";
		}

		public void add_log_text(string s)
		{
			// Every entry is timestamped. The text grows until erase_log_txt is called.
			log_txt += DateTime.Now + ": " + s + "\r\n";
		}
		
		private void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
			shade = new ShadowForm();
			shade.ShowShadow(this);
			AboutForm aForm = new AboutForm();
			// Give the application informations
			System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo("iomem.dll");
			aForm.setIomemVersion(versionInfo.FileVersion);
			aForm.setFirmWareVersion(iomem.get_printer_answer(Printer, "Rfv"));
			aForm.ShowDialog();
			shade.Dispose();
			shade = null;
		}



		private void QuitToolStripMenuItemClick(object sender, EventArgs e)
		{
			CloseApplication();
		}
		

		private void CloseApplication()
		{
			// The card channel is disconnected and the reader monitor stopped before the form
			// closes.
			if (scard != null)
			{
				scard.Disconnect();
				scard = null;
			}
			if (reader != null)
			{
                reader.StopMonitor();
				reader = null;
			}

			Close();
			Dispose();
		}
	}
}
