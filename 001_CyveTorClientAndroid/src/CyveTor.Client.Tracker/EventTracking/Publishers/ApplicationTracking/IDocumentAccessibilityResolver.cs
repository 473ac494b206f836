using System.Collections.ObjectModel;
using System.Linq;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.Handlers.Document;

/// <summary>
/// Declared in the global namespace, unlike the types it uses.
/// </summary>
internal interface IDocumentAccessibilityResolver
{
    /// <summary>
    /// Looking up an absent name yields an empty sequence rather than throwing.
    /// </summary>
    ILookup<string, AccessibilityTreeNode> GetNodesGroupedByName();

    DocumentInfo ResolveDocument(ActiveApplication application, AccessibilityEventInfo accessibilityEventInfo, AccessibilityHandlerInstanceCache instanceCache);

    DocumentInfo ResolveDocumentFromIdentifiers(ReadOnlyDictionary<AccessibilityNodeIdentificator, string> identifiers, AccessibilityTreeNode node);
}
