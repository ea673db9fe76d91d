namespace MiteZa.fsettings
{
    /// <summary>
    /// Access right of one print-profile section (the MRights*/Rights* ints). 0 means unset;
    /// PrintProfileRules.InitRightsFromSettings assigns 1 to a shown section and 3 to a hidden one.
    /// </summary>
    public enum FRights
    {
        FuldyVisible = 1,
        Readonly = 2,
        None = 3
    }
}
