/*
 * Holds a status snapshot: a list of current status codes beside a single previous status code,
 * several float readings, an integer time-lapse code and a nested FSdcpPrintInfoObj. Every
 * property is a direct field accessor. The list and the nested object are null until assigned,
 * while the numeric values start at 0.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpStatusObj
{
    /// <summary>
    /// A list, unlike the single int PreviousStatus, so it can hold several codes at once or none,
    /// and it is null until assigned.
    /// </summary>
    private List<int> currentStatus;

    private int previousStatus;

    private float printScreen;

    private float releaseFilm;

    /// <summary>
    /// The temperature readings are floats, so a value such as 31.5 keeps its fraction.
    /// </summary>
    private float tempOfUvLed;

    private int timeLapseStatus;

    private float tempOfBox;

    private float tempTargetBox;

    private FSdcpPrintInfoObj printInfo;

    public List<int> CurrentStatus
    {
        get
        {
            return currentStatus;
        }
        set
        {
            currentStatus = value;
        }
    }

    public int PreviousStatus
    {
        get
        {
            return previousStatus;
        }
        set
        {
            previousStatus = value;
        }
    }

    public float PrintScreen
    {
        get
        {
            return printScreen;
        }
        set
        {
            printScreen = value;
        }
    }

    public float ReleaseFilm
    {
        get
        {
            return releaseFilm;
        }
        set
        {
            releaseFilm = value;
        }
    }

    public float TempOfUVLED
    {
        get
        {
            return tempOfUvLed;
        }
        set
        {
            tempOfUvLed = value;
        }
    }

    public int TimeLapseStatus
    {
        get
        {
            return timeLapseStatus;
        }
        set
        {
            timeLapseStatus = value;
        }
    }

    public float TempOfBox
    {
        get
        {
            return tempOfBox;
        }
        set
        {
            tempOfBox = value;
        }
    }

    public float TempTargetBox
    {
        get
        {
            return tempTargetBox;
        }
        set
        {
            tempTargetBox = value;
        }
    }

    public FSdcpPrintInfoObj PrintInfo
    {
        get
        {
            return printInfo;
        }
        set
        {
            printInfo = value;
        }
    }
}
