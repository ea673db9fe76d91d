/*
 * Records the UTC time at construction and returns it as text using a format string from the
 * string pool.
 */
using MiteZa.code;
using System;

public class Timestamp
{
    private DateTime created;

    public Timestamp()
    {
        SetCreated(DateTime.UtcNow);
    }

    private DateTime GetCreated()
    {
        return created;
    }

    private void SetCreated(DateTime value)
    {
        created = value;
    }

    public string FormatCreated()
    {
        return GetCreated().ToString(StringPool.GetString(313784155));
    }
}
