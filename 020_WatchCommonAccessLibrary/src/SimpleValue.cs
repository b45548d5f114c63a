/*
 * Minimal IValue that holds whatever object the constructor receives, which can be replaced later.
 */
namespace WatchCommonAccessLibrary
{
    public class SimpleValue : IValue
    {
        public object ModelValue { get; set; }

        public SimpleValue(object value)
        {
            ModelValue = value;
        }
    }
}
