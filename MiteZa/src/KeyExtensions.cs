/*
 * Converts key values to and from text of the form 'Modifier+...+Key', with the modifiers held as
 * flags combined into the key value.
 */
using MiteZa.fservices.KeyService;
using System;

internal static class KeyExtensions
{
    public static string ToDisplayString(this FKey fk)
    {
        string rs = string.Empty;
        // Modifiers are always written in the fixed order Control, Alt, Shift, Meta, so
        // Shift|Control|F6 becomes "Control+Shift+F6".
        if ((fk & FKey.Control) != 0)
        {
            rs += "Control+";
        }
        if ((fk & FKey.Alt) != 0)
        {
            rs += "Alt+";
        }
        if ((fk & FKey.Shift) != 0)
        {
            rs += "Shift+";
        }
        if ((fk & FKey.Meta) != 0)
        {
            rs += "Meta+";
        }
        // Only the low 16 bits are named, and a value with no enum name there is written as its
        // number.
        FKey small = (FKey)(0xFFFF) & fk;
        rs += small.ToString();
        return rs;
    }
    /// <summary>
    /// Takes a string formatted as 'Modifier+...+Key'.
    /// </summary>
    public static FKey ParseKey(this string text)
    {
        FKey rs = FKey.Unknown;
        if(string.IsNullOrEmpty(text)) {return rs;}
        string[] parts = text.Split('+');
        // Only the last part is the key. A trailing '+' leaves that part empty, so parsing fails
        // and Unknown is returned.
        if (!Enum.TryParse(parts[parts.Length - 1], out rs)) {return FKey.Unknown;}
        for (int i = 0; i < (parts.Length - 1); i++)
        {
            // Matching is case-sensitive and unrecognised tokens are skipped, so "control+F6"
            // yields F6 with no modifier.
            if(parts[i].Equals("Control"))
            {
                rs |= FKey.Control;
            }
            if (parts[i].Equals("Shift"))
            {
                rs |= FKey.Shift;
            }
            if (parts[i].Equals("Alt"))
            {
                rs |= FKey.Alt;
            }
            if (parts[i].Equals("Meta"))
            {
                rs |= FKey.Meta;
            }
        }
        return rs;
    }
}
