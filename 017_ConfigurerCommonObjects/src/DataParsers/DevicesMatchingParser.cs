/*
 * Reads a semicolon-delimited file into pairs of localized and plain device names, also keeping
 * the latest result in a static list.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace Configurer.CommonObjects.DataParsers
{
    public static class DevicesMatchingParser
    {
        public static List<DeviceLocalizedName> DevicesNames { get; private set; }

        public static List<DeviceLocalizedName> GetDevicesDeviceLocalizedNames(string filePath)
        {
            DevicesNames = new List<DeviceLocalizedName>();

            // The file is decoded with the Windows-1251 code page; the first field is the
            // localized name and the second the name, so rows need two fields.
            using (TextFieldParser list = new TextFieldParser(filePath, Encoding.GetEncoding(1251)))
            {
                list.TextFieldType = FieldType.Delimited;
                list.SetDelimiters(";");
                while (!list.EndOfData)
                {
                    var data = list.ReadFields();
                    DevicesNames.Add(new DeviceLocalizedName {LocalizedName = data?[0], Name = data?[1]});
                }
            }

            return DevicesNames;
        }

    }
}
