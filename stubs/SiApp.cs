// Stand-in for the 3Dconnexion SiApp SDK wrapper (MiteZa.fcode.ui.SiApp), a Windows-only vendor SDK that
// no package registry serves. Only the members MiteZa calls (SiAppHost.cs, MainForm.WndProc,
// SceneView.OnSpaceMouseEvent). It reports that no 3D-mouse driver or device is present: SiInitialize
// returns SI_NO_DRIVER, no window message is a 3D-mouse message and no event is ever delivered.
using System;

namespace MiteZa.fcode.ui;

public static class SiApp
{
    public enum SiReturnCode
    {
        SI_OK = 0,
        SI_RC_OK = 0,
        SI_BAD_HANDLE = 1,
        SI_BAD_ID = 2,
        SI_BAD_VALUE = 3,
        SI_IS_EVENT = 4,
        SI_SKIP_EVENT = 5,
        SI_NOT_EVENT = 6,
        SI_NO_DRIVER = 7,
        SI_NO_RESPONSE = 8,
        SI_UNSUPPORTED = 9,
        SI_UNINITIALIZED = 10,
        SI_WRONG_DRIVER = 11,
        SI_INTERNAL_ERROR = 12,
        SI_BAD_PROTOCOL = 13,
        SI_OUT_OF_MEMORY = 14,
        SPW_DLL_LOAD_ERROR = 15,
        SI_NOT_OPEN = 16,
        SI_ITEM_NOT_FOUND = 17,
        SI_UNSUPPORTED_DEVICE = 18,
        SI_NOT_ENOUGH_MEMORY = 19,
        SI_SYNC_WRONG_HASHCODE = 20,
        SI_INCOMPATIBLE_PROTOCOL_MIX = 21
    }

    public enum SiWindowHint
    {
        SI_WHNT_ENABLE_3RD_SIDE_WIN = 1,
        SI_WHNT_PARENT_WIN_VERSION = 2,
        SI_WHNT_INITIAL_VISIBILITY_STATE = 3
    }

    /// <summary>Result of SiGetEvent (SiReturnCode's event values).</summary>
    public enum SpwRetVal
    {
        SI_BAD_VALUE = 3,
        SI_IS_EVENT = 4,
        SI_SKIP_EVENT = 5,
        SI_NOT_EVENT = 6
    }

    /// <summary>Event type of a device event.</summary>
    public enum SiEventType
    {
        SI_BUTTON_EVENT = 1,
        SI_MOTION_EVENT = 2,
        SI_COMBO_EVENT = 3,
        SI_ZERO_EVENT = 4,
        SI_EXCEPTION_EVENT = 5,
        SI_OUT_OF_BAND = 6,
        SI_ORIENTATION_EVENT = 7,
        SI_KEYBOARD_EVENT = 8,
        SI_LPFK_EVENT = 9,
        SI_APP_EVENT = 10,
        SI_SYNC_EVENT = 11,
        SI_BUTTON_PRESS_EVENT = 12,
        SI_BUTTON_RELEASE_EVENT = 13,
        SI_DEVICE_CHANGE_EVENT = 14,
        SI_MOUSE_EVENT = 15,
        SI_JOYSTICK_EVENT = 16,
        SI_CMD_EVENT = 17
    }

    /// <summary>Navigation commands a device button can send (the view commands MiteZa handles).</summary>
    public enum V3DCMD
    {
        V3DCMD_NOOP = 0,
        V3DCMD_VIEW_TOP = 16,
        V3DCMD_VIEW_LEFT = 17,
        V3DCMD_VIEW_RIGHT = 18,
        V3DCMD_VIEW_FRONT = 19,
        V3DCMD_VIEW_BOTTOM = 20,
        V3DCMD_VIEW_BACK = 21
    }

    public class SiOpenWinData
    {
        public IntPtr WindowHandle { get; set; }

        internal readonly System.Collections.Generic.Dictionary<SiWindowHint, object> Hints = new System.Collections.Generic.Dictionary<SiWindowHint, object>();
    }

    /// <summary>A window message handed over for decoding (SiGetEventData).</summary>
    public class SiGetEventData
    {
        public int Msg { get; set; }

        public IntPtr WParam { get; set; }

        public IntPtr LParam { get; set; }
    }

    /// <summary>Motion data of an event: six axes, translation X, Y, Z then rotation X, Y, Z.</summary>
    public class SiMotionData
    {
        private readonly int[] axes = new int[6];

        public int[] GetAxes() => axes;
    }

    /// <summary>Command data of an event: pressed count and command id.</summary>
    public class SiCommandData
    {
        public int Pressed { get; set; }

        public V3DCMD FunctionNumber { get; set; }
    }

    /// <summary>A decoded device event (SiSpwEvent).</summary>
    public class SiSpwEvent
    {
        private readonly SiMotionData motion = new SiMotionData();
        private readonly SiCommandData command = new SiCommandData();

        public SiEventType Type { get; set; }

        public SiMotionData GetMotionData() => motion;

        public SiCommandData GetCommandData() => command;
    }

    /// <summary>No 3D-mouse driver is installed.</summary>
    public static SiReturnCode SiInitialize()
    {
        return SiReturnCode.SI_NO_DRIVER;
    }

    public static int SiTerminate()
    {
        return 0;
    }

    public static void SiOpenWinInitEx(SiOpenWinData openData, IntPtr windowHandle)
    {
        openData.WindowHandle = windowHandle;
    }

    public static SiReturnCode SiOpenWinAddHintBoolEnum(SiOpenWinData openData, SiWindowHint hint, int value)
    {
        openData.Hints[hint] = value != 0;
        return SiReturnCode.SI_OK;
    }

    public static SiReturnCode SiOpenWinAddHintStringEnum(SiOpenWinData openData, SiWindowHint hint, string value)
    {
        openData.Hints[hint] = value;
        return SiReturnCode.SI_OK;
    }

    /// <summary>No device to open: returns a zero handle.</summary>
    public static IntPtr SiOpenEx(string appName, int deviceId, IntPtr typeMask, int mode, SiOpenWinData openData)
    {
        return IntPtr.Zero;
    }

    public static SiReturnCode SiClose(IntPtr handle)
    {
        return handle == IntPtr.Zero ? SiReturnCode.SI_BAD_HANDLE : SiReturnCode.SI_OK;
    }

    /// <summary>Without a driver no window message comes from a 3D mouse.</summary>
    public static bool IsSpaceMouseMessage(int msg)
    {
        return false;
    }

    public static void SiGetEventWinInit(SiGetEventData eventData, int msg, IntPtr wParam, IntPtr lParam)
    {
        eventData.Msg = msg;
        eventData.WParam = wParam;
        eventData.LParam = lParam;
    }

    public static SpwRetVal SiGetEvent(IntPtr handle, int flags, SiGetEventData eventData, SiSpwEvent siEvent)
    {
        return handle == IntPtr.Zero ? SpwRetVal.SI_BAD_VALUE : SpwRetVal.SI_NOT_EVENT;
    }
}
