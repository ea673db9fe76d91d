/*
 * Holds a configuration node and a list of error strings. The constructor sets both to new empty
 * objects, so neither starts out null.
 */
using System.Collections.Generic;

internal sealed class ServiceState
{
private CompositeNode config;

private List<string> errors;

public ServiceState()
{
SetErrors(new List<string>());
SetConfig(new CompositeNode());
}

public CompositeNode GetConfig()
=> config;

public void SetConfig(CompositeNode value)
=> config = value;

public List<string> GetErrors()
=> errors;

public void SetErrors(List<string> value)
=> errors = value;
}
