namespace Core.DependencyInjection
{
    /// <summary>
    /// An object the injector can build from a mapping: it receives the arguments of its element
    /// and then each child element's instance under that element's name.
    /// </summary>
    public interface IObject
    {
        void ArgumentsInjection(Arguments args);

        void InstanceInjection(string name, object instance);
    }
}
