// Stand-in for the DevExpress.Mvvm.DataAnnotations attributes read by ViewModelSource.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class POCOViewModelAttribute : Attribute
    {
        public bool ImplementINotifyPropertyChanging { get; set; }
    }

    /// <summary>
    /// On a virtual get-only property: the generated view model returns the service of the property's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ServicePropertyAttribute : Attribute
    {
        public string Key { get; set; }
    }
}
