/*
 * Contract for objects that can supply a WPF ContentControl as an extra view.
 */
using System.Windows.Controls;

namespace Jalmenex.UI.Framework.ViewModels
{
    public interface IAdditionalInfoViewer
    {
        ContentControl GetAdditionalInfoView();
    }
}
