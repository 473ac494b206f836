using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.Handlers.Document;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public interface IAccessibilityApplicationHandler
    {
        /// <summary>
        /// The cache arrives as an argument, so handlers need not keep their own instance state.
        /// </summary>
        ApplicationHandlerResult Handle(ActiveApplication application, AccessibilityEventInfo accessibilityEventInfo, AccessibilityHandlerInstanceCache instanceCache);
    }
}
