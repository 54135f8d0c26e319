namespace BravaFen.UI
{
    using System.Drawing;

    /// <summary>
    /// Donate screen info
    /// </summary>
    public struct GSDonateScreenInfo
    {
        #region screen1
            /// <summary>
            /// Holds the mouse normal image
            /// </summary>
            public Bitmap ButtonMouseNormal;

            /// <summary>
            /// Holds the mouse over image
            /// </summary>
            public Bitmap ButtonMouseOver;

            /// <summary>
            /// Holds the mouse click image
            /// </summary>
            public Bitmap ButtonMouseClick;

            /// <summary>
            /// Website link
            /// </summary>
            public string WebSiteLink;

            /// <summary>
            /// If true, we have a button set.
            /// </summary>
            public bool HasButton1;
        #endregion

        /// <summary>
        /// Background image.
        /// </summary>
        public Bitmap BackgroundImage;

        #region screen2
            /// <summary>
            /// Holds the mouse normal image
            /// </summary>
            public Bitmap ButtonMouseNormal2;

            /// <summary>
            /// Holds the mouse over image
            /// </summary>
            public Bitmap ButtonMouseOver2;

            /// <summary>
            /// Holds the mouse click image
            /// </summary>
            public Bitmap ButtonMouseClick2;

            /// <summary>
            /// Website link
            /// </summary>
            public string WebSiteLink2;

            /// <summary>
            /// If true, we have a button set.
            /// </summary>
            public bool HasButton2;
        #endregion
    };
}
