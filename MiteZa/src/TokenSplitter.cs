/*
 * Abstract splitter: each subclass turns the given string into a list of token strings.
 */
using System.Collections.Generic;

internal abstract class TokenSplitter
{
    public abstract List<string> SplitTokens(string projectName);
}
