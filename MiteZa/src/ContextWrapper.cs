/// <summary>
/// Holds a source name and a parent scope, but neither constructor sets the fields itself: each
/// passes the new instance and its arguments to EmbeddedResources.Execute.
/// </summary>
sealed class ContextWrapper
{
    public string sourceName;
    public ParentScope contextInfo;

    public ContextWrapper(ParentScope scope, string name)
    {
        Initialize(name, scope);
    }

    public ContextWrapper(ParentScope scope)
    {
        Initialize(scope);
    }

    private void Initialize(string name, ParentScope scope)
    {
        // Arguments go in the order instance, name, scope; the one-argument overload leaves out
        // the name.
        object[] args = new object[3];
        args[0] = this;
        args[1] = name;
        args[2] = scope;
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "]_;$joCDEa", args);
    }

    private void Initialize(ParentScope scope)
    {
        object[] args = new object[2];
        args[0] = this;
        args[1] = scope;
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "2YQh9oCDEa", args);
    }
}
