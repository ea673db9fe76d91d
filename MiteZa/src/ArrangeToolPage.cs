/*
 * Rotates newly imported parts by 90 degrees about Z and shifts them 43 units along X, once the
 * page's changed event opens a file dialog with this as its callback. The direction comes from how
 * many models the session holds and where the first one sits. The page is only supported under one
 * white label.
 */
using System;

internal sealed class ArrangeToolPage : DocumentBase
{
  public ArrangeToolPage() : base(StringPool.GetString(313596731))
  {
    SetTag(StringPool.GetString(313596699));
    SetDescription(StringPool.GetString(313596925));
    SetItemType(typeof(PolygonSampleView));
    SetCategory(ResourceStrings.ResourceText319());
  }

  public override string GetToolName()
  {
    return ResourceStrings.LocalizedString167();
  }

  public override string GetToolDescription()
  {
    return ResourceStrings.LocalizedString168();
  }

  public override bool IsSupported()
  {
    return UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.RenbeVik;
  }

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    ToolbarCommands.OpenFile.ShowOpenDialog(true, false, new Action<ImporterBase>(ArrangeImportedParts));
  }

  private void ArrangeImportedParts(ImporterBase importer)
  {
    // Nothing is arranged when the import produced no parts list.
    if (importer.importedParts == null)
    {
      return;
    }

    Matrix42 rackrot = Matrix42.CreateRotation(0f, 0f, 90f, Vector32.Zero) * Matrix42.CreateTranslation(43f, 0f, 0f);
    Matrix42 cingotrot = Matrix42.CreateRotation(0f, 0f, -90f, Vector32.Zero) * Matrix42.CreateTranslation(-43f, 0f, 0f);

    Matrix42 trotM = rackrot;

    // An odd model count sends new parts to the negative side.
    if (PrintSession.Models.Count % 2 != 0)
      trotM = Matrix42.CreateRotation(0f, 0f, -90f, Vector32.Zero) * Matrix42.CreateTranslation(-43f, 0f, 0f);

    // Exactly two enabled models override the parity rule; e.g. a first model centred at X = 10
    // puts the new parts at -43.
    if (PrintSession.CountEnabledModels() == 2)
    {
      if (PrintSession.Models[0].GetBoundingBox().GetCenter().VectorX > 0f)
        trotM = cingotrot;
      else
        trotM = rackrot;
    }

    // The transforms run while the orthographic flag is set, and the document state is applied
    // after it is cleared.
    PrintSession.IsOrthographic = true;
    for (int i = 0; i < importer.importedParts.Count; i++)
      importer.importedParts[i].ApplyTransform(trotM);
    PrintSession.IsOrthographic = false;
    PrintSession.ApplyDocumentState(false);
  }
}
