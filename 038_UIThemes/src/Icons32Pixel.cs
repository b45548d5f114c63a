using System.Drawing;

namespace UIThemes
{
    /// <summary>
    /// 32x32 icons. The artwork is not part of the repository: each icon is a blank
    /// transparent placeholder of the right size.
    /// </summary>
    public static class Icons32Pixel
    {
        /// <summary>
        /// Same rules as Icons16Pixel at 32 pixels: a transparent image and a new instance per
        /// read, with disposal left to the caller.
        /// </summary>
        private static Bitmap Blank() => new Bitmap(32, 32);

        public static Bitmap About => Blank();

        public static Bitmap AddDevice => Blank();

        public static Bitmap AddToChart => Blank();

        public static Bitmap Adjust => Blank();

        public static Bitmap ApplicationUpdate => Blank();

        public static Bitmap Archive => Blank();

        public static Bitmap Clock => Blank();

        public static Bitmap ConfigureArchive => Blank();

        public static Bitmap Copy => Blank();

        public static Bitmap Delete => Blank();

        /// <summary>
        /// DeviceInfo, Settings and Exclamation have no 16-pixel counterpart.
        /// </summary>
        public static Bitmap DeviceInfo => Blank();

        public static Bitmap DeviceMX110 => Blank();

        public static Bitmap DeviceMX110Gray => Blank();

        public static Bitmap Download => Blank();

        public static Bitmap Exclamation => Blank();

        public static Bitmap FirmwareUpdate => Blank();

        public static Bitmap Gateway => Blank();

        public static Bitmap Help => Blank();

        public static Bitmap IP => Blank();

        public static Bitmap Monitoring => Blank();

        public static Bitmap NetSetting => Blank();

        public static Bitmap NewProjectLeftAllign => Blank();

        public static Bitmap Open => Blank();

        public static Bitmap PasswordEdit => Blank();

        public static Bitmap Paste => Blank();

        public static Bitmap ProtocolChange => Blank();

        public static Bitmap Reboot => Blank();

        public static Bitmap ResetSettings => Blank();

        public static Bitmap Save => Blank();

        public static Bitmap SaveAs => Blank();

        public static Bitmap Settings => Blank();

        public static Bitmap Sniffer => Blank();

        public static Bitmap UpdateDevice => Blank();

        public static Bitmap Upload => Blank();

        public static Bitmap ZeroAdjustment => Blank();
    }
}
