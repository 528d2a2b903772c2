/*
 * Tells whether an organism code belongs to the implementation's set.
 */
namespace Elledex.Convention.Services.Validation
{
    public interface IEnumerableOrganism
    {
        bool IsMatch(string orgCode);
    }
}
