namespace LicensingDashboard.Models.Requests
{
    /// <summary>
    /// A screen control message that tells the WPF UI which screen or dialog to show.
    /// </summary>
    public class ScreenControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenControl"/> class.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        private ScreenControl(eScreenControlRequest request)
        {
            // Tag is set only by ToKeyManager; every other factory leaves it null.
            Request = request;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The request
        /// </summary>
        public eScreenControlRequest Request { get; }

        /// <summary>
        /// The tag
        /// </summary>
        public string Tag { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// For login dialog.
        /// </summary>
        /// <returns>ScreenControl object</returns>
        public static ScreenControl ForLoginDialog()
        {
            return new ScreenControl(eScreenControlRequest.LoginDialog);
        }

        /// <summary>
        /// For other dialog.
        /// </summary>
        /// <returns>ScreenControl</returns>
        public static ScreenControl ForOtherDialog()
        {
            return new ScreenControl(eScreenControlRequest.OtherDialog);
        }

        /// <summary>
        /// Restores the normal screen.
        /// </summary>
        /// <returns>ScreenControl object</returns>
        public static ScreenControl RestoreNormalScreen()
        {
            // "None" stands for the normal screen, with no dialog shown.
            return new ScreenControl(eScreenControlRequest.None);
        }

        /// <summary>
        /// Sends this to the key manager.
        /// </summary>
        /// <param name="keyIDstr">KeyID</param>
        /// <returns>ScreenControl object</returns>
        public static ScreenControl ToKeyManager(string keyIDstr)
        {
            // Carries the key ID as a string in Tag, so the receiver must parse it back to a key
            // ID if it needs the number.
            return new ScreenControl(eScreenControlRequest.ToKeyManager) { Tag = keyIDstr };
        }

        /// <summary>Sends this to the RMS screen.</summary>
        /// <returns>ScreenControl object</returns>
        public static ScreenControl ToRMS()
        {
            return new ScreenControl(eScreenControlRequest.ToRMS);
        }

        #endregion Methods
    }
}
