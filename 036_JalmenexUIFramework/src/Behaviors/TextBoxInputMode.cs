/*
 * Named input modes for text boxes; None, the first member, is the default.
 */
namespace Jalmenex.UI.Framework.Behaviors
{
    public enum TextBoxInputMode
    {
        None,
        DecimalInput,
        DigitInput,
        IntegerTemperature,
        SighnDouble,
        FileName,
    }
}
