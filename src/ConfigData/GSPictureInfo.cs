namespace BravaFen.ConfigData
{
    using System.Drawing;
    /// <summary>
    /// Common picture info
    /// </summary>
    internal struct GSPictureInfo
    {
        /// <summary>
        /// Area
        /// </summary>
        public Rectangle Area;

        /// <summary>
        /// Filename of the image to load.
        /// </summary>
        public string SourceImageFilename;

        /// <summary>
        /// Output filename
        /// </summary>
        public string OutputFilename;

        /// <summary>
        /// Picture world type.
        /// </summary>
        public GSPortraitConfig.ePictureWorld World;
    }
}
