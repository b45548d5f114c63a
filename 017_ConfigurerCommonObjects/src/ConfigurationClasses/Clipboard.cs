/*
 * Keeps an ordered list of cloned clipboard items and finds them by communication id or additional
 * id, returning null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public class Clipboard
    {
        private List<IClipboardItem> ClipboardItems { get; set; }

        public int Length { get { return ClipboardItems.Count; } }

        public IClipboardItem Head { get { return ClipboardItems?.FirstOrDefault(); } }

        public Clipboard()
        {
            ClipboardItems = new List<IClipboardItem>();
        }

        public void Clear()
        {
            ClipboardItems.Clear();
        }

        public void Add(IClipboardItem item)
        {
            // Items are stored as clones so later edits to the source do not reach the clipboard;
            // an item that is not ICloneable is stored as null.
            var copy = (item as ICloneable)?.Clone();
            ClipboardItems.Add(copy as IClipboardItem);
        }

        public IClipboardItem GetClipboardItemById (object id)
        {
            // An item whose id is null never matches.
            return ClipboardItems.FirstOrDefault(clipboardItem => clipboardItem.GetCommunicationId()?.Equals(id) ?? false);
        }

        public IClipboardItem GetClipboardItemByAdditionalId(object id)
        {
            return ClipboardItems.FirstOrDefault(clipboardItem => clipboardItem.GetAdditionalId()?.Equals(id) ?? false);
        }
    }
}
