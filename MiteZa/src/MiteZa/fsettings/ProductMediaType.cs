/*
 * Names three product media kinds: two fixed-size images and one text.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum ProductMediaType
    {
        SplashScreen_700x473_px = 0,

        WelcomeBoxImage_300x400_px,

        WelcomeBoxText
    }
}
