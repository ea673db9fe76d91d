/// <summary>
/// Console options of the help command. The command takes no options, so every argument list
/// loads and the usage text is empty.
/// </summary>
internal sealed class CommandArguments : PropertyAttributeBase
{
    public bool LoadFromArgs(string[] args)
    {
        return ValidateFilters(args);
    }

    public string ParametersToString()
    {
        return DescribeProperties();
    }
}

/// <summary>
/// Console options of the licence (de)activation command. It takes no options, so every argument
/// list parses and the usage text is empty.
/// </summary>
internal sealed class ActivationRequest : PropertyAttributeBase
{
    public bool TryParse(string[] args)
    {
        return ValidateFilters(args);
    }

    public string GetUsage()
    {
        return DescribeProperties();
    }
}
