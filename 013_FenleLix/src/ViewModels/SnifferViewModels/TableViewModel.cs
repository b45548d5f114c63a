/*
 * Holds the sniffer's message table. The polling loop calls AddMessage, which logs each note and
 * puts it in a locked buffer. UploadNotes, posted to the UI thread by the parent's upload timer,
 * moves the buffer into the bound Messages collection. Messages is capped at MaxNotesCount rows;
 * beyond that, the oldest rows are overwritten in arrival order. Scroll state decides whether the
 * current row follows new arrivals, and selection, copy and clear calls are passed back to
 * SnifferViewModel.
 */
using DevExpress.Mvvm.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using DevExpress.Xpf.CodeView;
using FenleLix.GatewayModel;
using Jalmenex.Common.Tools.Logging;
using Adjustment.ModbusConfigurations.Frames;

namespace FenleLix.ViewModels.SnifferViewModels
{
    [POCOViewModel]
    public class TableViewModel
    {
        #region Constants

        /// <summary>
        /// Upper bound on rows in Messages. The buffer has no bound between uploads.
        /// </summary>
        private const int MaxNotesCount = 20000;

        #endregion

        #region Localization

        public string IndexTxt => Resources.Sniffer_IndexTxt;
        public string TimeTxt => Resources.Sniffer_TimeTxt;
        public string SourceInterfaceTxt => Resources.Sniffer_SourceInterfaceTxt;
        public string ReceiverInterfaceTxt => Resources.Sniffer_ReceiverInterfaceTxt;
        public string ProtocolTxt => Resources.Sniffer_ProtocolTxt;
        public string MessageLengthTxt => Resources.Sniffer_MessageLengthTxt;
        public string MessageTypeTxt => Resources.Sniffer_MessageTypeTxt;
        public string InformationTxt => Resources.Sniffer_InformationTxt;
        public virtual string ClearJournalTxt => Resources.Sniffer_ClearJournal;
        public virtual string CopyRowTxt => Resources.Sniffer_CopyRow;
        public virtual string ScrollToTopTxt => Resources.Sniffer_ScrollToTop;
        public virtual string ScrollToEndTxt => Resources.Sniffer_ScrollToEnd;
        #endregion

        #region Public properties

        public virtual ObservableCollection<SnifferNote> Messages { get; set; }

        public virtual bool AllowScrollToFocusedRow { get; set; }

        public virtual SnifferNote SelectedItem { get; set; }

        public virtual SnifferNote CurrentItem { get; set; }

        #endregion

        #region Private properties

        private SnifferViewModel ParentViewModel { get; }
        /// <summary>
        /// Filled from the polling thread and drained on the UI thread; every access locks this
        /// list.
        /// </summary>
        private List<SnifferNote> MessagesBuffer { get; set; }
        /// <summary>
        /// True while the grid is scrolled to the bottom. Each upload then makes the newest row
        /// current.
        /// </summary>
        private bool IsFocusedToBottom { get; set; }
        /// <summary>
        /// Running index for new notes. A reconnect marker takes one index for all of its service
        /// notes.
        /// </summary>
        private int NotesCounter { get; set; }
        #endregion

        #region Constructor

        public TableViewModel(SnifferViewModel parentViewModel)
        {
            Messages = new ObservableCollection<SnifferNote>();
            MessagesBuffer = new List<SnifferNote>();
            AllowScrollToFocusedRow = true;
            NotesCounter = 0;
            ParentViewModel = parentViewModel;
        }
        #endregion

        #region Methods

        public static TableViewModel Create(SnifferViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new TableViewModel(parentViewModel));
        }

        public void ClearJournal()
        {
            ParentViewModel.ClearJournal();
        }

        public void Clear()
        {
            Messages?.Clear();
            lock (MessagesBuffer)
            {
                MessagesBuffer.Clear();
            }
        }

        public void SelectionChanged()
        {
            ParentViewModel.SelectionChanged();
        }

        //To prevent focus
        public void ScrollChanged(ScrollChangedEventArgs e)
        {
            // Once the table is full, rows shift under the viewport on every upload, so row
            // following and bottom tracking are switched off.
            if (Messages.Count == MaxNotesCount)
            {
                AllowScrollToFocusedRow = false;
                IsFocusedToBottom = false;
                return;
            }
            AllowScrollToFocusedRow = true;
            if (e.VerticalChange != 0)
            {
                // The view counts as at the bottom within one unit. For example, offset 980 plus
                // viewport 20 against extent 1000 gives 0.
                if (Math.Abs(e.VerticalOffset + e.ViewportHeight - e.ExtentHeight) < 1)
                {
                    IsFocusedToBottom = true;
                    // Sets CurrentItem to null if Messages is empty.
                    CurrentItem = Messages?.LastOrDefault();
                }
                else
                {
                    IsFocusedToBottom = false;
                }
            }
        }

        public void UploadNotes()
        {
            lock (MessagesBuffer)
            {
                if (MessagesBuffer.Count == 0)
                {
                    return;
                }
                // Case one: everything fits under the cap, so the whole buffer is appended.
                if (Messages.Count + MessagesBuffer.Count <= MaxNotesCount)
                {
                    Messages.AddRange(MessagesBuffer);
                }
                else if (Messages.Count == MaxNotesCount)
                {
                    var cnt = MessagesBuffer.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Case two: the table is already full. For each buffered note, the oldest
                        // row is rotated to the end and overwritten, so the count stays at the cap
                        // while the oldest rows drop out.
                        Messages.Move(0, Messages.Count - 1);
                        Messages[Messages.Count - 1] = MessagesBuffer[i];
                    }
                }
                else if (Messages.Count + MessagesBuffer.Count > MaxNotesCount)
                {
                    // Case three: only part of the buffer fits. With 19990 rows and 25 buffered,
                    // 10 are appended to reach the cap, those 10 leave the buffer, cnt comes to
                    // 15, and the remaining 15 replace the oldest rows.
                    var countInterval = MaxNotesCount - Messages.Count;
                    Messages.AddRange(MessagesBuffer.GetRange(0, countInterval));
                    MessagesBuffer.RemoveRange(0, countInterval);
                    var cnt = Messages.Count + MessagesBuffer.Count - MaxNotesCount;
                    for (int i = 0; i < cnt; i++)
                    {
                        Messages.Move(0, Messages.Count - 1);
                        Messages[Messages.Count - 1] = MessagesBuffer[i];
                    }
                }

                if (IsFocusedToBottom)
                {
                    CurrentItem = Messages?.Last();
                }
                // The buffer is cleared inside the lock, so notes that AddMessage queues during
                // the upload wait for the lock and are kept.
                MessagesBuffer.Clear();
            }
        }

        /// <summary>
        /// Called from the polling loop rather than the UI thread, so it only writes to the buffer.
        /// Rows appear at the next upload.
        /// </summary>
        public void AddMessage(byte[] packet, bool isReconnect=false)
        {
            if (isReconnect)
            {
                // The service notes of a reconnect marker are logged with blank interface,
                // protocol, length, raw-data and description fields.
                var serviceNotes = SnifferNoteGenerator.CreateServiceNotes(NotesCounter++);
                foreach (var serviceNote in serviceNotes)
                {
                    JalmenexLogging.LogSnifferPacket(serviceNote.Index, serviceNote.Time, string.Empty,
                        string.Empty, string.Empty, string.Empty, serviceNote.MessageType, serviceNote.Information, string.Empty, string.Empty);
                }
                lock (MessagesBuffer)
                {
                    MessagesBuffer.AddRange(serviceNotes);
                }
                return;
            }

            var note = NotesCounter == 0 ? SnifferNoteGenerator.CreateSnifferPacketNote(packet, NotesCounter++, true) : SnifferNoteGenerator.CreateSnifferPacketNote(packet, NotesCounter++);
            {
                // The description is parsed here so the log line carries it, using the same
                // request-versus-response test as SelectionChanged.
                var description = ParentViewModel.DescriptionContentControl.ParseDescription(
                    note.MessageType ==
                    Resources.Sniffer_Request
                        ? MessageType.Request
                        : MessageType.Response, note.ModbusFrame);
                // Raw bytes are logged as space-separated hex, so bytes 01 03 00 become "01 03
                // 00". Null raw data is logged as "00".
                JalmenexLogging.LogSnifferPacket(note.Index, note.Time, note.SourceInterface, note.ReceiverInterface, note.Protocol, note.MessageLength, note.MessageType, note.Information, BitConverter.ToString(note.RawData ?? new byte[1]).Replace("-", " "), description);
                lock (MessagesBuffer)
                {
                    MessagesBuffer.Add(note);
                }
            }
        }

        public void CopyRow(object row)
        {
            // A row that is not a SnifferNote is passed on as null.
            SnifferNoteCopier.CopyRowToClipboard(row as SnifferNote, ParentViewModel.GetDetailedDescription());
        }

        public void ScrollToTop()
        {
            // Row following is on only while the first row becomes current and selected, then off
            // again. The next ScrollChanged below the cap turns it back on.
            if (Messages?.Count > 0)
            {
                AllowScrollToFocusedRow = true;
                CurrentItem = Messages.FirstOrDefault();
                SelectedItem = CurrentItem;
                AllowScrollToFocusedRow = false;
            }
        }

        public void ScrollToEnd()
        {
            // Same as ScrollToTop, but for the last row.
            if (Messages?.Count > 0)
            {
                AllowScrollToFocusedRow = true;
                CurrentItem = Messages?.Last();
                SelectedItem = CurrentItem;
                AllowScrollToFocusedRow = false;
            }
        }

        #endregion
    }
}
