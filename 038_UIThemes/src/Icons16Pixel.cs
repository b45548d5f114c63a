using System.Drawing;

namespace UIThemes
{
    /// <summary>
    /// 16x16 icons. The artwork is not part of the repository: each icon is a blank
    /// transparent placeholder of the right size.
    /// </summary>
    public static class Icons16Pixel
    {
        /// <summary>
        /// Bitmap(width, height) gives a fully transparent 32-bit ARGB image. Every property read
        /// builds a new Bitmap, so two reads never return the same object, and each caller owns and
        /// should dispose the one it gets.
        /// </summary>
        private static Bitmap Blank() => new Bitmap(16, 16);

        /// <summary>
        /// The member list differs from Icons32Pixel: AboutDevice, Blanked and CloseTree, for
        /// example, exist only at this size.
        /// </summary>
        public static Bitmap About => Blank();

        public static Bitmap AboutDevice => Blank();

        public static Bitmap AddDevice => Blank();

        public static Bitmap AddToChart => Blank();

        public static Bitmap AddToMonitoring => Blank();

        public static Bitmap Adjust => Blank();

        public static Bitmap ApplicationUpdate => Blank();

        public static Bitmap Archive => Blank();

        public static Bitmap Blanked => Blank();

        public static Bitmap Clock => Blank();

        public static Bitmap Close => Blank();

        public static Bitmap CloseTree => Blank();

        public static Bitmap ConfigureArchive => Blank();

        public static Bitmap ConflictStatus => Blank();

        public static Bitmap Copy => Blank();

        public static Bitmap Delete => Blank();

        public static Bitmap Download => Blank();

        public static Bitmap EditedStatus => Blank();

        public static Bitmap ErrorStatus => Blank();

        public static Bitmap FirmwareUpdate => Blank();

        public static Bitmap Gateway => Blank();

        public static Bitmap Help => Blank();

        public static Bitmap IP => Blank();

        public static Bitmap Monitoring => Blank();

        public static Bitmap NetSetting => Blank();

        public static Bitmap NewProject => Blank();

        public static Bitmap Ok1 => Blank();

        public static Bitmap Open => Blank();

        public static Bitmap OpenTree => Blank();

        public static Bitmap PasswordEdit => Blank();

        public static Bitmap Paste => Blank();

        public static Bitmap ProtocolChange => Blank();

        public static Bitmap Reboot => Blank();

        public static Bitmap RefreshTree => Blank();

        public static Bitmap Remove => Blank();

        public static Bitmap ResetSettings => Blank();

        public static Bitmap Restore => Blank();

        public static Bitmap Save => Blank();

        public static Bitmap SaveAs => Blank();

        public static Bitmap ScriptEdit => Blank();

        public static Bitmap Sniffer => Blank();

        public static Bitmap Start => Blank();

        public static Bitmap Stop => Blank();

        public static Bitmap UpdateDevice => Blank();

        public static Bitmap UpdateStatus => Blank();

        public static Bitmap Upload => Blank();

        public static Bitmap ZeroAdjustment => Blank();
    }
}
