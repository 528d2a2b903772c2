/*
 * Looks up one resource string by its key and returns it.
 */
namespace Elledex.Convention.Services
{
    public interface IResourceManagerService
    {
        string Get(string key);
    }
}
