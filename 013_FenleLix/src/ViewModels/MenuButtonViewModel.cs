/*
 * Holds the bindable state of one menu button: title, visibility, command with its parameter, key
 * gesture, tooltip and small and large images. Under DevExpress POCO conventions,
 * OnCommandChanging runs before a new Command is stored. It moves the CanExecuteChanged
 * subscription to the new command, and each later change in that command's executability switches
 * Tooltip between EnabledTooltip and DisabledTooltip. Images are kept as System.Drawing bitmaps
 * and turned into WPF image sources each time they are read.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using Jalmenex.UI.Framework.Converters;
using System;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;

namespace FenleLix.ViewModels
{
    [POCOViewModel(ImplementINotifyPropertyChanging = true)]
    public class MenuButtonViewModel
    {
        public virtual String Title { get; set; }
        public virtual Boolean IsVisible { get; set; }

        public virtual String Tooltip { get; set; }
        public String EnabledTooltip { get; set; }
        public String DisabledTooltip { get; set; }

        public virtual IDelegateCommand Command { get; set; }
        public virtual Boolean IsEnabled { get; set; } = true;

        public virtual Object CommandParameter { get; set; }

        public virtual Bitmap SmallImageBitmap { get; set; }
        public virtual ImageSource SmallImageSource
        {
            get
            {
                if (SmallImageBitmap == null)
                {
                    return null;
                }
                // Each read builds a new converter and a new image source; a null bitmap returns
                // null before the converter is reached.
                return new BitmapToImageSourceConverter().Convert(SmallImageBitmap, null, null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource;
            }
        }
        public virtual Bitmap LargeImageBitmap { get; set; }
        public ImageSource LargeImageSource
        {
            get
            {
                if (LargeImageBitmap == null)
                {
                    return null;
                }
                return new BitmapToImageSourceConverter().Convert(LargeImageBitmap, null, null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource;
            }
        }

        public virtual String KeyGesture { get; set; }

        protected void CommandOnCanExecuteChanged(Object sender, EventArgs eventArgs)
        {
            // CanExecute is queried with null rather than CommandParameter, so the tooltip shows
            // whether the command can run for a null argument.
            Tooltip = Command.CanExecute(null) ? EnabledTooltip : DisabledTooltip;
        }

        protected void OnCommandChanging(IDelegateCommand newValue)
        {
            if (Command != null)
            {
                // The handler is removed from the old command first, so a replaced command no
                // longer changes this button's tooltip.
                Command.CanExecuteChanged -= CommandOnCanExecuteChanged;
            }
            newValue.CanExecuteChanged += CommandOnCanExecuteChanged;
        }
    }
}
