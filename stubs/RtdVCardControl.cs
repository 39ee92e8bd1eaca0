/*
 * Stand-in for the card reader SDK's vCard editor (not this project's code; see the README):
 * a labelled text box per vCard field and a photo box with a button that loads a picture file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SpringCardNFC
{
    public class RtdVCardControl : UserControl
    {
        private static readonly string[] Fields = { "First_name", "Family_name", "Title", "Company", "Business_phone", "Fax", "Email", "Pro_Address1", "Pro_Address2", "Pro_Post_Code", "Pro_Town", "Pro_Country" };
        private static readonly string[] Labels = { "First name", "Family name", "Title", "Company", "Business phone", "Fax", "E-mail", "Address", "Address (2)", "Post code", "Town", "Country" };

        private PictureBox photoBox;
        private Button bLoadPhoto;
        private string photo = "";

        public RtdVCardControl()
        {
            InitializeComponent();
        }

        /// <summary>Why CheckFields refused the fields.</summary>
        public string Message { get; private set; }

        public bool CheckFields()
        {
            Message = FieldText("Family_name").Trim() == "" ? "The family name must be filled in." : "";
            return Message == "";
        }

        /// <summary>CheckFields, with a message box telling what is wrong.</summary>
        public bool ValidateUserContent()
        {
            if (CheckFields()) return true;
            MessageBox.Show(Message, "Error on VCard", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public RtdVCard GetContentEx()
        {
            RtdVCard card = new RtdVCard();
            Fill(card);
            return card;
        }

        /// <summary>The vCard record, or null when the fields cannot make one.</summary>
        public Ndef GetContent()
        {
            return CheckFields() ? GetContentEx() : null;
        }

        public Image Base64ToImage(string base64)
        {
            try
            {
                return base64 == "" ? null : Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected void Fill(RtdVCard card)
        {
            foreach (string field in Fields)
                typeof(RtdVCard).GetProperty(field).SetValue(card, FieldText(field).Trim(), null);
            card.set_photo(photo);
        }

        private string FieldText(string field)
        {
            return Controls[field].Text;
        }

        private void BLoadPhotoClick(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*";
            if (dialog.ShowDialog() != DialogResult.OK) return;
            try
            {
                using (Image image = Image.FromFile(dialog.FileName))
                using (MemoryStream jpeg = new MemoryStream())
                {
                    image.Save(jpeg, ImageFormat.Jpeg);
                    photo = Convert.ToBase64String(jpeg.ToArray());
                }
                photoBox.Image = Base64ToImage(photo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Picture not loaded", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            for (int i = 0; i < Fields.Length; i++)
            {
                Label label = new Label();
                label.Location = new Point(20, 23 + i * 30);
                label.Size = new Size(110, 20);
                label.Text = Labels[i];
                label.TextAlign = ContentAlignment.MiddleRight;
                TextBox box = new TextBox();
                box.Location = new Point(140, 23 + i * 30);
                box.Name = Fields[i];
                box.Size = new Size(250, 20);
                box.TabIndex = i;
                this.Controls.Add(label);
                this.Controls.Add(box);
            }
            this.photoBox = new PictureBox();
            this.photoBox.BorderStyle = BorderStyle.FixedSingle;
            this.photoBox.Location = new Point(420, 23);
            this.photoBox.Size = new Size(150, 150);
            this.photoBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.bLoadPhoto = new Button();
            this.bLoadPhoto.Location = new Point(420, 183);
            this.bLoadPhoto.Name = "bLoadPhoto";
            this.bLoadPhoto.Size = new Size(150, 23);
            this.bLoadPhoto.TabIndex = Fields.Length;
            this.bLoadPhoto.Text = "Load photo...";
            this.bLoadPhoto.Click += new EventHandler(this.BLoadPhotoClick);
            this.Controls.Add(this.photoBox);
            this.Controls.Add(this.bLoadPhoto);
            this.Name = "RtdVCardControl";
            this.Size = new Size(602, 400);
            this.ResumeLayout(false);
        }
    }

    /// <summary>The vCard editor under the name the older window uses.</summary>
    public class NfcVCardControl : RtdVCardControl
    {
        /// <summary>Copies the fields into card.</summary>
        public void ToNfcCard(NfcVCard card)
        {
            Fill(card);
        }
    }
}
