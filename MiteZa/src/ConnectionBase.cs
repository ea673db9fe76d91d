/// <summary>
/// Base of every message sent through the MessageBus. Handlers are keyed by the exact message
/// type, so the base carries no data of its own.
/// </summary>
internal abstract class ConnectionBase
{
}

/// <summary>
/// The selection of parts or supports changed.
/// </summary>
internal sealed class SelectionChangedMessage : ConnectionBase
{
}

/// <summary>
/// Objects were added to, removed from or changed in the scene.
/// </summary>
internal sealed class ObjectsChangedMessage : ConnectionBase
{
}

/// <summary>
/// Application or attached-object settings changed.
/// </summary>
internal sealed class SettingsChangedMessage : ConnectionBase
{
}

/// <summary>
/// The list of machines changed (added, removed or updated).
/// </summary>
internal sealed class MachinesChangedMessage : ConnectionBase
{
}

/// <summary>
/// The view was reset.
/// </summary>
internal sealed class ViewResetMessage : ConnectionBase
{
}

/// <summary>
/// The document was reset (undo history rebuilt or application exiting).
/// </summary>
internal sealed class DocumentResetMessage : ConnectionBase
{
}

/// <summary>
/// Cached data was refreshed; listeners rebuild what they show.
/// </summary>
internal sealed class RefreshEvent : ConnectionBase
{
}

/// <summary>
/// The build areas (platform, machine, profile) changed.
/// </summary>
internal sealed class AreasChangedArgs : ConnectionBase
{
}

/// <summary>
/// A panel is asked to navigate away (close or go back).
/// </summary>
internal sealed class NavigationRequest : ConnectionBase
{
}

/// <summary>
/// An edit was committed.
/// </summary>
internal sealed class CommitEvent : ConnectionBase
{
}

/// <summary>
/// A selection refresh is requested (a tool or panel was closed).
/// </summary>
internal sealed class SelectionRefreshMessage : ConnectionBase
{
}

/// <summary>
/// The drawing is to be refreshed.
/// </summary>
internal sealed class RefreshMessage : ConnectionBase
{
}

/// <summary>
/// A panel was opened.
/// </summary>
internal sealed class PanelOpenedEvent : ConnectionBase
{
}

/// <summary>
/// A gizmo transform was committed.
/// </summary>
internal sealed class TransformCommittedMessage : ConnectionBase
{
}

/// <summary>
/// The active tool changed.
/// </summary>
internal sealed class ToolChangedMessage : ConnectionBase
{
}

/// <summary>
/// The slice data changed.
/// </summary>
internal sealed class SliceUpdatedEvent : ConnectionBase
{
}

/// <summary>
/// The nest area changed.
/// </summary>
internal sealed class NestAreaChangedMessage : ConnectionBase
{
}

/// <summary>
/// The layer list was rebuilt.
/// </summary>
internal sealed class LayersChangedEvent : ConnectionBase
{
}

/// <summary>
/// The active print or support profile changed.
/// </summary>
internal sealed class ProfileChangedMessage : ConnectionBase
{
}

/// <summary>
/// The scene changed.
/// </summary>
internal sealed class SceneChangedMessage : ConnectionBase
{
}

/// <summary>
/// A support node was moved.
/// </summary>
internal sealed class NodeMovedMessage : ConnectionBase
{
}

/// <summary>
/// The set of models changed.
/// </summary>
internal sealed class ModelsChangedMessage : ConnectionBase
{
}

/// <summary>
/// Carries the id of the machine whose print profiles changed.
/// </summary>
internal sealed class IdentifiedElement : ConnectionBase
{
    private System.Guid identifier;

    public System.Guid GetIdentifier()
    {
        return identifier;
    }

    public void SetIdentifier(System.Guid value)
    {
        identifier = value;
    }
}

/// <summary>
/// A build-platform entry was added to or removed from the cache.
/// </summary>
internal sealed class PlatformCacheChangedMessage : ConnectionBase
{
}

/// <summary>
/// The state shown by text overlays changed.
/// </summary>
internal sealed class OverlayStateChangedMessage : ConnectionBase
{
}

/// <summary>
/// Profile data changed.
/// </summary>
internal sealed class ProfileDataChangedMessage : ConnectionBase
{
}

/// <summary>
/// The session state changed.
/// </summary>
internal sealed class SessionStateChangedMessage : ConnectionBase
{
}
