using System.Threading.Tasks;
using FenleLix.ApplicationLayer.Analytics;

namespace FenleLix.Classes
{
    /// <summary>
    /// Reports a click on a toolbar button to the usage analytics, under the button's group.
    /// </summary>
    public static class ButtonsClickingProcessor
    {
        public static Task SendAnalytics(ButtonsGroups group, string buttonName)
        {
            return AnalyticsFacade.Instance.SendEventAsync(group.ToString(), buttonName);
        }
    }
}
