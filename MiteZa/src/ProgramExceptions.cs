using System;

/// <summary>
/// Raised by the triangulator when an outline intersects itself.
/// </summary>
internal sealed class InvalidInputException : Exception
{
    public InvalidInputException(string message) : base(message)
    {
    }
}

/// <summary>
/// Raised by the triangulator when an outline repeats a vertex.
/// </summary>
internal sealed class DuplicatePointException : Exception
{
    public DuplicatePointException() : base("Duplicate point in outline.")
    {
    }
}

/// <summary>
/// Raised while reading a project file that the program cannot read (wrong checksum, format or
/// version); the loader reports its message.
/// </summary>
internal sealed class FirmwareException : Exception
{
    public FirmwareException(string message) : base(message)
    {
    }
}
