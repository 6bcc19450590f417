namespace Core.Data.Value.Operator
{
    /// <summary>
    /// A comparison of two values.
    /// </summary>
    public interface IComparer
    {
        bool Compare(Core.Data.Value.Object left, Core.Data.Value.Object right);
    }
}
