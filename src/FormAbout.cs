/*
 * Shows a borderless modal about box with the product name, version and licence state, and closes
 * on Escape or a click almost anywhere. ShowAbout builds the form. Its constructor lays out the
 * designer controls and then fills them from the licence. ShowAbout stores the check message
 * before the dialog opens. On load, the values are placed beside their captions, the trial message
 * is filled in, and the window height shrinks to fit the panels still visible. A static trial flag
 * decides whether the Continue and Buy row appear and which button takes focus.
 */
using QuataVik.FlexibleTreeView.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView {
    
    /// <summary>
    /// Represents the FlexibleTreeView about dialog.
    /// </summary>
    sealed partial class FormAbout: Form {

        #region Fields

        /// <summary>
        /// Static, so it is shared by all instances; ConfigureControls writes it and
        /// ConfigureControlsPosition reads it when the form loads.
        /// </summary>
        private static bool isTrial;
        /// <summary>
        /// Set by ShowAbout after construction and read only during OnLoad, so it must be in place
        /// before ShowDialog.
        /// </summary>
        private string errorText;
        private AboutInfo aboutInfo;
        private IContainer components;
        private Label lblProductCaption;
        private Label lblLicenseCaption;
        private PictureBox picLogo;
        private Label lblCopyright;
        private LinkLabel lblWebsiteText;
        private LinkLabel lblWebSite;
        private Label lblProduct;
        private Label lblTrial;
        private FlatButton mBuy;
        private Panel mPanelTop;
        private Panel mPanelInfo;
        private FlatButton mContinue;
        private Label lblDemonstration;
        private Panel mPanelWebsite;
        private Panel mPanelButtons;
        private Panel mPanelBottom;
        private Label lblFull;

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FormAbout" /> class.
        /// </summary>
        /// <param name="info">The information shown by this FormAbout instance.</param>
        private FormAbout( AboutInfo info ) {
            InitializeComponent();
            // Must run after InitializeComponent because it writes into controls that method
            // creates.
            ConfigureControls( info );
        }

        #endregion
        #region Show

        /// <summary>
        /// Shows the about dialog with the state of the given licence.
        /// </summary>
        /// <param name="info">The licence shown by the dialog; null stands for an unlicensed copy.</param>
        /// <param name="message">The message of the licence check, shown in a trial; null for none.</param>
        internal static void ShowAbout( AboutInfo info, string message ) {
            // The using block disposes the form once the modal dialog returns.
            using ( FormAbout form = new FormAbout( info ) ) {
                form.errorText = message;
                form.ShowDialog();
            }
        }

        #endregion
        #region ConfigureControls

        /// <summary>
        /// Fills the controls with the product and the state of the licence.
        /// </summary>
        /// <param name="info">The licence to show.</param>
        private void ConfigureControls( AboutInfo info ) {
            aboutInfo = info;
            // A null licence counts as trial, so info is non-null whenever isTrial is false.
            isTrial = info == null || ( info.IsTrial() && !info.IsActivated );

            System.Reflection.Assembly assembly = typeof( FormAbout ).Assembly;
            object[] products = assembly.GetCustomAttributes( typeof( System.Reflection.AssemblyProductAttribute ), false );
            string product = products.Length > 0 ? ( (System.Reflection.AssemblyProductAttribute) products[0] ).Product : assembly.GetName().Name;
            lblProduct.Text = product + " " + assembly.GetName().Version;

            // LicenseKey is only read when isTrial is false, which implies info is non-null.
            lblTrial.Text = isTrial ? Properties.Resources.AboutTrial : info.LicenseKey;
            lblTrial.ForeColor = isTrial ? Color.Red : lblProduct.ForeColor;

            mContinue.Visible = isTrial;
            // Hiding this panel also removes its height from the sum in ConfigureLabelAutoSize.
            mPanelButtons.Visible = isTrial;
        }

        /// <summary>
        /// Places the values beside their captions and shows the message of the licence check.
        /// </summary>
        private void ConfigureControlsPosition() {
            // Values start 6 px right of the wider caption; with the designer sizes, caption right
            // edges of 92 and 100 give 106.
            int left = Math.Max( lblProductCaption.Right, lblLicenseCaption.Right ) + 6;
            // With Continue at 444, values end at 440, so the example above gets a width of 334.
            int right = mContinue.Visible ? mContinue.Left - 4 : mPanelInfo.ClientSize.Width - 4;

            lblProduct.Left = left;
            // Math.Max keeps the width at zero rather than negative when the captions leave no
            // room.
            lblProduct.Width = Math.Max( right - left, 0 );
            lblTrial.Left = left;
            lblTrial.Width = Math.Max( right - left, 0 );

            if ( isTrial ) {
                // A null or empty check message falls back to the stock demonstration text.
                lblDemonstration.Text = string.IsNullOrEmpty( errorText ) ? Properties.Resources.AboutDemonstration : errorText;
                // The label ends 9 px before Buy; with the designer positions, 444 - 9 - 9 = 426.
                lblDemonstration.Width = Math.Max( mBuy.Left - lblDemonstration.Left - 9, 0 );
            }
        }

        /// <summary>
        /// Resizes the dialog to the total height of the visible panels.
        /// </summary>
        private void ConfigureLabelAutoSize() {
            int MaxHeight = 0;

            foreach ( Control Control in mPanelBottom.Controls ) {
                // Only visible docked panels count: 159 + 66 + 31 + 53 = 309 for a trial, and 278
                // when the button row is hidden.
                if ( Control.Visible ) { MaxHeight += Control.Height; }
            }

            ClientSize = new Size( ClientSize.Width, MaxHeight );
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Raises the OnLoad event.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnLoad( EventArgs e ) {
            base.OnLoad( e );
            ConfigureControlsPosition();
            // The text is set before positioning because the auto-sized width depends on it.
            lblCopyright.Text = Properties.Resources.AboutClick;
            lblCopyright.Left = ClientSize.Width - lblCopyright.Width - 10;
            lblWebsiteText.Left = ClientSize.Width - lblWebsiteText.Width - 5;
            // Must follow ConfigureControls so that the hidden button row is left out of the
            // height.
            ConfigureLabelAutoSize();
            
            // To get focus
            TopMost = true;
            TopMost = false;
        }

        /// <summary>
        /// Raises the OnActivated event.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnActivated( EventArgs e ) {
            base.OnActivated( e );
            // Prefers Continue, then Buy; when neither is shown, focus is left unchanged.
            if ( mContinue.Visible ) { mContinue.Focus(); } else if( mBuy.Visible ) { mBuy.Focus(); }
        }

        #endregion
        #region Events

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="e">Event's arguments.</param>
        private void Form_KeyDown( object sender, KeyEventArgs e ) {
            // KeyPreview is on, so Escape reaches this handler even while a child control has
            // focus.
            if ( e.KeyData == Keys.Escape ) { Close(); }
        }

        /// <summary>
        /// Raises the LinkClicked event.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="e">Event's arguments.</param>
        private void lblWebsite_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e ) {
            ShellLauncher.OpenPath( "https://www.vendor.example/controls/FlexibleTreeView/" );
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="e">Event's arguments.</param>
        private void mBuy_Click( object sender, EventArgs e ) {
            ShellLauncher.OpenPath( "http://www.vendor.example/" );
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="e">Event's arguments.</param>
        private void btnClose_Click( object sender, EventArgs e ) {
            // Labels, panels, the logo and the form itself all share this handler, so clicking on
            // any of them closes the dialog.
            Close();
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="e">Event's arguments.</param>
        private void mContinue_Click( object sender, EventArgs e ) {
            Close();
        }

        #endregion
        #region Dispose

        /// <summary>
        /// Releases unmanaged resources and optionally releases managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources, false to release only unmanaged resources.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing == true ) {
                // Components are released only when disposing is true.
                if ( components != null ) { components.Dispose(); }
            }
            base.Dispose( disposing );
        }

        #endregion
        #region Designer

        /// <summary>
        /// Creates and lays out the controls of this <see cref="FormAbout" />.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( FormAbout ) );
            lblProductCaption = new Label();
            lblLicenseCaption = new Label();
            lblCopyright = new Label();
            lblWebsiteText = new LinkLabel();
            lblWebSite = new LinkLabel();
            lblProduct = new Label();
            lblTrial = new Label();
            mPanelTop = new Panel();
            picLogo = new PictureBox();
            mPanelInfo = new Panel();
            mContinue = new FlatButton();
            lblDemonstration = new Label();
            mPanelWebsite = new Panel();
            mPanelButtons = new Panel();
            mBuy = new FlatButton();
            mPanelBottom = new Panel();
            lblFull = new Label();
            mPanelTop.SuspendLayout();
            ( (ISupportInitialize) picLogo ).BeginInit();
            mPanelInfo.SuspendLayout();
            mPanelWebsite.SuspendLayout();
            mPanelButtons.SuspendLayout();
            mPanelBottom.SuspendLayout();
            SuspendLayout();

            // lblProductCaption
            lblProductCaption.AutoSize = true;
            lblProductCaption.BackColor = Color.White;
            lblProductCaption.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblProductCaption.Location = new Point( 5, 12 );
            lblProductCaption.Margin = new Padding( 4, 0, 4, 0 );
            lblProductCaption.Name = "lblProductCaption";
            lblProductCaption.Size = new Size( 87, 17 );
            lblProductCaption.TabIndex = 1;
            lblProductCaption.Text = Properties.Resources.AboutProductCaption;
            lblProductCaption.Click += new EventHandler( btnClose_Click );

            // lblLicenseCaption
            lblLicenseCaption.AutoSize = true;
            lblLicenseCaption.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblLicenseCaption.Location = new Point( 5, 42 );
            lblLicenseCaption.Margin = new Padding( 4, 0, 4, 0 );
            lblLicenseCaption.Name = "lblLicenseCaption";
            lblLicenseCaption.Size = new Size( 95, 17 );
            lblLicenseCaption.TabIndex = 1;
            lblLicenseCaption.Text = Properties.Resources.AboutLicenseCaption;
            lblLicenseCaption.Click += new EventHandler( btnClose_Click );

            // lblCopyright
            lblCopyright.AutoSize = true;
            lblCopyright.BackColor = Color.White;
            lblCopyright.Font = new Font( Properties.Resources.AboutFontName, 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblCopyright.Location = new Point( 440, 128 );
            lblCopyright.Margin = new Padding( 4, 0, 4, 0 );
            lblCopyright.Name = "lblCopyright";
            lblCopyright.Size = new Size( 78, 16 );
            lblCopyright.TabIndex = 1;
            lblCopyright.Text = Properties.Resources.AboutCopyright;
            lblCopyright.Click += new EventHandler( btnClose_Click );

            // lblWebsiteText
            lblWebsiteText.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            lblWebsiteText.AutoSize = true;
            lblWebsiteText.Cursor = Cursors.Hand;
            lblWebsiteText.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblWebsiteText.LinkArea = new LinkArea( 0, 24 );
            lblWebsiteText.LinkBehavior = LinkBehavior.AlwaysUnderline;
            lblWebsiteText.Location = new Point( 342, 30 );
            lblWebsiteText.Margin = new Padding( 4, 0, 4, 0 );
            lblWebsiteText.Name = "lblWebsiteText";
            lblWebsiteText.Size = new Size( 185, 17 );
            lblWebsiteText.TabIndex = 0;
            lblWebsiteText.TabStop = true;
            lblWebsiteText.Text = Properties.Resources.AboutWebsite;
            lblWebsiteText.TextAlign = ContentAlignment.MiddleLeft;
            lblWebsiteText.LinkClicked += new LinkLabelLinkClickedEventHandler( lblWebsite_LinkClicked );

            // lblWebSite
            lblWebSite.AutoSize = true;
            lblWebSite.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblWebSite.LinkArea = new LinkArea( 0, 0 );
            lblWebSite.Location = new Point( 3, 30 );
            lblWebSite.Margin = new Padding( 4, 0, 4, 0 );
            lblWebSite.Name = "lblWebSite";
            lblWebSite.Size = new Size( 272, 17 );
            lblWebSite.TabIndex = 3;
            lblWebSite.Text = Properties.Resources.AboutWebsiteCaption;
            lblWebSite.TextAlign = ContentAlignment.MiddleLeft;
            lblWebSite.Click += new EventHandler( btnClose_Click );

            // lblProduct
            lblProduct.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblProduct.Location = new Point( 111, 12 );
            lblProduct.Margin = new Padding( 4, 0, 4, 0 );
            lblProduct.Name = "lblProduct";
            lblProduct.Size = new Size( 324, 18 );
            lblProduct.TabIndex = 1;
            lblProduct.UseMnemonic = false;
            lblProduct.Click += new EventHandler( btnClose_Click );

            // lblTrial
            lblTrial.BackColor = Color.White;
            lblTrial.Font = new Font( Properties.Resources.AboutFontName, 9F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblTrial.Location = new Point( 111, 42 );
            lblTrial.Margin = new Padding( 4, 0, 4, 0 );
            lblTrial.Name = "lblTrial";
            lblTrial.Size = new Size( 407, 18 );
            lblTrial.TabIndex = 1;
            lblTrial.UseMnemonic = false;
            lblTrial.Click += new EventHandler( btnClose_Click );

            // mPanelTop
            mPanelTop.Controls.Add( picLogo );
            mPanelTop.Controls.Add( lblCopyright );
            mPanelTop.Dock = DockStyle.Top;
            mPanelTop.Location = new Point( 0, 0 );
            mPanelTop.Margin = new Padding( 4 );
            mPanelTop.Name = "mPanelTop";
            mPanelTop.Size = new Size( 531, 159 );
            mPanelTop.TabIndex = 5;
            mPanelTop.Click += new EventHandler( btnClose_Click );

            // picLogo
            picLogo.Dock = DockStyle.Top;
            picLogo.Image = (Image) resources.GetObject( "picLogo.Image" );
            picLogo.Location = new Point( 0, 0 );
            picLogo.Margin = new Padding( 4 );
            picLogo.Name = "picLogo";
            picLogo.Size = new Size( 531, 123 );
            picLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            picLogo.TabIndex = 2;
            picLogo.TabStop = false;
            picLogo.Click += new EventHandler( btnClose_Click );

            // mPanelInfo
            mPanelInfo.Controls.Add( lblProductCaption );
            mPanelInfo.Controls.Add( lblLicenseCaption );
            mPanelInfo.Controls.Add( mContinue );
            mPanelInfo.Controls.Add( lblProduct );
            mPanelInfo.Controls.Add( lblTrial );
            mPanelInfo.Dock = DockStyle.Top;
            mPanelInfo.Location = new Point( 0, 159 );
            mPanelInfo.Margin = new Padding( 4 );
            mPanelInfo.Name = "mPanelInfo";
            mPanelInfo.Size = new Size( 531, 66 );
            mPanelInfo.TabIndex = 6;
            mPanelInfo.Click += new EventHandler( btnClose_Click );

            // mContinue
            mContinue.AntiAlias = true;
            mContinue.BackColor = Color.FromArgb( 224, 224, 224 );
            mContinue.BorderColor = Color.Gray;
            mContinue.Font = new Font( Properties.Resources.AboutButtonFontName, 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            mContinue.ForeColor = Color.Red;
            mContinue.Image = null;
            mContinue.Location = new Point( 444, 9 );
            mContinue.Margin = new Padding( 4 );
            mContinue.Name = "mContinue";
            mContinue.Size = new Size( 79, 26 );
            mContinue.TabIndex = 0;
            mContinue.Text = Properties.Resources.AboutContinue;
            mContinue.UseVisualStyleBackColor = false;
            mContinue.Click += new EventHandler( mContinue_Click );

            // lblDemonstration
            lblDemonstration.BorderStyle = BorderStyle.FixedSingle;
            lblDemonstration.Font = new Font( Properties.Resources.AboutButtonFontName, 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            lblDemonstration.ForeColor = Color.Red;
            lblDemonstration.Location = new Point( 9, 2 );
            lblDemonstration.Margin = new Padding( 4, 0, 4, 0 );
            lblDemonstration.Name = "lblDemonstration";
            lblDemonstration.Size = new Size( 426, 25 );
            lblDemonstration.TabIndex = 1;
            lblDemonstration.TextAlign = ContentAlignment.MiddleCenter;
            lblDemonstration.UseMnemonic = false;
            lblDemonstration.Click += new EventHandler( btnClose_Click );

            // mPanelWebsite
            mPanelWebsite.Controls.Add( lblWebsiteText );
            mPanelWebsite.Controls.Add( lblWebSite );
            mPanelWebsite.Dock = DockStyle.Top;
            mPanelWebsite.Location = new Point( 0, 256 );
            mPanelWebsite.Margin = new Padding( 4 );
            mPanelWebsite.Name = "mPanelWebsite";
            mPanelWebsite.Size = new Size( 531, 53 );
            mPanelWebsite.TabIndex = 7;
            mPanelWebsite.Click += new EventHandler( btnClose_Click );

            // mPanelButtons
            mPanelButtons.Controls.Add( mBuy );
            mPanelButtons.Controls.Add( lblDemonstration );
            mPanelButtons.Dock = DockStyle.Top;
            mPanelButtons.Location = new Point( 0, 225 );
            mPanelButtons.Margin = new Padding( 4 );
            mPanelButtons.Name = "mPanelButtons";
            mPanelButtons.Size = new Size( 531, 31 );
            mPanelButtons.TabIndex = 8;
            mPanelButtons.Click += new EventHandler( btnClose_Click );

            // mBuy
            mBuy.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            mBuy.AntiAlias = true;
            mBuy.BackColor = Color.FromArgb( 224, 224, 224 );
            mBuy.BorderColor = Color.Gray;
            mBuy.Font = new Font( Properties.Resources.AboutButtonFontName, 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 204 ) ) );
            mBuy.ForeColor = Color.Red;
            mBuy.Image = null;
            mBuy.Location = new Point( 444, 2 );
            mBuy.Margin = new Padding( 4 );
            mBuy.Name = "mBuy";
            mBuy.Size = new Size( 79, 26 );
            mBuy.TabIndex = 0;
            mBuy.Text = Properties.Resources.AboutBuy;
            mBuy.UseVisualStyleBackColor = false;
            mBuy.Click += new EventHandler( mBuy_Click );

            // mPanelBottom
            mPanelBottom.BorderStyle = BorderStyle.FixedSingle;
            mPanelBottom.Controls.Add( mPanelWebsite );
            mPanelBottom.Controls.Add( mPanelButtons );
            mPanelBottom.Controls.Add( mPanelInfo );
            mPanelBottom.Controls.Add( mPanelTop );
            mPanelBottom.Dock = DockStyle.Fill;
            mPanelBottom.Location = new Point( 0, 0 );
            mPanelBottom.Margin = new Padding( 4 );
            mPanelBottom.Name = "mPanelBottom";
            mPanelBottom.Size = new Size( 533, 353 );
            mPanelBottom.TabIndex = 9;

            // lblFull
            lblFull.ForeColor = Color.Red;
            lblFull.Location = new Point( 39, 2 );
            lblFull.Name = "lblFull";
            lblFull.Size = new Size( 320, 51 );
            lblFull.TabIndex = 2;
            lblFull.Text = Properties.Resources.AboutFull;
            lblFull.TextAlign = ContentAlignment.MiddleCenter;
            lblFull.Visible = false;
            lblFull.Click += new EventHandler( btnClose_Click );

            // FormAbout
            AutoScaleDimensions = new SizeF( 8F, 16F );
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size( 533, 353 );
            ControlBox = false;
            Controls.Add( mPanelBottom );
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon) resources.GetObject( "$this.Icon" );
            KeyPreview = true;
            Margin = new Padding( 4 );
            Name = "FormAbout";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Properties.Resources.AboutTitle;
            Click += new EventHandler( btnClose_Click );
            KeyDown += new KeyEventHandler( Form_KeyDown );

            mPanelTop.ResumeLayout( false );
            mPanelTop.PerformLayout();
            ( (ISupportInitialize) picLogo ).EndInit();
            mPanelInfo.ResumeLayout( false );
            mPanelInfo.PerformLayout();
            mPanelWebsite.ResumeLayout( false );
            mPanelWebsite.PerformLayout();
            mPanelButtons.ResumeLayout( false );
            mPanelBottom.ResumeLayout( false );
            ResumeLayout( false );
        }

        #endregion

    }

}
