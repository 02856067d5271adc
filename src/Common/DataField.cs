using System;

/// <summary>
/// A value kept under Key through ExtendedPlayerPrefs, with the type of its default (int, float, bool or
/// string). The default stands until a value is stored; a field made with alwaysDefault always gives it.
/// </summary>
public class DataField
{
    public string Key { get; private set; }
    private readonly object _defaultValue;
    private readonly bool _alwaysDefault;

    public DataField(string key, object defaultValue) : this(key, defaultValue, false)
    {
    }

    public DataField(string key, object defaultValue, bool alwaysDefault)
    {
        Key = key;
        _defaultValue = defaultValue;
        _alwaysDefault = alwaysDefault;
    }

    public object Value
    {
        get
        {
            if (_alwaysDefault) return _defaultValue;
            if (_defaultValue is int) return ExtendedPlayerPrefs.GetInt(Key, (int)_defaultValue);
            if (_defaultValue is float) return ExtendedPlayerPrefs.GetFloat(Key, (float)_defaultValue);
            if (_defaultValue is bool) return ExtendedPlayerPrefs.GetInt(Key, (bool)_defaultValue ? 1 : 0) != 0;
            return ExtendedPlayerPrefs.GetString(Key, (string)_defaultValue);
        }
        set
        {
            // A number may arrive from JSON as another numeric type: it is stored as the default's type.
            if (_defaultValue is int) ExtendedPlayerPrefs.SetInt(Key, Convert.ToInt32(value));
            else if (_defaultValue is float) ExtendedPlayerPrefs.SetFloat(Key, Convert.ToSingle(value));
            else if (_defaultValue is bool) ExtendedPlayerPrefs.SetInt(Key, Convert.ToBoolean(value) ? 1 : 0);
            else ExtendedPlayerPrefs.SetString(Key, Convert.ToString(value));
        }
    }
}
