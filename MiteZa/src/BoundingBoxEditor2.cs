/*
 * Builds a side panel for moving, placing and resizing the models in view, and turns each user
 * action into a BoundingBoxOperation handed to the Move toolbar command's ApplyMove.
 * CreateControls lays out three groups: stepped moves per axis, an absolute position taken from
 * the bounding-box minimum plus a side selector, and stepped sizes per axis. Selection changes
 * arrive through the message bus and call RefreshPanel, which shows or hides the groups and
 * reloads the position inputs. While it does so, the isLoaded flag makes the position handlers
 * return early. Every action goes through CreateOperation, so each operation also carries the
 * current option toggles, side selection and model set.
 */
using System;
using System.Linq;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class BoundingBoxEditor2 : ComponentBase
{
    private Label2 moveLabel;
    private Label2 positionLabel;
    private Label2 sizeLabel;
    private GridLayout moveLayout;
    private GridLayout positionLayout;
    private GridLayout sizeLayout;
    private IFileEntry moveButton1;
    private IFileEntry moveButton2;
    private IFileEntry moveButton3;
    private IFileEntry moveButton4;
    private IFileEntry moveButton5;
    private IFileEntry moveButton6;
    private NumericInput moveX;
    private NumericInput moveY;
    private NumericInput moveZ;
    private NumericInput positionX;
    private NumericInput positionY;
    private NumericInput positionZ;

    /// <summary>
    /// Sent as SideLocation in every operation; changing it re-issues an absolute move with the
    /// unchanged position values.
    /// </summary>
    private EnumSelector<BoundingBoxSideLocation> sideLocationSelector;

    private IFileEntry sizeButton1;
    private IFileEntry sizeButton2;
    private IFileEntry sizeButton3;
    private IFileEntry sizeButton4;
    private IFileEntry sizeButton5;
    private IFileEntry sizeButton6;
    private NumericInput sizeX;
    private NumericInput sizeY;
    private NumericInput sizeZ;

    /// <summary>
    /// Toggles copied into every operation as FirstOption and SecondOption; firstOption sits under
    /// the size rows, secondOption directly in the panel source.
    /// </summary>
    private IPreviewItem firstOption;
    private IPreviewItem secondOption;

    /// <summary>
    /// The subscription is keyed by this component's instance id, and the final RefreshPanel fills
    /// the inputs for whatever is already selected before any selection message arrives.
    /// </summary>
    public BoundingBoxEditor2(Document document)
        : base(document, ToolbarCommands.Move)
    {
        Initialize();
        secondaryControl.SetIsLocked(false);
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        RefreshPanel();
    }

    /// <summary>
    /// The step buttons carry the axis name (X, Y, Z as the build overlay names them) and, on the
    /// negative side, the "-" marker: OnMoveButtonClick and OnSizeButtonClick read both back from
    /// the caption. The move group is titled with the Move command's name.
    /// </summary>
    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        string x = StringPool.GetString(313602106);
        string y = StringPool.GetString(313602098);
        string z = StringPool.GetString(313602090);
        string minus = StringPool.GetString(313760863);
        moveLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetString075());
        positionLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty);
        sizeLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty);
        moveLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        positionLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        sizeLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        // Captions are built as the minus marker plus the axis string; a caption that loses both
        // the X and Y strings is routed to the Z branch by the click handlers.
        moveButton1 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, minus + x, null, null);
        moveButton2 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, x, null, null);
        moveButton3 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, minus + y, null, null);
        moveButton4 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, y, null, null);
        moveButton5 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, minus + z, null, null);
        moveButton6 = AppBootstrap.ViewRegistry.CreateFileEntry(OnMoveButtonClick, z, null, null);
        // Step inputs default to 1 mm within 0 to 10000 in 0.1 increments; the sign comes from the
        // button, so the value itself never has to be negative.
        moveX = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, 0f, 10000f, 0.1f, "mm");
        moveY = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, 0f, 10000f, 0.1f, "mm");
        moveZ = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, 0f, 10000f, 0.1f, "mm");
        // Position inputs allow negative values down to -10000 mm, since a bounding-box minimum
        // coordinate can lie below zero.
        positionX = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 0f, -10000f, 10000f, 0.1f, "mm");
        positionY = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 0f, -10000f, 10000f, 0.1f, "mm");
        positionZ = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 0f, -10000f, 10000f, 0.1f, "mm");
        sideLocationSelector = AppBootstrap.ViewRegistry.CreateEnumItem<BoundingBoxSideLocation>(Guid.NewGuid().ToString(), string.Empty);
        sizeButton1 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, minus + x, null, null);
        sizeButton2 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, x, null, null);
        sizeButton3 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, minus + y, null, null);
        sizeButton4 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, y, null, null);
        sizeButton5 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, minus + z, null, null);
        sizeButton6 = AppBootstrap.ViewRegistry.CreateFileEntry(OnSizeButtonClick, z, null, null);
        // Size steps default to 90 within 0 to 360 in steps of 1, shown with a degree unit; the
        // button supplies the sign exactly as for moves.
        sizeX = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 90f, 0f, 360f, 1f, "°");
        sizeY = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 90f, 0f, 360f, 1f, "°");
        sizeZ = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 90f, 0f, 360f, 1f, "°");
        firstOption = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
        secondOption = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
        // Column weights 25/50/25 place the minus button, the step value and the plus button in
        // each axis row.
        moveLayout.AddColumns(25f, 50f, 25f);
        moveLayout.AddRow(moveButton1, moveX, moveButton2);
        moveLayout.AddRow(moveButton3, moveY, moveButton4);
        moveLayout.AddRow(moveButton5, moveZ, moveButton6);
        moveLabel.AddChild(moveLayout);
        positionLayout.AddColumns(100f);
        positionLayout.AddRow(positionX);
        positionLayout.AddRow(positionY);
        positionLayout.AddRow(positionZ);
        // The side selector lives in the position group, so it is hidden whenever that group is
        // hidden.
        positionLayout.AddRow(sideLocationSelector);
        positionLabel.AddChild(positionLayout);
        sizeLayout.AddColumns(25f, 50f, 25f);
        sizeLayout.AddRow(sizeButton1, sizeX, sizeButton2);
        sizeLayout.AddRow(sizeButton3, sizeY, sizeButton4);
        sizeLayout.AddRow(sizeButton5, sizeZ, sizeButton6);
        sizeLayout.AddRow(firstOption);
        sizeLabel.AddChild(sizeLayout);
        // Top-level order of the panel: move group, position group, size group, secondOption, then
        // the base layout.
        source.AddItems(new INamedObject[] { moveLabel, positionLabel, sizeLabel, secondOption, layout });
    }

    /// <summary>
    /// Only the position inputs and the side selector get change listeners; step and size values
    /// are read when a button is clicked.
    /// </summary>
    protected override void OnInitialized()
    {
        positionX.AddValueChanged(OnPositionChanged);
        positionY.AddValueChanged(OnPositionChanged);
        positionZ.AddValueChanged(OnPositionChanged);
        sideLocationSelector.AddSelectionListener(OnSideLocationChanged);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        // isLoaded stays true until the end so that any value-changed callbacks raised by the
        // SetValue calls below return early instead of issuing MoveTo.
        isLoaded = true;
        var num = PrintSession.GetModelCountCategory();
        // OnActiveChanged first makes every group follow num > 0; the next line then narrows the
        // position group to num == 1, so this order must be kept.
        OnActiveChanged(num > 0);
        positionLabel.SetIsVisible(num == 1);
        if (num > 0)
        {
            // With models present, the X, Y and Z step inputs get the alert, ok and selection
            // colours; otherwise all three turn light gray.
            moveX.SetColor(UiTheme.GetAlertColor());

            moveY.SetColor(UiTheme.GetOkColor());

            moveZ.SetColor(UiTheme.GetSelectionColor());
        }
        else
        {
            moveX.SetColor(SKColors.LightGray);
            moveY.SetColor(SKColors.LightGray);
            moveZ.SetColor(SKColors.LightGray);
        }

        // Example: when the category is 1 and the first model's bounding-box minimum is (5, -2,
        // 0), the inputs show 5, -2 and 0; any other category zeroes them.
        if (PrintSession.GetModelCountCategory() == 1)
        {
            var stl = PrintSession.GetModelsForView().First();
            positionX.SetValue(stl.GetBoundingBox().GetMin().VectorX);
            positionY.SetValue(stl.GetBoundingBox().GetMin().VectorY);
            positionZ.SetValue(stl.GetBoundingBox().GetMin().Z);
        }
        else
        {
            positionX.SetValue(0f);
            positionY.SetValue(0f);
            positionZ.SetValue(0f);
        }

        isLoaded = false;
    }

    /// <summary>
    /// Example: with moveX at 2.5, a caption holding the X string and the minus marker gives
    /// Move(-2.5, 0, 0); X is tested before Y, and anything else falls to Z.
    /// </summary>
    private void OnMoveButtonClick(object sender, EventArgs e)
    {
        var text = ((IFileEntry)sender).GetFileName().ToString();
        if (text.Contains(StringPool.GetString(313602106)))
        {
            Move(moveX.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1), 0f, 0f);
        }
        else if (text.Contains(StringPool.GetString(313602098)))
        {
            Move(0f, moveY.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1), 0f);
        }
        else
        {
            Move(0f, 0f, moveZ.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1));
        }
    }

    /// <summary>
    /// Same caption parsing as OnMoveButtonClick but builds a resize from the size inputs, e.g. the
    /// plus Y button with sizeY at 90 gives Resize(0, 90, 0).
    /// </summary>
    private void OnSizeButtonClick(object sender, EventArgs e)
    {
        var text = ((IFileEntry)sender).GetFileName().ToString();
        if (text.Contains(StringPool.GetString(313602106)))
        {
            Resize(sizeX.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1), 0f, 0f);
        }
        else if (text.Contains(StringPool.GetString(313602098)))
        {
            Resize(0f, sizeY.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1), 0f);
        }
        else
        {
            Resize(0f, 0f, sizeZ.GetValue() * (text.Contains(StringPool.GetString(313760863)) ? -1 : 1));
        }
    }

    private void OnPositionChanged(object sender, EventArgs e)
    {
        // Outside RefreshPanel, editing any single coordinate sends all three current values as
        // one absolute move.
        if (isLoaded) return;
        MoveTo(positionX.GetValue(), positionY.GetValue(), positionZ.GetValue());
    }

    private void OnSideLocationChanged(object sender, EventArgs e)
    {
        // Re-sends the current position so that the newly chosen side is applied without changing
        // the coordinates.
        if (isLoaded) return;
        MoveTo(positionX.GetValue(), positionY.GetValue(), positionZ.GetValue());
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// RefreshPanel calls this with whether models are present; base handling runs first, then all
    /// three groups and secondOption are shown or hidden together.
    /// </summary>
    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        positionLabel.SetIsVisible(active);
        moveLabel.SetIsVisible(active);
        sizeLabel.SetIsVisible(active);
        secondOption.SetIsVisible(active);
    }

    /// <summary>
    /// Captures the panel state when the action happens; the models come from GetModelsForView on
    /// each call, so every operation targets the models in view at that moment.
    /// </summary>
    private BoundingBoxOperation CreateOperation()
    {
        return new BoundingBoxOperation
        {
            FirstOption = firstOption.GetValue(),
            SecondOption = secondOption.GetValue(),
            SideLocation = sideLocationSelector.GetSelectedValue(),
            Models = PrintSession.GetModelsForView()
        };
    }


    /// <summary>
    /// Relative move: IsAbsolute and IsResize keep their defaults, and the axes not being stepped
    /// get zero offsets.
    /// </summary>
    private void Move(float dtx, float dty, float dtz)
    {
        var operation = CreateOperation();
        operation.MoveX = dtx;
        operation.MoveY = dty;
        operation.MoveZ = dtz;
        ToolbarCommands.Move.ApplyMove(operation);
    }


    /// <summary>
    /// Here dtx, dty and dtz are the target coordinates read from the position inputs, and
    /// IsAbsolute marks them as such.
    /// </summary>
    private void MoveTo(float dtx, float dty, float dtz)
    {
        var operation = CreateOperation();
        operation.IsAbsolute = true;
        operation.MoveX = dtx;
        operation.MoveY = dty;
        operation.MoveZ = dtz;
        ToolbarCommands.Move.ApplyMove(operation);
    }


    /// <summary>
    /// Sets IsResize and SizeX to SizeZ, leaves the move fields at their defaults, and still goes
    /// through the Move command's ApplyMove.
    /// </summary>
    private void Resize(float dtx, float dty, float dtz)
    {
        var operation = CreateOperation();
        operation.IsResize = true;
        operation.SizeX = dtx;
        operation.SizeY = dty;
        operation.SizeZ = dtz;
        ToolbarCommands.Move.ApplyMove(operation);
    }
}
