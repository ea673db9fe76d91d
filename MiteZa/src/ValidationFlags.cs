/// <summary>
/// A mutable struct of status flags, a LongPoint state and Start/End/Duration counters. Clear
/// resets everything except state to false, zero or Manual. HasAnyFlag needs any of error, warning,
/// notice or blocked; HasAnyFlagOrNegative needs error or warning together with notice or blocked.
/// ComputeParity is true when an odd number of those four flags are set.
/// </summary>
internal struct ValidationFlags
{
public bool IsActive;

public LongPoint state;

public bool HasError;

public bool HasWarning;

public bool HasNotice;

public bool IsBlocked;

public bool IsVisible;

public bool IsDirty;

public bool IsReadOnly;

public bool IsSelected;

public bool IsEnabled;

public long Start;

public long End;

public long Duration;

public ActivationMode mode;

public void Clear()
{
HasError = false;
HasWarning = false;
HasNotice = false;
IsBlocked = false;
IsActive = false;
IsSelected = false;
IsVisible = false;
IsDirty = false;
IsReadOnly = false;
IsEnabled = false;
Start = 0;
End = 0;
Duration = 0;
mode = ActivationMode.Manual;
}

public bool HasAnyFlag()
{
if (HasError || HasWarning || HasNotice)
return true;

else
return IsBlocked;

}

public bool HasAnyFlagOrNegative()
{
if (HasError || HasWarning)
return HasNotice || IsBlocked;

else
return false;

}

public bool ComputeParity()
{
return (this.HasError ^ this.HasWarning ^ this.HasNotice) ^ this.IsBlocked;
}
}
