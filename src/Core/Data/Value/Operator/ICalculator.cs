namespace Core.Data.Value.Operator
{
    /// <summary>
    /// A binary operator of a calculation; the one with the higher priority is applied first.
    /// </summary>
    public interface ICalculator
    {
        Core.Data.Value.Object Operation(Core.Data.Value.Object left, Core.Data.Value.Object right);

        int Priority();
    }
}
