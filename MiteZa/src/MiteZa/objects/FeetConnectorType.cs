/*
 * Pattern for connecting support feet: Triangulation (value 0), Minimal, Spider, Grid, or
 * GridBuildPlate, whose label key GridBuildPlatform differs from the member name.
 */
using System;

namespace MiteZa.objects
{
    [Serializable]
    public enum FeetConnectorType
    {
        [LocalizedDescriptionAttribute("Triangulation", null, null)]
        Triangulation,
        [LocalizedDescriptionAttribute("Minimal", null, null)]
        Minimal,
        [LocalizedDescriptionAttribute("Spider", null, null)]
        Spider,
        [LocalizedDescriptionAttribute("Grid", null, null)]
        Grid,
        [LocalizedDescriptionAttribute("GridBuildPlatform", null, null)]
        GridBuildPlate,
    }
}
