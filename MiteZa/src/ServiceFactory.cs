/// <summary>
/// Implements IAppServices by building a new concrete object on every call, so callers share no
/// instances. GetSlot uses the default colour format and depth, passes 8 as OpenTK's stencil bits,
/// and passes its own argument in the sample-count position.
/// </summary>
public sealed class ServiceFactory : IAppServices
{
public IColorMapper GetColorMapper()
=> new ColorPicker();

public FileDialog GetPathProvider()
=> new FileOpenPicker();

public ConfirmDialog GetStorage()
=> new FolderPicker();

public DialogBase GetLogger()
=> new SaveFileDialogHost();

public IModelItem GetSlot(int stencil)
=> new GlViewport(new OpenTK.Graphics.GraphicsMode(OpenTK.Graphics.GraphicsMode.Default.ColorFormat, OpenTK.Graphics.GraphicsMode.Default.Depth, 8, stencil));

public IEditorHost GetCache()
=> new MainForm();

public Document OpenFile(string path, bool flip = false)
=> new ToolTipLayoutPanel(path, flip);

public IPanelView CreateEntry(string path, bool build = true)
=> new SettingsDialog2(path, build);
}
