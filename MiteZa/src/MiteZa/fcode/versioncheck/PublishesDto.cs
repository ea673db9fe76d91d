using System.Collections.Generic;

namespace MiteZa.fcode.versioncheck;

/// <summary>
/// One published program version from the update server's JSON list (UpdateChecker): its version
/// number, compared with PrintSession.AppVersion, whether it is a stable release, the download
/// url and the release notes.
/// </summary>
internal sealed class PublishesDto : PlatformBase
{
    public int Version { get; set; }

    // UpdatePanel's version list shows each entry by its version number.
    public string GetId() => Version.ToString();

    public string GetName() => Version.ToString();

    public SkiaSharp.SKBitmap GetIcon(int iconSize) => null;

    public bool Stable { get; set; }

    public string InSoftwareDownloadUrl { get; set; }

    public List<PublishDetailDto> ReleaseNotesDetails { get; set; } = new List<PublishDetailDto>();
}

/// <summary>
/// One release-note line; UpdatePanel groups the lines by Type.
/// </summary>
internal sealed class PublishDetailDto
{
    public string Type { get; set; }

    public string Text { get; set; }
}
