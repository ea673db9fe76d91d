/*
 * Accumulates geometry, volume, weight and price totals over a set of mesh parts and exposes them
 * as properties tagged with localized keys. Each AddStlPart call grows the bounding box, adds
 * counts and surface, and feeds the model volume and then the support volume into
 * CalculateStlProperties. That method multiplies by the copy count and splits volume and weight
 * twice: by print profile (current versus material profile) and by model versus support.
 * UpdatePricesAndSlices then prices both profile totals and reads the slice count and print time
 * from the shared PrintSession, while UpdateSlices refreshes only the slice data. Read-only
 * properties derive ml by dividing mm3 by 1000, give scale and support share as percentages (a
 * zero total volume yields a ratio of 0 instead of dividing), and read sizes from Bounds. Reset
 * zeroes the running totals before a new set of parts is added.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiteZa.objects;
using MiteZa.fsettings;

/// <summary>
/// 部件集合属性类，记录部件集合属性信息
/// </summary>
[LocalizedText("Part geometry information")]
internal sealed class PartGeometry : IVariableProvider
{
    /// <summary>
    /// 部件名称
    /// </summary>
    private string _partName = null;
    /// <summary>
    /// 部件数量
    /// </summary>
    private int _partCount = 0;
    /// <summary>
    /// 面数量
    /// </summary>
    private int _faceCount = 0;
    /// <summary>
    /// 顶点数量
    /// </summary>
    private int _vertexCount = 0;
    /// <summary>
    /// 面积
    /// </summary>
    private float _surface = 0;
    /// <summary>
    /// 模型X尺寸（未缩放，mm）
    /// </summary>
    private float _sizeOriginalX = 0;
    /// <summary>
    /// 模型Y尺寸（未缩放，mm）
    /// </summary>
    private float _sizeOriginalY = 0;
    /// <summary>
    /// 模型Z尺寸（未缩放，mm）
    /// </summary>
    private float _sizeOriginalZ = 0;
    /// <summary>
    /// X轴缩放
    /// </summary>
    private float _scaleX = 0;
    /// <summary>
    /// Y轴缩放
    /// </summary>
    private float _scaleY = 0;
    /// <summary>
    /// Z轴缩放
    /// </summary>
    private float _scaleZ = 0;
    /// <summary>
    /// 体积
    /// </summary>
    private float _volume = 0;
    /// <summary>
    /// 模型体积
    /// </summary>
    private float _volumeModel = 0;
    /// <summary>
    /// 支撑体积
    /// </summary>
    private float _volumeSupport = 0;
    /// <summary>
    /// 打印体积1
    /// </summary>
    private float _volumePrintProfile1 = 0;
    /// <summary>
    /// 打印体积2
    /// </summary>
    private float _volumePrintProfile2 = 0;
    /// <summary>
    /// 重量
    /// </summary>
    private float _weight = 0;
    /// <summary>
    /// 支撑重量
    /// </summary>
    private float _weightSupport = 0;
    /// <summary>
    /// 模型重量
    /// </summary>
    private float _weightModel = 0;
    /// <summary>
    /// 打印重量1
    /// </summary>
    private float _weightPrintProfile1 = 0;
    /// <summary>
    /// 打印重量2
    /// </summary>
    private float _weightPrintProfile2 = 0;
    /// <summary>
    /// 价格
    /// </summary>
    private float _price = 0;
    /// <summary>
    /// 打印价格1
    /// </summary>
    private float _pricePrintProfile1 = 0;
    /// <summary>
    /// 打印价格2
    /// </summary>
    private float _pricePrintProfile2 = 0;
    /// <summary>
    /// 高度切片的数量
    /// </summary>
    private int _sliceCount = 0;
    /// <summary>
    /// 打印时间
    /// </summary>
    private string printTime = null;

    /// <summary>
    /// Grown by union with each added part's clip box and emptied by Reset; the SizeXMm3, SizeYMm3
    /// and SizeZMm3 properties read its extent per axis.
    /// </summary>
    public BoundingBox3 Bounds = new BoundingBox3();


    /// <summary>
    /// 部件名称
    /// </summary>
    [LocalizedKey("PartNames")]
    public string PartNames { get => _partName; set => _partName = value; }

    /// <summary>
    /// 部件数量
    /// </summary>
    [LocalizedKey("PartCount")]
    public int PartCount { get => _partCount; set => _partCount = value; }

    /// <summary>
    /// 面数量
    /// </summary>
    [LocalizedKey("FaceCount")]
    public int FaceCount { get => _faceCount; set => _faceCount = value; }
    /// <summary>
    /// 顶点数量
    /// </summary>
    [LocalizedKey("VertexCount")]
    public int VertexCount { get => _vertexCount; set => _vertexCount = value; }
    /// <summary>
    /// 模型X尺寸（未缩放，mm）
    /// </summary>
    [LocalizedKey("SizeOriginalXMm")]
    public float SizeOriginalXMm { get => _sizeOriginalX; set => _sizeOriginalX = value; }

    /// <summary>
    /// 模型Y尺寸（未缩放，mm）
    /// </summary>
    [LocalizedKey("SizeOriginalYMm")]
    public float SizeOriginalYMm { get => _sizeOriginalY; set => _sizeOriginalY = value; }

    /// <summary>
    /// 模型Z尺寸（未缩放，mm）
    /// </summary>
    [LocalizedKey("SizeOriginalZMm")]
    public float SizeOriginalZMm { get => _sizeOriginalZ; set => _sizeOriginalZ = value; }

    /// <summary>
    /// X轴缩放
    /// </summary>
    [LocalizedKey("ScaleX")]
    public float ScaleX { get => _scaleX; set => _scaleX = value; }

    /// <summary>
    /// Y轴缩放
    /// </summary>
    [LocalizedKey("ScaleY")]
    public float ScaleY { get => _scaleY; set => _scaleY = value; }

    /// <summary>
    /// Z轴缩放
    /// </summary>
    [LocalizedKey("ScaleZ")]
    public float ScaleZ { get => _scaleZ; set => _scaleZ = value; }

    /// <summary>
    /// 面积
    /// </summary>
    [LocalizedKey("Surface")]
    public float Surface { get => _surface; set => _surface = value; }

    /// <summary>
    /// 体积（mm3）
    /// </summary>
    [LocalizedKey("Volume")]
    public float Volume { get => _volume; set => _volume = value; }

    /// <summary>
    /// 模型体积
    /// </summary>
    [LocalizedKey("VolumeModel")]
    public float VolumeModel { get => _volumeModel; set => _volumeModel = value; }

    /// <summary>
    /// 支撑体积
    /// </summary>
    [LocalizedKey("VolumeSupport")]
    public float VolumeSupport { get => _volumeSupport; set => _volumeSupport = value; }

    /// <summary>
    /// 打印体积1
    /// </summary>
    [LocalizedKey("VolumePrintProfile1")]
    public float VolumePrintProfile1 { get => _volumePrintProfile1; set => _volumePrintProfile1 = value; }

    /// <summary>
    /// 打印体积2
    /// </summary>
    [LocalizedKey("VolumePrintProfile2")]
    public float VolumePrintProfile2 { get => _volumePrintProfile2; set => _volumePrintProfile2 = value; }

    /// <summary>
    /// 重量
    /// </summary>
    [LocalizedKey("Weight")]
    public float Weight { get => _weight; set => _weight = value; }

    /// <summary>
    /// 支撑重量
    /// </summary>
    [LocalizedKey("WeightSupport")]
    public float WeightSupport { get => _weightSupport; set => _weightSupport = value; }

    /// <summary>
    /// 模型重量
    /// </summary>
    [LocalizedKey("WeightModel")]
    public float WeightModel { get => _weightModel; set => _weightModel = value; }

    /// <summary>
    /// 打印重量1
    /// </summary>
    [LocalizedKey("WeightPrintProfile1")]
    public float WeightPrintProfile1 { get => _weightPrintProfile1; set => _weightPrintProfile1 = value; }

    /// <summary>
    /// 打印重量2
    /// </summary>
    [LocalizedKey("WeightPrintProfile2")]
    public float WeightPrintProfile2 { get => _weightPrintProfile2; set => _weightPrintProfile2 = value; }

    /// <summary>
    /// 价格
    /// </summary>
    [LocalizedKey("Price")]
    public float Price { get => _price; set => _price = value; }

    /// <summary>
    /// 打印价格1
    /// </summary>
    [LocalizedKey("PricePrintProfile1")]
    public float PricePrintProfile1 { get => _pricePrintProfile1; set => _pricePrintProfile1 = value; }

    /// <summary>
    /// 打印价格2
    /// </summary>
    [LocalizedKey("PricePrintProfile2")]
    public float PricePrintProfile2 { get => _pricePrintProfile2; set => _pricePrintProfile2 = value; }

    /// <summary>
    /// 体积ml
    /// </summary>
    [LocalizedKey("VolumeMl")]
    public float VolumeMl { get => _volume / 1000; }

    /// <summary>
    /// 模型体积ml
    /// </summary>
    [LocalizedKey("VolumeModelMl")]
    public float VolumeModelMl { get => _volumeModel / 1000; }
    /// <summary>
    /// 支撑体积ml
    /// </summary>
    [LocalizedKey("VolumeSupportMl")]
    public float VolumeSupportMl { get => _volumeSupport / 1000; }

    /// <summary>
    /// 打印体积ml
    /// </summary>
    [LocalizedKey("VolumePrintProfile1Ml")]
    public float VolumePrintProfile1Ml { get => _volumePrintProfile1 / 1000; }

    /// <summary>
    /// 打印体积2
    /// </summary>
    [LocalizedKey("VolumePrintProfile2Ml")]
    public float VolumePrintProfile2Ml { get => _volumePrintProfile2 / 1000; }

    /// <summary>
    /// 支撑比例
    /// </summary>
    [LocalizedKey("RatioSupports")]
    public float RatioSupports { get => _volume != 0 ? _volumeSupport / _volume : 0; }

    /// <summary>
    /// 支撑比例百分比
    /// </summary>
    [LocalizedKey("RatioSupportsPercentage")]
    public float RatioSupportsPercentage { get => _volume != 0 ? 100F * _volumeSupport / _volume : 0; }

    /// <summary>
    /// X轴缩放倍数百分比
    /// </summary>
    [LocalizedKey("ScalePercentageX")]
    public float ScalePercentageX { get => _scaleX * 100; }

    /// <summary>
    /// Y轴缩放倍数百分比
    /// </summary>
    [LocalizedKey("ScalePercentageY")]
    public float ScalePercentageY { get => _scaleY * 100; }

    /// <summary>
    /// Z轴缩放倍数百分比
    /// </summary>
    [LocalizedKey("ScalePercentageZ")]
    public float ScalePercentageZ { get => _scaleZ * 100; }

    /// <summary>
    /// 尺寸X mm3
    /// </summary>
    [LocalizedKey("SizeXMm3")]
    public float SizeXMm3 { get => Bounds.Size().VectorX; }

    /// <summary>
    /// 尺寸Y mm3
    /// </summary>
    [LocalizedKey("SizeYMm3")]
    public float SizeYMm3 { get => Bounds.Size().VectorY; }

    /// <summary>
    /// 尺寸Z mm3
    /// </summary>
    [LocalizedKey("SizeZMm3")]
    public float SizeZMm3 { get => Bounds.Size().Z; }

    /// <summary>
    /// 切片数量
    /// </summary>
    [LocalizedKey("SliceCount")]
    public int SliceCount { get => _sliceCount; set => _sliceCount = value; }

    /// <summary>
    /// 打印时间
    /// </summary>
    [LocalizedKey("PrintTime")]
    public string PrintTime { get => printTime; set => printTime = value; }

    /// <summary>
    /// Returns a new empty list on every call, so this class contributes no config entries through
    /// IVariableProvider.
    /// </summary>
    public List<ConfigEntry> GetVariables()
    {
        return new List<ConfigEntry>();
    }

    /// <summary>
    /// 设置部件属性
    /// </summary>
    /// <param name="s"></param>
    /// <param name="column">数量倍数</param>
    public void AddStlPart(StlModel s, int column)
    {
        // column is the copy count: it multiplies every volume and weight this call adds, but
        // PartCount, faces, vertices and surface grow by one part's worth only.
        float supportVolume = 0;
        // The overall box only grows here; nothing but Reset shrinks it.
        Bounds.Union(s.GetClipBox());

        // Each part's name is appended followed by a pooled string, so names build up in call
        // order.
        PartNames = PartNames + s.Name + StringPool.GetString(313757252);

        ++PartCount;
        // The model share passed to CalculateStlProperties is this total minus the live support
        // volume; for example, a total of 5000 and supports of 1000 with column 3 add (5000 −
        // 1000) × 3 = 12000 mm3 as model volume.
        float totalVolume = s.GetTotalWidth();
        // The same live support volume is read again below in the inkjet branch and the
        // no-material-profile branch.
        supportVolume = s.GetLiveSupportVolume();

        //面积
        Surface += s.GetTotalHeight();

        //模型大小
        SizeOriginalXMm = s.GetPlacement().VectorX;
        // The original size fields are overwritten, not summed, so after several parts they hold
        // the last added part's placement values.
        SizeOriginalYMm = s.GetPlacement().VectorY;
        SizeOriginalZMm = s.GetPlacement().Z;

        //模型缩放
        Vector32 scale = s.GetChildren().First().GetTransformMatrix();
        // Scale comes from the first child's transform only and, like the size, reflects the most
        // recently added part; First() throws InvalidOperationException if the part has no
        // children.
        ScaleX = scale.VectorX;
        ScaleY = scale.VectorY;
        ScaleZ = scale.Z;

        //模型面顶点数
        FaceCount += s.GetChildren().First().CountTriangles();
        // Face and vertex counts are summed across parts, each taken from the first child only.
        VertexCount += s.GetChildren().First().GetVertexCount();

        //计算模型属性
        CalculateStlProperties(totalVolume - supportVolume, s.PrintProfileId, false, column);

        // Support accounting then takes exactly one of three paths: inkjet machines with live
        // support calculation enabled, sessions without a material profile, or per-child
        // accounting otherwise.
        if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet && PrintSession.GetCurrentMachine().InkjetCalculateLiveSupportVolume)
        {
            float volumeSupports = s.GetLiveSupportVolume();
            // With a material profile the supports are booked to it (profile 2); without one the
            // Guid.Empty id reaches CalculateStlProperties, whose null check sends the volume to
            // profile 1 at the current profile's density.
            Guid supportPrintConfig = Guid.Empty;
            if (PrintSession.MaterialPrintProfile != null)
            {
                supportPrintConfig = PrintSession.MaterialPrintProfile.PId;
            }
            CalculateStlProperties(volumeSupports, supportPrintConfig, true, column);
            // Returning here keeps the supports from being counted a second time by the branches
            // below.
            return;
        }

        // Without a material profile the live support volume is booked under the part's own
        // profile id, so it lands in profile 1.
        if (PrintSession.MaterialPrintProfile == null)
        {
            //如果没有使用其他打印配置
            float volumeSupports = s.GetLiveSupportVolume();
            CalculateStlProperties(volumeSupports, s.PrintProfileId, true, column);
            return;
        }

        // With a material profile, each child from GetChildren2 is treated as support: its
        // GetTotalWidth value is used as volume and booked under the child's own profile id, so
        // only children on the material profile land in profile 2.
        foreach (SceneObject child in s.GetChildren2())
        {
            float volumeSupports = child.GetTotalWidth();
            CalculateStlProperties(volumeSupports, child.PrintProfileId, true, column);
        }
    }

    /// <summary>
    /// 设置创建数据
    /// </summary>
    public void UpdatePricesAndSlices()
    {
        //使用标准配置计算价格
        PricePrintProfile1 = PrintProfileRules.CalculatePrice(PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile(), this, PrintSession.PrimaryCache);
        //使用支撑配置计算价格
        if (PrintSession.MaterialPrintProfile != null)
        {
            // Profile 1 is priced above from the current profile and PrimaryCache; profile 2 uses
            // the material profile and SecondaryCache, and without a material profile it is zero,
            // so Price equals the first price alone. Both calls receive this instance.
            PricePrintProfile2 = PrintProfileRules.CalculatePrice(PrintSession.GetCurrentMachine(), PrintSession.MaterialPrintProfile, this, PrintSession.SecondaryCache);
        }
        else
        {
            PricePrintProfile2 = 0;
        }
        // Price is the sum of both profile prices, e.g. 12.5 and 3.0 give 15.5.
        Price = PricePrintProfile1 + PricePrintProfile2;

        //根据打印任务获得切片数量然后获得切片打印时间
        if (PrintSession.GetSlicer() != null)
        {
            // The slice count is the slicer's item count, and the print time is formatted by the
            // current profile from that count and the current machine.
            SliceCount = PrintSession.GetSlicer().ItemCount();
            PrintTime = PrintSession.GetCurrentPrintProfile().FormatTimeMinutes(PrintSession.GetCurrentMachine(), SliceCount);
        }
        else
        {
            // With no slicer both are cleared, so values from an earlier slicing do not remain.
            SliceCount = 0;
            PrintTime = String.Empty;
        }
    }

    /// <summary>
    /// 仅计算切片数量
    /// </summary>
    public void UpdateSlices()
    {
        //根据打印任务获得切片数量然后获得切片打印时间
        if (PrintSession.GetSlicer() != null)
        {
            // Same slice and time logic as UpdatePricesAndSlices, without touching prices, volumes
            // or weights.
            SliceCount = PrintSession.GetSlicer().ItemCount();
            PrintTime = PrintSession.GetCurrentPrintProfile().FormatTimeMinutes(PrintSession.GetCurrentMachine(), SliceCount);
        }
        else
        {
            SliceCount = 0;
            PrintTime = String.Empty;
        }
    }

    /// <summary>
    /// 计算模型属性
    /// </summary>
    /// <param name="volume">体积mm3</param>
    /// <param name="printProfileId">打印配置ID</param>
    /// <param name="support">是否是支撑</param>
    /// <param name="column">数量倍数</param>
    private void CalculateStlProperties(float volume, Guid printProfileId, bool support, int column)
    {
        // Scaling by column first means every total below, weight included, already counts all
        // copies; a column of 0 adds nothing.
        volume = volume * column;

        /*计算重量*/
        float weight = 0;
        // Volume goes to profile 2 only when a material profile exists and its PId equals
        // printProfileId; every other id, Guid.Empty included, goes to profile 1 with the current
        // profile's density.
        if (PrintSession.MaterialPrintProfile != null && printProfileId == PrintSession.MaterialPrintProfile.PId)
        {
            // Worked example: a density of 1.2 and 6000 mm3 give 1.2 × 6000 / 1000 = 7.2.
            weight = PrintSession.MaterialPrintProfile.Density * volume / 1000; //克
            VolumePrintProfile2 += volume;
            WeightPrintProfile2 += weight;
        }
        else
        {
            weight = PrintSession.GetCurrentPrintProfile().Density * volume / 1000; //克
            VolumePrintProfile1 += volume;
            WeightPrintProfile1 += weight;
        }

        // Overall volume and weight grow on every call whatever the profile, so starting from zero
        // Volume tracks VolumePrintProfile1 plus VolumePrintProfile2, up to float rounding.
        Volume += volume;
        Weight += weight;
        //判断独立支撑
        if (support)
        {
            // The support flag picks a second split, independent of the profile split, so each
            // volume lands in one profile total and in exactly one of the model or support totals.
            VolumeSupport += volume;
            WeightSupport += weight;
        }
        else
        {
            VolumeModel += volume;
            WeightModel += weight;
        }
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void Reset()
    {
        // Clears names, counts, volumes, weights, prices, bounds, original sizes and slice data;
        // PartNames becomes empty so the next AddStlPart starts a fresh list.
        PartNames = string.Empty;
        PartCount = 0;
        FaceCount = 0;
        VertexCount = 0;
        Surface = 0;
        VolumeModel = 0;
        VolumeSupport = 0;
        Volume = 0;
        Weight = 0;
        WeightSupport = 0;
        WeightModel = 0;
        VolumePrintProfile1 = 0;
        VolumePrintProfile2 = 0;
        WeightPrintProfile1 = 0;
        WeightPrintProfile2 = 0;
        Price = 0;
        PricePrintProfile1 = 0;
        PricePrintProfile2 = 0;
        Bounds.Reset();
        SizeOriginalXMm = 0;
        SizeOriginalYMm = 0;
        SizeOriginalZMm = 0;
        SliceCount = 0;
        PrintTime = string.Empty;
    }
}
