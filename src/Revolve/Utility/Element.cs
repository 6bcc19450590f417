namespace Revolve.Utility
{
    /// <summary>
    /// カード属性
    /// The values are those of the card master's element column, 1 to 6.
    /// </summary>
    public enum Element
    {
        Fire = 1,
        Water,
        Wind = 4,
        Earth = 3,
        Dark = 6,
        Light = 5
    }
}
