// Stand-in for WPF's PresentationFramework at test run time under Mono, which ships no WPF. The
// protocol plug-ins are compiled against the real WPF; Mono resolves the WPF types named in their
// member signatures and base classes (ICommunication's views) from this assembly, so that their
// classes load and their logic runs. No view is created here: these classes are empty.
namespace System.Windows.Controls
{
    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }
}
