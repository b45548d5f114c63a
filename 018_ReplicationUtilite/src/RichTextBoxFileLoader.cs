/*
 * Shared loader that fills a RichTextBox from an RTF stream and indents its text.
 */
using System.IO;
using System.Windows.Forms;

namespace ReplicationUtilite
{
	internal sealed class RichTextBoxFileLoader
	{
		public static RichTextBoxFileLoader Instance {
			get { return _instance; }
		}

		#region ctor

		static readonly RichTextBoxFileLoader _instance = new RichTextBoxFileLoader();
		private RichTextBoxFileLoader() { }

		#endregion

		internal void Load(Stream stream, RichTextBox richTextBox)
		{
			richTextBox.LoadFile(stream, RichTextBoxStreamType.RichText);
			// Indents apply to the selection, so everything is selected first, given 7-pixel left
			// and right margins, then collapsed.
			richTextBox.SelectAll();
			richTextBox.SelectionIndent = 7;
			richTextBox.SelectionRightIndent = 7;
			richTextBox.SelectionLength = 0;
		}
	}
}
