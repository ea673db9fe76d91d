/*
 * Stores two display flags and two groups of scatter plots with their id arrays. Both flags start
 * true and are exposed as properties tagged with localized category and display-name attributes.
 * The lists and arrays are reached through Get/Set pairs that store and return the references they
 * are given, so a change made through a returned list shows up here too.
 */
using System.Collections.Generic;

public sealed class DisplaySettings
{
    private List<ScatterPlot> islands;
    private List<ScatterPlot> largeAreas;
    private int[] islandIds;
    private int[] largeAreaIds;
    private bool showIslands = true;
    private bool showLargeAreas = true;

    public DisplaySettings(int capacity)
    {
        // Both lists start empty, so GetIslands and GetLargeAreas never return null until a caller
        // sets null; the id arrays have no default and stay null until set.
        SetIslands(new List<ScatterPlot>());
        SetLargeAreas(new List<ScatterPlot>());
    }

    [LocalizedCategory("DisplayMode")]
    [LocalizedDisplayName("ShowIslands")]
    public bool ShowIslands
    {
        get
        {
            return showIslands;
        }
        set
        {
            showIslands = value;
        }
    }

    [LocalizedCategory("DisplayMode")]
    [LocalizedDisplayName("ShowLargeAreas")]
    public bool ShowLargeAreas
    {
        get
        {
            return showLargeAreas;
        }
        set
        {
            showLargeAreas = value;
        }
    }

    public List<ScatterPlot> GetIslands()
    {
        return islands;
    }

    public void SetIslands(List<ScatterPlot> value)
    {
        islands = value;
    }

    public List<ScatterPlot> GetLargeAreas()
    {
        return largeAreas;
    }

    public void SetLargeAreas(List<ScatterPlot> value)
    {
        largeAreas = value;
    }

    public int[] GetIslandIds()
    {
        return islandIds;
    }

    public void SetIslandIds(int[] value)
    {
        islandIds = value;
    }

    public int[] GetLargeAreaIds()
    {
        return largeAreaIds;
    }

    public void SetLargeAreaIds(int[] value)
    {
        largeAreaIds = value;
    }
}
