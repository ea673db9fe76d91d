/*
 * Holds one Guid, starting at Guid.Empty, exposed as TypeId with a property-editor attribute.
 */
using System;

internal sealed class TypeIdHolder : PropertyAttributeBase {
    private Guid typeId = Guid.Empty;

    public TypeIdHolder() {
    }

    [GuidPropertyEditor("TypeId", null)]
    public Guid TypeId {
        get { return this.typeId; }
        set { this.typeId = value; }
    }
}
