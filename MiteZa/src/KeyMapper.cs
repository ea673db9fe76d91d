/*
 * Converts key codes between Windows Forms Keys and the FKey enum by matching enum member names,
 * with modifier states carried as separate flags. ToFKey maps an integer code plus modifier
 * booleans to FKey, and ToKeys maps back by combining modifier flags with the parsed key code.
 */
using System;

public sealed class KeyMapper : CacheService
{
    public MiteZa.fservices.KeyService.FKey ToFKey(int _key, bool _ctrl, bool _alt, bool _shift, bool _meta)
    {
        System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)_key;
        var skey = key.ToString();
        // Keys names these two keys differently from FKey, so they are renamed before the name
        // lookup.
        if (skey.Equals("Menu")) skey = "Alt";
        if (skey.Equals("ControlKey")) skey = "Control";
        MiteZa.fservices.KeyService.FKey fk = MiteZa.fservices.KeyService.FKey.Unknown;
        // The lookup is by member name, so a key maps only if FKey has the same name; the modifier
        // flags are added afterwards either way.
        Enum.TryParse(skey, out fk);
        if (_ctrl) fk |= MiteZa.fservices.KeyService.FKey.Control;
        if (_alt) fk |= MiteZa.fservices.KeyService.FKey.Alt;
        if (_shift) fk |= MiteZa.fservices.KeyService.FKey.Shift;
        if (_meta) fk |= MiteZa.fservices.KeyService.FKey.Meta;

        return fk;
    }

    public object ToKeys(MiteZa.fservices.KeyService.FKey _fkey)
    {
        System.Windows.Forms.Keys rez = System.Windows.Forms.Keys.None;
        if ((_fkey & MiteZa.fservices.KeyService.FKey.Control) != 0) rez |= System.Windows.Forms.Keys.Control;
        if ((_fkey & MiteZa.fservices.KeyService.FKey.Alt) != 0) rez |= System.Windows.Forms.Keys.Alt;
        if ((_fkey & MiteZa.fservices.KeyService.FKey.Shift) != 0) rez |= System.Windows.Forms.Keys.Shift;
        // Masking with Keycode_last strips the modifier bits so only the key code's name is
        // parsed; Enum.Parse throws if that name is not a Keys member.
        MiteZa.fservices.KeyService.FKey _fkey2 = MiteZa.fservices.KeyService.FKey.Keycode_last & _fkey;
        System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)System.Enum.Parse(typeof(System.Windows.Forms.Keys), _fkey2.ToString());
        rez |= key;

        return rez;
    }
}
