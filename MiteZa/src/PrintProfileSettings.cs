/*
 * Carries one print profile id, Guid.Empty until set, edited through a Guid property editor.
 */
using System;

internal sealed class PrintProfileSettings : PropertyAttributeBase
{
  private Guid mPrintProfileId = Guid.Empty;

  public PrintProfileSettings()
  {
  }

  [GuidPropertyEditor("PrintProfileId", null)]
  public Guid PrintProfileId
  {
    get
    {
      return mPrintProfileId;
    }

    set
    {
      mPrintProfileId = value;
    }
  }
}
