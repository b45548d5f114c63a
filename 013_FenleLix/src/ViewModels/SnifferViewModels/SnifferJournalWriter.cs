/*
 * Saves the sniffer's message table as a delimited text file at a path the user picks in the
 * parent's save-file dialog. It writes one header row of localized column titles, then one row per
 * entry in ParentViewModel.TableContentControl.Messages, in the same eight-column order. Fields
 * are joined with the current culture's list separator and the file is written in code page 1251.
 * Any exception while building or writing the file goes to the console and to an error message box
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.SnifferViewModels
{
    [POCOViewModel]
    public class SnifferJournalWriter
    {
        private SnifferViewModel ParentViewModel { get; }

        public SnifferJournalWriter(SnifferViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        public static SnifferJournalWriter Create(SnifferViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new SnifferJournalWriter(parentViewModel));
        }

        public void SaveJournal()
        {
            ParentViewModel.SaveFileDialogService.Filter = Resources.Sniffer_LogExtensionFilter;

            // A cancelled dialog returns here, so no file is created or overwritten.
            bool result = ParentViewModel.SaveFileDialogService.ShowDialog();
            if (!result)
            {
                return;
            }

            try
            {
                // Taken from the current culture, so the separator matches what a spreadsheet on
                // the same machine expects, for example "," under en-US and ";" under many
                // European cultures.
                string csvSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                var journal = new List<string>
                {
                    Resources.Sniffer_IndexTxt + csvSeparator +
                    Resources.Sniffer_TimeTxt + csvSeparator +
                    Resources.Sniffer_SourceInterfaceTxt + csvSeparator +
                    Resources.Sniffer_ReceiverInterfaceTxt + csvSeparator +
                    Resources.Sniffer_ProtocolTxt + csvSeparator +
                    Resources.Sniffer_MessageLengthTxt + csvSeparator +
                    Resources.Sniffer_MessageTypeTxt + csvSeparator +
                    Resources.Sniffer_InformationTxt
                };
                // The null-conditional accesses make a null entry produce a row of seven bare
                // separators, because string concatenation treats null as empty.
                journal.AddRange(ParentViewModel.TableContentControl.Messages.Select(
                                                        note =>
                                                                note?.Index + csvSeparator +
                                                                note?.Time + csvSeparator +
                                                                note?.SourceInterface + csvSeparator +
                                                                note?.ReceiverInterface + csvSeparator +
                                                                note?.Protocol + csvSeparator +
                                                                note?.MessageLength + csvSeparator +
                                                                note?.MessageType + csvSeparator +
                                                                note?.Information));
                // The inner Path.Combine joins the chosen file's directory and name into the full
                // path, and the outer call with one argument returns that path unchanged.
                // WriteAllLines replaces any existing file there.
                File.WriteAllLines(
                                    Path.Combine(Path.Combine(ParentViewModel.SaveFileDialogService.File.DirectoryName,
                                        ParentViewModel.SaveFileDialogService.File.Name)),
                                    journal,
                                    Encoding.GetEncoding(1251));
            }
            catch (Exception exception)
            {
                // Write failures are logged to the console and shown to the user.
                Console.WriteLine(exception);
                // The dialog uses the exception message as its text and an empty caption.
                System.Windows.MessageBox.Show(exception.Message, string.Empty,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
