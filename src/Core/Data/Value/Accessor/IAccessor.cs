namespace Core.Data.Value.Accessor
{
    /// <summary>
    /// A value read when it is asked for: a constant, a path in the data tree, a count or an
    /// expression.
    /// </summary>
    public interface IAccessor
    {
        Core.Data.Value.Object Value();
    }
}
