using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed class SupportSettingsPanel3 : IDisposable
{
    private EventHandler densityChanged;
    private EventHandler structureTypeChanged;
    private EventHandler footTypeChanged;
    private EventHandler angleChanged;
    public GridLayout GeneralGroup;
    private IValueControl btnDensity;
    private ISelectableList<ImageListItem> objectControlStructureType;
    private EnumSelector<MiteZa.fsettings.SupportFootType> objectControlFootType;
    private IScene tabDesignSurface;
    private GridLayout tabCritical;
    private GridLayout tabCrease;
    private GridLayout tabNonCritical;
    private GridLayout tabMisc;
    private GridLayout tabInternal;
    private GridLayout tabExperimental;
    private IPreviewItem btnCriticalSurface;
    private NumericInput btnCriticalDensity;
    private IValueControl btnCriticalAngle;
    private EnumSelector<MiteZa.fsettings.PointSampling> objectControlCriticalSurfacePointSampling;
    private IPreviewItem btnIgnoreSmallSurfaces;
    private NumericInput btnCriticalIgnoreMinSize;
    private IPreviewItem btnCriticalHeight;
    private NumericInput btnCriticalOffset;
    private IPreviewItem btnNonCriticalSurface;
    private NumericInput btnNonCriticalDensity;
    private IValueControl btnNonCriticalAngle;
    private EnumSelector<MiteZa.fsettings.PointSampling> objectControlNonCriticalPointSampling;
    private IPreviewItem btnNonCriticalIgnoreMinSize;
    private NumericInput btnNonCriticalMinSize;
    private IPreviewItem btnNonCriticalHeight;
    private NumericInput btnNonCriticalOffset;
    private IPreviewItem btnCrease;
    private NumericInput btnCreaseDensity;
    private IPreviewItem btnCreaseOffset;
    private NumericInput btnCreaseEdgeOffset;
    private IPreviewItem btnIgnoreSmallCreases;
    private NumericInput btnIgnoreSmallCreasesAmount;
    private NumericInput btnCreaseAngle;
    private IPreviewItem btnZMinima;
    private NumericInput btnZMinimaTipBlend;
    private IPreviewItem btnInternalSupports;
    private IntEditor objectControlInternalSupportCount;
    private NumericInput btnSupportsLowerBorder;
    private IPreviewItem objectControlLowerBorderProps;
    private IPreviewItem btnPlaceAboveBaseSurface;
    private NumericInput btnPlaceAboveBaseSurfaceAmount;
    private IPreviewItem btnSegments;
    private NumericInput btnSegmentsX;
    private NumericInput btnSegmentsY;
    private ExportSink objectControlPointFilterFormula;

    /// <summary>
    /// Creates the controls that BuildLayout places; ApplyProfile gives them the profile's values.
    /// Names are the SupportProfile properties each control edits (ReadProfile); SupportProfile
    /// carries no range attributes, so lengths take 0.1 mm steps, angles whole degrees and the
    /// density a percentage around its 100 baseline.
    /// </summary>
    public SupportSettingsPanel3()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        string mm = StringPool.GetString(313765065);
        string degrees = StringPool.GetString(313768189);
        string percent = StringPool.GetString(313764406);
        MiteZa.fsettings.SupportProfile defaults = new MiteZa.fsettings.SupportProfile();
        GeneralGroup = f.CreateMultiGroupItem(null);
        tabDesignSurface = f.CreateScene();
        tabCritical = f.CreateMultiGroupItem(null);
        tabCrease = f.CreateMultiGroupItem(null);
        tabNonCritical = f.CreateMultiGroupItem(null);
        tabMisc = f.CreateMultiGroupItem(null);
        tabInternal = f.CreateMultiGroupItem(null);
        tabExperimental = f.CreateMultiGroupItem(null);
        btnDensity = f.CreateRangeToggleItem(nameof(defaults.Density), (int)defaults.Density, 1, 1000, 1, percent, false, string.Empty);
        objectControlStructureType = f.CreateObjectItem<ImageListItem>(nameof(defaults.SupportStructureType), string.Empty);
        objectControlFootType = f.CreateEnumItem<MiteZa.fsettings.SupportFootType>(nameof(defaults.SupportFootType), string.Empty);
        btnCriticalSurface = f.CreatePreviewItem(nameof(defaults.CriticalSurface), string.Empty, defaults.CriticalSurface, string.Empty);
        btnCriticalDensity = f.CreateBoxItem(nameof(defaults.CriticalSurfaceDensity), defaults.CriticalSurfaceDensity, 0.1f, 100f, 0.1f, mm, string.Empty);
        btnCriticalAngle = f.CreateRangeToggleItem(nameof(defaults.CriticalAngle), (int)defaults.CriticalAngle, 0, 90, 1, degrees, false, string.Empty);
        objectControlCriticalSurfacePointSampling = f.CreateEnumItem<MiteZa.fsettings.PointSampling>(nameof(defaults.PointSampling), string.Empty);
        btnIgnoreSmallSurfaces = f.CreatePreviewItem(nameof(defaults.IgnoreSmallSurfaces), string.Empty, defaults.IgnoreSmallSurfaces, string.Empty);
        btnCriticalIgnoreMinSize = f.CreateBoxItem(nameof(defaults.IgnoreSmallSurfacesAmount), defaults.IgnoreSmallSurfacesAmount, 0f, 1000f, 0.1f, mm, string.Empty);
        btnCriticalHeight = f.CreatePreviewItem(nameof(defaults.CriticalSurfaceSampleBorder), string.Empty, defaults.CriticalSurfaceSampleBorder, string.Empty);
        btnCriticalOffset = f.CreateBoxItem(nameof(defaults.CriticalSurfaceOffset), defaults.CriticalSurfaceOffset, 0f, 100f, 0.1f, mm, string.Empty);
        btnNonCriticalSurface = f.CreatePreviewItem(nameof(defaults.NonCriticalSurface), string.Empty, defaults.NonCriticalSurface, string.Empty);
        btnNonCriticalDensity = f.CreateBoxItem(nameof(defaults.NonCriticalSurfaceDensity), defaults.NonCriticalSurfaceDensity, 0.1f, 100f, 0.1f, mm, string.Empty);
        btnNonCriticalAngle = f.CreateRangeToggleItem(nameof(defaults.NonCriticalAngle), (int)defaults.NonCriticalAngle, 0, 90, 1, degrees, false, string.Empty);
        objectControlNonCriticalPointSampling = f.CreateEnumItem<MiteZa.fsettings.PointSampling>(nameof(defaults.NonCriticalSurfacePointSampling), string.Empty);
        btnNonCriticalIgnoreMinSize = f.CreatePreviewItem(nameof(defaults.NonCriticalSurfaceIgnoreSmall), string.Empty, defaults.NonCriticalSurfaceIgnoreSmall, string.Empty);
        btnNonCriticalMinSize = f.CreateBoxItem(nameof(defaults.NonCriticalSurfaceMinSize), defaults.NonCriticalSurfaceMinSize, 0f, 1000f, 0.1f, mm, string.Empty);
        btnNonCriticalHeight = f.CreatePreviewItem(nameof(defaults.NonCriticalSurfaceSampleBorder), string.Empty, defaults.NonCriticalSurfaceSampleBorder, string.Empty);
        btnNonCriticalOffset = f.CreateBoxItem(nameof(defaults.NonCriticalSurfaceOffset), defaults.NonCriticalSurfaceOffset, 0f, 100f, 0.1f, mm, string.Empty);
        btnCrease = f.CreatePreviewItem(nameof(defaults.Crease), string.Empty, defaults.Crease, string.Empty);
        btnCreaseDensity = f.CreateBoxItem(nameof(defaults.CreaseDensity), defaults.CreaseDensity, 0.1f, 100f, 0.1f, mm, string.Empty);
        btnCreaseOffset = f.CreatePreviewItem(nameof(defaults.CreaseOffset), string.Empty, defaults.CreaseOffset, string.Empty);
        btnCreaseEdgeOffset = f.CreateBoxItem(nameof(defaults.CreaseOffsetAmount), defaults.CreaseOffsetAmount, 0f, 100f, 0.1f, mm, string.Empty);
        btnIgnoreSmallCreases = f.CreatePreviewItem(nameof(defaults.IgnoreSmallCreases), string.Empty, defaults.IgnoreSmallCreases, string.Empty);
        btnIgnoreSmallCreasesAmount = f.CreateBoxItem(nameof(defaults.IgnoreSmallCreasesAmount), defaults.IgnoreSmallCreasesAmount, 0f, 1000f, 0.1f, mm, string.Empty);
        btnCreaseAngle = f.CreateBoxItem(nameof(defaults.CreaseAngle), defaults.CreaseAngle, 0f, 180f, 1f, degrees, string.Empty);
        btnZMinima = f.CreatePreviewItem(nameof(defaults.ZMinima), string.Empty, defaults.ZMinima, string.Empty);
        btnZMinimaTipBlend = f.CreateBoxItem(nameof(defaults.ZMinimaTipMultiplier), defaults.ZMinimaTipMultiplier, 0.1f, 10f, 0.1f, string.Empty, string.Empty);
        btnInternalSupports = f.CreatePreviewItem(nameof(defaults.InternalSupports), string.Empty, defaults.InternalSupports, string.Empty);
        objectControlInternalSupportCount = f.CreateRangeItem(nameof(defaults.InternalSupportFeetCount), defaults.InternalSupportFeetCount, 1, 100, 1, string.Empty, string.Empty);
        btnSupportsLowerBorder = f.CreateBoxItem(nameof(defaults.InternalSupportsLowerBorder), defaults.InternalSupportsLowerBorder, 0f, 1000f, 0.1f, mm, string.Empty);
        objectControlLowerBorderProps = f.CreatePreviewItem(nameof(defaults.InternalSupportsLowerBorderProps), string.Empty, defaults.InternalSupportsLowerBorderProps, string.Empty);
        btnPlaceAboveBaseSurface = f.CreatePreviewItem(nameof(defaults.PlaceAboveBase), string.Empty, defaults.PlaceAboveBase, string.Empty);
        btnPlaceAboveBaseSurfaceAmount = f.CreateBoxItem(nameof(defaults.PlaceAboveBaseAmount), defaults.PlaceAboveBaseAmount, 0f, 1000f, 0.1f, mm, string.Empty);
        btnSegments = f.CreatePreviewItem(nameof(defaults.StructureSegments), string.Empty, defaults.StructureSegments, string.Empty);
        btnSegmentsX = f.CreateBoxItem(nameof(defaults.StructureSegmentsX), defaults.StructureSegmentsX, 1f, 100f, 1f, string.Empty, string.Empty);
        btnSegmentsY = f.CreateBoxItem(nameof(defaults.StructureSegmentsY), defaults.StructureSegmentsY, 1f, 100f, 1f, string.Empty, string.Empty);
        objectControlPointFilterFormula = f.CreatePathItem(nameof(defaults.PointFilterFormula), defaults.PointFilterFormula);
    }

    public void BuildLayout()
    {
        GeneralGroup.AddColumns(new float[] { 40.0f, 60.0f });
        GeneralGroup.AddRow(ResourceStrings.ResourceString101(), this.btnDensity);
        GeneralGroup.AddRow(ResourceStrings.LocalizedString2342(), this.objectControlStructureType);
        GeneralGroup.AddRow(ResourceStrings.GetText162(), this.objectControlFootType);
        GeneralGroup.AddRow(StringPool.GetString(313760837));
        tabCritical.AddColumns(new float[] { 40.0f, 60.0f });
        tabCritical.AddRow(ResourceStrings.ResourceString205(), this.btnCriticalSurface);
        tabCritical.AddRow(ResourceStrings.ResourceString101(), this.btnCriticalDensity);
        tabCritical.AddRow(ResourceStrings.ResourceString026(), this.btnCriticalAngle);
        tabCritical.AddRow(ResourceStrings.LocalizedString3292(), this.objectControlCriticalSurfacePointSampling);
        tabCritical.AddRow(ResourceStrings.ResourceString313700846(), this.btnCriticalHeight);
        tabCritical.AddRow(ResourceStrings.ResourceText304(), this.btnCriticalOffset);
        tabCritical.AddRow(this.btnIgnoreSmallSurfaces, this.btnCriticalIgnoreMinSize);
        tabCrease.AddColumns(new float[] { 40.0f, 60.0f });
        tabCrease.AddRow(ResourceStrings.ResourceString205(), this.btnCrease);
        tabCrease.AddRow(ResourceStrings.ResourceString101(), this.btnCreaseDensity);
        tabCrease.AddRow(this.btnCreaseOffset, this.btnCreaseEdgeOffset);
        tabCrease.AddRow(this.btnIgnoreSmallCreases, this.btnIgnoreSmallCreasesAmount);
        tabCrease.AddRow(ResourceStrings.ResourceString008(), this.btnCreaseAngle);
        tabNonCritical.AddColumns(new float[] { 40.0f, 60.0f });
        tabNonCritical.AddRow(ResourceStrings.ResourceString205(), this.btnNonCriticalSurface);
        tabNonCritical.AddRow(ResourceStrings.ResourceString101(), this.btnNonCriticalDensity);
        tabNonCritical.AddRow(ResourceStrings.ResourceText250(), this.btnNonCriticalAngle);
        tabNonCritical.AddRow(ResourceStrings.LocalizedString3292(), this.objectControlNonCriticalPointSampling);
        tabNonCritical.AddRow(ResourceStrings.ResourceString313700846(), this.btnNonCriticalHeight);
        tabNonCritical.AddRow(ResourceStrings.ResourceText304(), this.btnNonCriticalOffset);
        tabNonCritical.AddRow(this.btnNonCriticalIgnoreMinSize, this.btnNonCriticalMinSize);
        tabMisc.AddColumns(new float[] { 40.0f, 60.0f });
        tabMisc.AddRow(ResourceStrings.ResourceString205(), this.btnZMinima);
        tabMisc.AddRow(ResourceStrings.GetString253(), this.btnZMinimaTipBlend);
        tabInternal.AddColumns(new float[] { 40.0f, 60.0f });
        tabInternal.AddRow(this.btnInternalSupports);
        tabInternal.AddRow(ResourceStrings.LocalizedString231(), this.objectControlInternalSupportCount);
        tabInternal.AddRow(ResourceStrings.GetText042(), this.btnSupportsLowerBorder);
        tabInternal.AddRow(this.objectControlLowerBorderProps);
        tabExperimental.AddColumns(new float[] { 40.0f, 60.0f });
        tabExperimental.AddRow(this.btnPlaceAboveBaseSurface, this.btnPlaceAboveBaseSurfaceAmount);
        tabExperimental.AddRow(this.btnSegments);
        this.btnSegmentsY.SetDecimals(0);
        this.btnSegmentsX.SetDecimals(0);
        tabExperimental.AddRow(ResourceStrings.GetString210(), this.btnSegmentsX);
        tabExperimental.AddRow(ResourceStrings.GetString228(), this.btnSegmentsY);
        this.objectControlPointFilterFormula.SetNote(ResourceStrings.LocalizedString2802());
        tabExperimental.AddRow(ResourceStrings.LocalizedString2792(), this.objectControlPointFilterFormula);
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313698175), ResourceStrings.ResourceString029(), tabCritical, true, IconCache.GetIcon(typeof(ArcAndDotDrawing), null));
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313699952), ResourceStrings.ResourceText252(), tabNonCritical, true, IconCache.GetIcon(typeof(OrangeArcDrawing), null));
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313744549), ResourceStrings.ResourceString014(), tabCrease, true, IconCache.GetIcon(typeof(TriangleCreaseSketch), null));
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313718179), ResourceStrings.GetString250(), tabMisc, true, IconCache.GetIcon(typeof(LogoShapes), null));
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313615979), ResourceStrings.LocalizedString233(), tabInternal, true, null);
        tabDesignSurface.AddLinkedObject(StringPool.GetString(
            313696392), ResourceStrings.ResourceString313696392(), tabExperimental, true, null);
        GeneralGroup.AddRow(tabDesignSurface);
        if (!AppBootstrap.IsCrossPlatform)
        {
            tabDesignSurface.SetOrder(260);
        }
        InitializeSupportStructureTypeButton();
    }
    public void WireEvents()
    {
        btnCriticalSurface.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnIgnoreSmallSurfaces.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnNonCriticalSurface.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnNonCriticalIgnoreMinSize.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnCrease.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnIgnoreSmallCreases.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnCreaseOffset.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnZMinima.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnInternalSupports.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnSegments.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnPlaceAboveBaseSurface.AddSelectionChanged((sender, e) => UpdateEnabledStates());
        btnDensity.AddValueChanged((sender, e) => densityChanged?.Invoke(sender, e));
        this.objectControlStructureType.AddFinished((sender, e) =>
        {
            structureTypeChanged?.Invoke(sender, e);
            UpdateEnabledStates();
        });
        objectControlFootType.AddSelectionListener((sender, e) => footTypeChanged?.Invoke(sender, e));
        btnCriticalAngle.AddValueChanged((sender, e) => angleChanged?.Invoke(sender, e));
        btnNonCriticalAngle.AddValueChanged((sender, e) => angleChanged?.Invoke(sender, e));
        List<Type> allowedTypes = new List<Type> { typeof(SupportPoint2) };
        objectControlPointFilterFormula.AddEditRequested((sender, e) => PartTreeDialog.Show(objectControlPointFilterFormula, ResourceStrings.LocalizedString032(), allowedTypes, ResourceStrings.LocalizedString2802()));
    }
    public void AddDensityChanged(EventHandler handler)
    {
        EventHandler current = densityChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref densityChanged, (EventHandler)Delegate.Combine(previous, handler), previous);
        }
        while (current != previous);
    }
    public void RemoveDensityChanged(EventHandler handler)
    {
        EventHandler current = densityChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref densityChanged, (EventHandler)Delegate.Remove(previous, handler), previous);
        }
        while (current != previous);
    }
    public void AddStructureTypeChanged(EventHandler handler)
    {
        EventHandler current = structureTypeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref structureTypeChanged, (EventHandler)Delegate.Combine(previous, handler), previous);
        }
        while (current != previous);
    }
    public void RemoveStructureTypeChanged(EventHandler handler)
    {
        EventHandler current = structureTypeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref structureTypeChanged, (EventHandler)Delegate.Remove(previous, handler), previous);
        }
        while (current != previous);
    }
    public void AddFootTypeChanged(EventHandler handler)
    {
        EventHandler current = footTypeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref footTypeChanged, (EventHandler)Delegate.Combine(previous, handler), previous);
        }
        while (current != previous);
    }
    public void RemoveFootTypeChanged(EventHandler handler)
    {
        EventHandler current = footTypeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref footTypeChanged, (EventHandler)Delegate.Remove(previous, handler), previous);
        }
        while (current != previous);
    }
    public void AddAngleChanged(EventHandler handler)
    {
        EventHandler current = angleChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref angleChanged, (EventHandler)Delegate.Combine(previous, handler), previous);
        }
        while (current != previous);
    }
    public void RemoveAngleChanged(EventHandler handler)
    {
        EventHandler current = angleChanged;
        EventHandler previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref angleChanged, (EventHandler)Delegate.Remove(previous, handler), previous);
        }
        while (current != previous);
    }
    public void UpdateEnabledStates()
    {
        this.btnCriticalDensity.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.btnCriticalAngle.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.objectControlCriticalSurfacePointSampling.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.btnCriticalHeight.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.btnCriticalOffset.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.btnIgnoreSmallSurfaces.SetEnabled(this.btnCriticalSurface.GetIsSelected());
        this.btnCriticalIgnoreMinSize.SetEnabled(this.btnCriticalSurface.GetIsSelected() && this.btnIgnoreSmallSurfaces.GetIsSelected());
        this.btnNonCriticalDensity.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.btnNonCriticalAngle.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.objectControlNonCriticalPointSampling.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.btnNonCriticalHeight.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.btnNonCriticalOffset.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.btnNonCriticalIgnoreMinSize.SetEnabled(this.btnNonCriticalSurface.GetIsSelected());
        this.btnNonCriticalMinSize.SetEnabled(this.btnNonCriticalSurface.GetIsSelected() && this.btnNonCriticalIgnoreMinSize.GetIsSelected());
        this.btnCreaseOffset.SetEnabled(this.btnCrease.GetIsSelected());
        this.btnCreaseDensity.SetEnabled(this.btnCrease.GetIsSelected());
        this.btnCreaseEdgeOffset.SetEnabled(this.btnCreaseOffset.GetIsSelected() && this.btnCrease.GetIsSelected());
        this.btnIgnoreSmallCreases.SetEnabled(this.btnCrease.GetIsSelected());
        this.btnIgnoreSmallCreasesAmount.SetEnabled(this.btnIgnoreSmallCreases.GetIsSelected() && this.btnCrease.GetIsSelected());
        this.btnZMinimaTipBlend.SetEnabled(this.btnZMinima.GetIsSelected());
        this.btnSegmentsX.SetEnabled(this.btnSegments.GetIsSelected());
        this.btnSegmentsY.SetEnabled(this.btnSegments.GetIsSelected());
        this.btnPlaceAboveBaseSurfaceAmount.SetEnabled(this.btnPlaceAboveBaseSurface.GetIsSelected());
        var ss = GetStructureType();
        bool visible = ss == MiteZa.fsettings.SupportStructureType.SplitScaffolding || ss == MiteZa.fsettings.SupportStructureType.SinglePoles;
        this.btnInternalSupports.SetEnabled(visible);
        this.objectControlInternalSupportCount.SetEnabled(visible && this.btnInternalSupports.GetIsSelected());
        this.btnSupportsLowerBorder.SetEnabled(visible && this.btnInternalSupports.GetIsSelected());
        this.objectControlLowerBorderProps.SetEnabled(visible && this.btnInternalSupports.GetIsSelected());
    }
    private void InitializeSupportStructureTypeButton()
    {
        int k = 0;
        List<ImageItem2> supportStructureList = ReflectionMapper.GetEnumInfos(typeof(MiteZa.fsettings.SupportStructureType));
        List<ImageListItem> items = new List<ImageListItem>();
        foreach (ImageItem2 expo in supportStructureList)
        {
            var sst = (MiteZa.fsettings.SupportStructureType)k;
            ImageListItem ssot = new ImageListItem(expo.GetLabel(), k.ToString(), expo.Thumbnail);
            ++k;
            if (UiTheme.structureTypes.Count <= 0 || UiTheme.structureTypes.Contains(sst))
            {
                if (sst == MiteZa.fsettings.SupportStructureType.LargeLattice)
                {
                    if (!ToolbarCommands.LatticeSupport.IsSupported())
                    {
                        continue;
                    }
                    ssot.SetDisplayName(ssot.ReadDisplayName() + StringPool.GetString(313762144) + UiTheme.GetAppIdentifier() + StringPool.GetString(313762152));
                }
                items.Add(ssot);
            }
        }
        objectControlStructureType.FObjects = items;
    }
    public MiteZa.fsettings.SupportStructureType GetStructureType()
    {
        ImageListItem sel = objectControlStructureType.FSelectedObject;
        MiteZa.fsettings.SupportStructureType selSstType = MiteZa.fsettings.SupportStructureType.SplitScaffolding;
        if (sel != null)
        {
            selSstType = (MiteZa.fsettings.SupportStructureType)int.Parse(sel.ReadIdentifier());
        }
        return selSstType;
    }
    public void SelectStructureType(MiteZa.fsettings.SupportStructureType stype)
    {
        int typeValue = (int)stype;
        Func<ImageListItem, bool> func = a => a.ReadIdentifier() == typeValue.ToString();
        var item = objectControlStructureType.FObjects.FirstOrDefault(func);
        if (item != null)
        {
            objectControlStructureType.FSelectedObject = item;
        }
    }
    public MiteZa.fsettings.SupportFootType GetFootType()
    {
        return objectControlFootType.GetValue();
    }
    public void SetFootType(MiteZa.fsettings.SupportFootType stype)
    {
        objectControlFootType.SetValue(stype);
    }
    public void ApplyDensity(float den)
    {
        const float baseDensity = 4;
        this.btnCriticalDensity.SetValue(baseDensity * den / (this.btnDensity.GetValue() / 100f));
        this.btnCreaseDensity.SetValue(4f * den / (this.btnDensity.GetValue() / 100f));
        this.btnNonCriticalDensity.SetValue(12f * den / (this.btnDensity.GetValue() / 100f));
    }
    public float GetCriticalAngle()
    {
        return this.btnCriticalAngle.GetValue();
    }
    public float GetNonCriticalAngle()
    {
        return this.btnNonCriticalAngle.GetValue();
    }
    public float GetCreaseAngle()
    {
        return this.btnCreaseAngle.GetValue();
    }
    public void ApplyProfile(MiteZa.fsettings.SupportProfile profile)
    {
        this.btnDensity.Value = (int)profile.Density;
        SelectStructureType(profile.SupportStructureType);
        this.objectControlFootType.SetValue(profile.SupportFootType);
        this.btnCriticalSurface.SetIsSelected(profile.CriticalSurface);
        this.btnCriticalDensity.SetValue(profile.CriticalSurfaceDensity);
        this.objectControlCriticalSurfacePointSampling.SetValue(profile.PointSampling);
        this.btnCriticalOffset.SetValue(profile.CriticalSurfaceOffset);
        this.btnCriticalAngle.Value = (int)profile.CriticalAngle;
        this.btnIgnoreSmallSurfaces.SetIsSelected(profile.IgnoreSmallSurfaces);
        this.btnCriticalIgnoreMinSize.SetValue(profile.IgnoreSmallSurfacesAmount);
        this.btnCriticalHeight.SetIsSelected(profile.CriticalSurfaceSampleBorder);
        this.btnNonCriticalSurface.SetIsSelected(profile.NonCriticalSurface);
        this.btnNonCriticalDensity.SetValue(profile.NonCriticalSurfaceDensity);
        this.objectControlNonCriticalPointSampling.SetValue(profile.NonCriticalSurfacePointSampling);
        this.btnNonCriticalOffset.SetValue(profile.NonCriticalSurfaceOffset);
        this.btnNonCriticalAngle.Value = (int)profile.NonCriticalAngle;
        this.btnNonCriticalIgnoreMinSize.SetIsSelected(profile.NonCriticalSurfaceIgnoreSmall);
        this.btnNonCriticalMinSize.SetValue(profile.NonCriticalSurfaceMinSize);
        this.btnNonCriticalHeight.SetIsSelected(profile.NonCriticalSurfaceSampleBorder);
        this.btnCrease.SetIsSelected(profile.Crease);
        this.btnCreaseDensity.SetValue(profile.CreaseDensity);
        this.btnCreaseOffset.SetIsSelected(profile.CreaseOffset);
        this.btnCreaseEdgeOffset.SetValue(profile.CreaseOffsetAmount);
        this.btnIgnoreSmallCreases.SetIsSelected(profile.IgnoreSmallCreases);
        this.btnIgnoreSmallCreasesAmount.SetValue(profile.IgnoreSmallCreasesAmount);
        this.btnCreaseAngle.SetValue(profile.CreaseAngle);
        this.btnZMinima.SetIsSelected(profile.ZMinima);
        this.btnZMinimaTipBlend.SetValue(profile.ZMinimaTipMultiplier);
        this.btnInternalSupports.SetIsSelected(profile.InternalSupports);
        this.btnSupportsLowerBorder.SetValue(profile.InternalSupportsLowerBorder);
        this.objectControlLowerBorderProps.SetIsSelected(profile.InternalSupportsLowerBorderProps);
        this.objectControlInternalSupportCount.SetValue(profile.InternalSupportFeetCount);
        this.btnSegments.SetIsSelected(profile.StructureSegments);
        this.btnSegmentsX.SetValue(profile.StructureSegmentsX);
        this.btnSegmentsY.SetValue(profile.StructureSegmentsY);
        this.objectControlPointFilterFormula.SetName4(profile.PointFilterFormula);
        this.btnPlaceAboveBaseSurface.SetIsSelected(profile.PlaceAboveBase);
        this.btnPlaceAboveBaseSurfaceAmount.SetValue(profile.PlaceAboveBaseAmount);
        UpdateEnabledStates();
    }
    public void ReadProfile(MiteZa.fsettings.SupportProfile profile)
    {
        profile.Density = this.btnDensity.GetValue();
        profile.SupportStructureType = GetStructureType();
        profile.SupportFootType = this.objectControlFootType.GetValue();
        profile.CriticalSurface = this.btnCriticalSurface.GetIsSelected();
        profile.CriticalSurfaceDensity = this.btnCriticalDensity.GetValue();
        profile.PointSampling = this.objectControlCriticalSurfacePointSampling.GetValue();
        profile.CriticalSurfaceOffset = this.btnCriticalOffset.GetValue();
        profile.CriticalAngle = this.btnCriticalAngle.GetValue();
        profile.IgnoreSmallSurfaces = this.btnIgnoreSmallSurfaces.GetIsSelected();
        profile.IgnoreSmallSurfacesAmount = this.btnCriticalIgnoreMinSize.GetValue();
        profile.CriticalSurfaceSampleBorder = this.btnCriticalHeight.GetIsSelected();
        profile.NonCriticalSurface = this.btnNonCriticalSurface.GetIsSelected();
        profile.NonCriticalSurfaceDensity = this.btnNonCriticalDensity.GetValue();
        profile.NonCriticalSurfacePointSampling = this.objectControlNonCriticalPointSampling.GetValue();
        profile.NonCriticalSurfaceOffset = this.btnNonCriticalOffset.GetValue();
        profile.NonCriticalAngle = this.btnNonCriticalAngle.GetValue();
        profile.NonCriticalSurfaceIgnoreSmall = this.btnNonCriticalIgnoreMinSize.GetIsSelected();
        profile.NonCriticalSurfaceMinSize = this.btnNonCriticalMinSize.GetValue();
        profile.NonCriticalSurfaceSampleBorder = this.btnNonCriticalHeight.GetIsSelected();
        profile.Crease = this.btnCrease.GetIsSelected();
        profile.CreaseDensity = this.btnCreaseDensity.GetValue();
        profile.CreaseOffset = this.btnCreaseOffset.GetIsSelected();
        profile.CreaseOffsetAmount = this.btnCreaseEdgeOffset.GetValue();
        profile.IgnoreSmallCreases = this.btnIgnoreSmallCreases.GetIsSelected();
        profile.IgnoreSmallCreasesAmount = this.btnIgnoreSmallCreasesAmount.GetValue();
        profile.CreaseAngle = this.btnCreaseAngle.GetValue();
        profile.ZMinima = this.btnZMinima.GetIsSelected();
        profile.ZMinimaTipMultiplier = this.btnZMinimaTipBlend.GetValue();
        profile.InternalSupports = this.btnInternalSupports.GetIsSelected();
        profile.InternalSupportsLowerBorder = this.btnSupportsLowerBorder.GetValue();
        profile.InternalSupportsLowerBorderProps = this.objectControlLowerBorderProps.GetIsSelected();
        profile.InternalSupportFeetCount = this.objectControlInternalSupportCount.GetValue();
        profile.StructureSegments = this.btnSegments.GetIsSelected();
        profile.StructureSegmentsX = (int)this.btnSegmentsX.GetValue();
        profile.StructureSegmentsY = (int)this.btnSegmentsY.GetValue();
        profile.PointFilterFormula = this.objectControlPointFilterFormula.GetName4();
        profile.PlaceAboveBase = this.btnPlaceAboveBaseSurface.GetIsSelected();
        profile.PlaceAboveBaseAmount = this.btnPlaceAboveBaseSurfaceAmount.GetValue();
    }
    public void SetPanelEnabled(bool addedByHuman)
    {
        this.GeneralGroup.SetEnabled(addedByHuman);
        this.tabExperimental.SetEnabled(addedByHuman);
        this.tabInternal.SetEnabled(addedByHuman);
    }
    public void Dispose()
    {
    }
}
