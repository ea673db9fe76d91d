// MessageBus messages published by PrintSession and Part; see ConnectionBase.cs for the others.

/// <summary>
/// A support profile was selected.
/// </summary>
internal sealed class SupportProfileChangedMessage : ConnectionBase
{
}

/// <summary>
/// The slice state (sliced layers available or cleared) changed.
/// </summary>
internal sealed class SliceStateChangedMessage : ConnectionBase
{
}

/// <summary>
/// A material profile was selected.
/// </summary>
internal sealed class MaterialProfileChangedMessage : ConnectionBase
{
}

/// <summary>
/// A build platform was selected.
/// </summary>
internal sealed class BuildPlatformChangedMessage : ConnectionBase
{
}

/// <summary>
/// A part's shape (mesh) was assigned.
/// </summary>
internal sealed class ShapeChangedEvent : ConnectionBase
{
}
