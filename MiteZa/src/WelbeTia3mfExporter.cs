/*
 * Turns layer contours into a ZIP package on disk. BuildSlices wraps each layer in a numbered
 * LayerGroup stored in ardw. WriteArchive then writes two fixed text entries, a model entry that
 * lists every layer twice (once for contours whose adcb flag is false, once for true), an optional
 * preview image, a nested ZIP holding XML job metadata from CreateJobInfo, and a closing fixed
 * entry. The first constructor copies machine and profile custom values into fields that
 * CreateJobInfo reads later. BuildSlices must run before WriteArchive, which writes nothing while
 * ardw is empty.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Globalization;
using SkiaSharp;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

using MiteZa.fmath;
using MiteZa.fjobV2.fvectorjob.welbetia3mf;


internal sealed class WelbeTia3mfExporter : JobBase
{
    /// <summary>
    /// Fixed text of the last, first and second plain entries; none of the three is reassigned
    /// after initialization.
    /// </summary>
    private string lastEntryContent = hn.fru(-1615603777);
    private string firstEntryContent = hn.fru(-1615605757);
    private string secondEntryContent = hn.fru(-1615605436);
    /// <summary>
    /// Defaults that stay in place only when neither the machine nor the profile custom values hold
    /// a matching name.
    /// </summary>
    private string machineName = hn.fru(-1615605197);
    private string materialName = hn.fru(-1615605182);

    // 레이져프린팅 일반적인 범위
    private int materialFirstValue = 1;
    private int materialSecondValue = 1;

    /// <summary>
    /// Default slice stack count. Machine values and then profile values may replace it, and a
    /// value that fails int.TryParse sets it to 0 rather than keeping 4.
    /// </summary>
    private int sliceStackValue = 4;
    /// <summary>
    /// The raster values stay 0 unless a custom value sets them.
    /// </summary>
    private int rasterFirstValue;
    private int rasterSecondValue;
    /// <summary>
    /// Content type of slice stack 2 in the job metadata; only the machine custom values can change
    /// it.
    /// </summary>
    private string logicalContentType = hn.fru(-1615605126);

    /// <summary>
    /// Machine values are read first and profile values second, so for the raster pair and the
    /// slice stack count a matching profile entry overrides the machine one. Within one list, a
    /// later entry with the same name overwrites an earlier one.
    /// </summary>
    public WelbeTia3mfExporter(string path, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile,
        SkiaSharp.SKBitmap thumbnail, int printArea, float factor) : base(machine, path)
    {
        aipi(path, hn.fru(-1615757115));
        aiow(false);

        // 특수사항
        area = printArea;

        // 특수사항
        aior().Add(auw.unt(thumbnail, 512, 512));

        // 3mf생성시에 필요한 정보를 가져옴
        foreach (MiteZa.fsettings.MachineCustomValues i in machine.customvalues)
        {
            // 장비명
            if (i.VVariableName.Equals(hn.fru(-1615604856))) {
                machineName = i.VDefaultValue;
            }
            if (i.VVariableName.Equals(hn.fru(-1615604841))) {
                // On a parse failure int.TryParse writes 0 into the field, so a bad string erases
                // any earlier value, here and in every TryParse below.
                int.TryParse(i.VDefaultValue, out rasterFirstValue);
            }
            if (i.VVariableName.Equals(hn.fru(-1615604805))) {
                int.TryParse(i.VDefaultValue, out rasterSecondValue);
            }
            if (i.VVariableName.Equals(hn.fru(-1615604785))) {
                int.TryParse(i.VDefaultValue, out sliceStackValue);
            }
            if (i.VVariableName.Equals(hn.fru(-1615620542))) {
                logicalContentType = i.VDefaultValue;
            }
        }
        foreach (MiteZa.fsettings.PrintProfileCustomValues i in profile.customvalues)
        {
            if (i.PVVariableName.Equals(hn.fru(-1615604781))) {
                materialName = i.PVValue;
            }
            if (i.PVVariableName.Equals(hn.fru(-1615604749))) {
                int.TryParse(i.PVValue, out materialFirstValue);
            }
            if (i.PVVariableName.Equals(hn.fru(-1615604971))) {
                int.TryParse(i.PVValue, out materialSecondValue);
            }
            if (i.PVVariableName.Equals(hn.fru(-1615604841))) {
                int.TryParse(i.PVValue, out rasterFirstValue);
            }
            if (i.PVVariableName.Equals(hn.fru(-1615604805))) {
                int.TryParse(i.PVValue, out rasterSecondValue);
            }
            if (i.PVVariableName.Equals(hn.fru(-1615604785))) {
                int.TryParse(i.PVValue, out sliceStackValue);
            }
        }
    }
    /// <summary>
    /// Path-only constructor: the machine, material and raster fields keep their declared defaults,
    /// and no thumbnail is added here.
    /// </summary>
    public WelbeTia3mfExporter(string path) : base(path)
    {
        aiow(false);
    }
    public override string GetFilePath()
    {
        // 3mf경로 얻기
        return ardx;
    }
    /// <summary>
    /// Appends without clearing. The group number is ardw.Count at that moment, so three layers
    /// added to an empty list get 0, 1 and 2, and a second call continues from 3. Each group
    /// receives the layer's contour list through afqp.
    /// </summary>
    public override void BuildSlices(List<Layer> layers)
    {
        foreach (Layer i in layers)
        {
            LayerGroup group = new LayerGroup(ardw.Count, i.arbo, i.arbp, null);
            group.afqp(i.afqn());
            ardw.Add(group);
        }
    }
    /// <summary>
    /// Reports exactly what cnk.ajap returns for the output path.
    /// </summary>
    public override bool __nf13babdec83abf0236eb3bc0()
    {
        // 생성가능
        if (cnk.ajap(ardx))
        {
            return true;
        }

        // 실패
        return false;
    }
    /// <summary>
    /// Builds the object that is serialized into the nested archive. Stack numbers 1 and 2 match
    /// the stack ids WriteModel writes: stack 1 has a fixed content type and stack 2 uses
    /// logicalContentType, and both share one geometry string.
    /// </summary>
    private FRSjobinfo CreateJobInfo()
    {
        // 필요한 정보
        FRSjobinfo jobInfo = new FRSjobinfo();

        // 원본 정보 저장
        jobInfo.dje_zMSKXBV49_ejd = new FRSSource()
        {
            dje_zUSF97SP3_ejd = lr.jwd(),
            dje_zXPJBHDN4_ejd = ale.ryw.ToString(),
            dje_zRQ5WC6K8_ejd = DateTime.Now.ToString(hn.fru(-1615604939))
        };

        jobInfo.dje_zPJ8P3J5C_ejd = new FRSGeneral()
        {
            dje_zNBPAFQSQ4D48VQCSFXAY3_ejd = string.Empty
        };

        jobInfo.dje_zSY2HZ9JXFKZQAEKMANVCW_ejd = new FRSSliceinfo()
        {
            dje_z8GFP4F4MXWUG3PPSHKSYFP3QS7WQ_ejd = sliceStackValue,
            dje_z2TUVUG7CVMQZ64SPR9366WTF293Q_ejd = new FRSSlicestackinfo()
            {
                dje_zGQNPANJCUWKV5Q7GHUQSA_ejd = new List<FRSSlicestack>() {
                // 물리값
                new FRSSlicestack() { No=1, Contenttype = hn.fru(-1615793151), Geometry = hn.fru(-1615604922)},
                // 논리값
                new FRSSlicestack() { No=2, Contenttype = logicalContentType, Geometry = hn.fru(-1615604922)}
                }
            }
        };

        // 처리상태를 알려줌
        jobInfo.dje_zGENEFY3PLUQLY6RT2GU35_ejd = new FRSProcessinfo()
        {
            dje_zV9ZVVFEL6H2HU526J9FQE_ejd = new FRSRasterize()
            {
                dje_z9ZTPAQJ3JTAXVXGDF89MRESL3U4A_ejd = new FRSTargetmachine()
                {
                    dje_z3HE4HDES_ejd = machineName,
                },

                dje_z7DX5A43F9X78LHDYTAN8QES2UB9A_ejd = new FRSTargetmaterial()
                {
                    dje_z3HE4HDES_ejd = materialName,
                    dje_zCXCAYNE8ZM46KAAPRCFYSDWWNNVA_ejd = materialFirstValue,
                    dje_zVK8G83ENSUYWANXMXKXWD_ejd = materialSecondValue,
                },

                // 특수사항
                dje_z8E97PK285XV7DQLGVYSHEVNPTDCQ_ejd = rasterFirstValue,
                dje_z4J7MJXXMEK6NGBDNVVXD45LRATXQ_ejd = rasterSecondValue,
            },

            dje_zRKN2BNME_ejd = new object(),

            dje_zXMHKBG58_ejd = new FRSPrint()
            {
                dje_zXHMF29G4D8WV6PNKJ37SUUTXWKF4LNH9LKCQHK5C_ejd = string.Empty
            }
        };

        // 반환
        return jobInfo;
    }
    public override void WriteArchive(Func<bool> isCancelled)
    {
        // 목록이 없을 경우 생성하지 않음
        if (ardw.Count == 0)
        {
            // Returning here, before the FileStream is opened, leaves any existing file at the
            // path untouched; past this point FileMode.Create replaces it.
            return;
        }

        // 통로를 생성함
        using (FileStream file = new FileStream(ardx, FileMode.Create))
        using (ZipArchive archive = new ZipArchive(file, ZipArchiveMode.Create, false))
        {
            // 고정된 문서
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(hn.fru(-1615604908)).Open()))
            {
                writer.WriteLine(firstEntryContent);
            }
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(hn.fru(-1615604890)).Open()))
            {
                writer.WriteLine(secondEntryContent);
            }

            // 고유 식별자
            WriteModel(archive, Guid.NewGuid());

            // 샘플링을 위해서 미리보기가 추가된다.
            if (aior().Count > 0)
            {
                // Only the first image in aior() is written, even if more were added.
                using (Stream preview = archive.CreateEntry(hn.fru(-1615647592)).Open()) {
                    auw.unn(aior()[0], preview);
                }
            }

            // 고정된 정보를 붙여줌
            FRSjobinfo jobInfo = CreateJobInfo();

            // 바이너리로 보관
            using (MemoryStream buffer = new MemoryStream())
            {
                // 아카이브를 열음
                using (ZipArchive inner = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    using (Stream s = inner.CreateEntry(hn.fru(-1615647579)).Open())
                    {
                        // 생성
                        XmlSerializer serializer = new XmlSerializer(typeof(FRSjobinfo));
                        using (XmlWriter xmlWriter = XmlWriter.Create(s, anz.syc())) {
                            serializer.Serialize(xmlWriter, jobInfo);
                        }
                    }
                }

                // The inner ZipArchive has already been disposed here, which finishes its ZIP
                // structure inside buffer. Its leaveOpen true kept buffer usable, and rewinding to
                // 0 makes CopyTo copy the whole nested archive rather than nothing.
                buffer.Position = 0;
                using (Stream s = archive.CreateEntry(hn.fru(-1615647551)).Open()) {
                    buffer.CopyTo(s);
                }
            }

            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(hn.fru(-1615647518)).Open())) {
                writer.WriteLine(lastEntryContent);
            }
        }
    }
    /// <summary>
    /// Writes three header lines, then stack 1 from contours with adcb false, stack 2 from contours
    /// with adcb true, and then the lines carrying the id.
    /// </summary>
    private void WriteModel(ZipArchive archive, Guid id)
    {
        // 3mf파일에 표시
        using (StreamWriter writer = new StreamWriter(archive.CreateEntry(hn.fru(-1615647732)).Open()))
        {
            writer.WriteLine(hn.fru(-1615647725));
            writer.WriteLine(hn.fru(-1615647680));
            writer.WriteLine(hn.fru(-1615647429));

            WriteSliceStack(writer, 1, false);
            WriteSliceStack(writer, 2, true);

            writer.WriteLine(hn.fru(-1615647410));
            writer.WriteLine(string.Concat(hn.fru(-1615647406), id.ToString(), hn.fru(-1615647367)));
            writer.WriteLine(hn.fru(-1615647094));
        }
    }
    /// <summary>
    /// Every layer in ardw is written in each stack even when no contour matches state, so both
    /// stacks list the same layers in the same order.
    /// </summary>
    private void WriteSliceStack(StreamWriter writer, int stackId, bool state)
    {
        writer.WriteLine(string.Concat(hn.fru(-1615647079), stackId.ToString(), hn.fru(-1615647068)));

        foreach (Layer layer in ardw)
        {
            // 목록 작성
            WriteLayer(writer, layer, state);
        }

        writer.WriteLine(hn.fru(-1615647031));
    }

    private void WriteLayer(StreamWriter writer, Layer layer, bool state)
    {
        // InvariantCulture keeps the decimal separator a dot whatever the machine locale, here and
        // for the vertex coordinates below.
        writer.WriteLine(string.Concat(hn.fru(-1615647023), layer.arbq.ToString(hn.fru(-1615733906), CultureInfo.InvariantCulture), hn.fru(-1615646982)));
        writer.WriteLine(hn.fru(-1615646989));

        // The first pass writes one vertex per segment from the segment's two coordinates.
        foreach (Contour contour in from t in layer.afqn()
                                    where (t.adcb == state)
                                    select t)
        {
            foreach (ContourSegment segment in contour.adbo)
            {
                writer.WriteLine(string.Concat(hn.fru(-1615647206), segment.dje_z5XD2NPMF_ejd.ToString(hn.fru(-1615740967), CultureInfo.InvariantCulture), hn.fru(-1615647197), segment.dje_z4G4V3NAJ_ejd.ToString(hn.fru(-1615740967), CultureInfo.InvariantCulture), hn.fru(-1615647169)));
            }
        }

        writer.WriteLine(hn.fru(-1615647158));

        // Vertex indices run on across contours within a layer and restart at 0 for each layer.
        // Example: contours with 3 and 4 segments give polygons 0,1,2,0 and 3,4,5,6,3, where the
        // repeated start index closes each ring.
        int index = 0;
        // The filter is evaluated again here, so afqn() must yield the same contours in the same
        // order as in the vertex pass, or the indices point at the wrong vertices.
        foreach (Contour contour in from t in layer.afqn()
                                    where (t.adcb == state)
                                    select t)
        {
            int start = index;
            writer.WriteLine(string.Concat(hn.fru(-1615647150), start.ToString(), hn.fru(-1615646982)));
            index++;

            // Runs count minus one times because the start index was already written above.
            for (int l = 0; (l < (contour.adbo.Count - 1)); l += 1)
            {
                writer.WriteLine(string.Concat(hn.fru(-1615647120), index.ToString(), hn.fru(-1615646821)));
                index++;
            }

            writer.WriteLine(string.Concat(hn.fru(-1615647120), start.ToString(), hn.fru(-1615646821)));

            writer.WriteLine(hn.fru(-1615646827));
        }

        writer.WriteLine(hn.fru(-1615646788));
    }
    /// <summary>
    /// Never accepts any input.
    /// </summary>
    public override bool CanImport(Stream stream, string name)
    {
        return false;
    }
    /// <summary>
    /// Empty; in this class ardw is filled only by BuildSlices.
    /// </summary>
    public override void Prepare(List<ExportItem> items, List<ShapeRecord> shapes, bool flag, Func<bool> isCancelled)
    {
    }
}
