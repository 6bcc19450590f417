namespace Game.Battle.Effect.Condition
{
    /// <summary>
    /// A condition over the battle data, checked with the current effect's Local values.
    /// </summary>
    public interface IModule
    {
        bool Check();
    }
}
