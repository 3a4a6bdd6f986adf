/*
 * Contract for saving, loading and checking named, typed settings per application in a chosen
 * layer.
 */
namespace Cyviza.Common.Configuration
{
    public interface ISimpleSettingsPersister
    {
        string ApplicationName { get; set; }

        PersistLayer Layer { get; set; }

        void Save<T>(string name, T value);

        T Load<T>(string name);

        bool Exists(string name);
    }
}
