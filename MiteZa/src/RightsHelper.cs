/// <summary>
/// Maps an integer rights code, cast to FRights, onto a label and answers whether editing is
/// allowed. ApplyRights locks and shows the label for FuldyVisible, locks and hides it for
/// Readonly, and unlocks and hides it for None. Any other value leaves the label unchanged. CanEdit
/// is true for Readonly and FuldyVisible, and false for None and every other value.
/// </summary>
internal sealed class RightsHelper
{
    public static void ApplyRights(Label2 t, int r)
    {
        switch ((MiteZa.fsettings.FRights)r)
        {
            case MiteZa.fsettings.FRights.FuldyVisible:
                {
                    t.SetIsLocked(true);
                    t.SetIsVisible(true);

                    break;
                }

            case MiteZa.fsettings.FRights.None:
                {
                    t.SetIsLocked(false);
                    t.SetIsVisible(false);
                    break;
                }

            case MiteZa.fsettings.FRights.Readonly:
                {
                    t.SetIsLocked(true);
                    t.SetIsVisible(false);
                    break;
                }
        }
    }

    public static bool CanEdit(int r)
    {
        switch ((MiteZa.fsettings.FRights)r)
        {
            case MiteZa.fsettings.FRights.Readonly: return true;
            case MiteZa.fsettings.FRights.FuldyVisible: return true;
            case MiteZa.fsettings.FRights.None: return false;

            default: return false;
        }
    }
}
