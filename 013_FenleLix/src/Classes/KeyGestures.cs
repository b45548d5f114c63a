/*
 * String constants for the keyboard shortcuts: help, reading and writing device data, refreshing
 * the parameter tree, adding and deleting devices, new, open, save and save as, and copy and
 * paste. Each is written as optional modifiers joined by plus signs, followed by a key.
 */
namespace FenleLix.Classes
{
    public static class KeyGestures
    {
        public const string HelpKeyGesture = "F1";
        public const string WriteDeviceDataKeyGesture = "F6";
        public const string ReadDeviceDataKeyGesture = "F5";
        public const string UpdateParametersTreeKeyGesture = "F4";
        public const string AddDeviceKeyGesture = "Ctrl+D";
        public const string NewKeyGesture = "Ctrl+N";
        public const string OpenFileKeyGesture = "Ctrl+O";
        public const string SaveKeyGesture = "Ctrl+S";
        public const string SaveAsKeyGesture = "Ctrl+Shift+S";
        public const string DeleteDeviceKeyGesture = "Delete";
        public const string CopyKeyGesture = "Ctrl+C";
        public const string PasteKeyGesture = "Ctrl+V";
    }
}
