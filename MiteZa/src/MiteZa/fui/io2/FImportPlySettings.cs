/*
 * Holds the single unit setting for PLY import, tagged with FEnum over FUnit; until it is set, it
 * holds FUnit's default value.
 */
using System;
using MiteZa.fsettings;
using MiteZa.fsettings.v2;

namespace MiteZa.fui.io2;

[Serializable]
public sealed class FImportPlySettings : FSubSettings
{
    private FUnit _importUnit;

    [FEnum("Unit", "SelectUnit", FGro.Import, FPanel.Ply, typeof(FUnit))]
    public FUnit ImportUnit
    {
        get
        {
            return _importUnit;
        }
        set
        {
            _importUnit = value;
        }
    }
}
