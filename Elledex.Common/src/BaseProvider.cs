/*
 * Declares an empty provider base that only inherits the lazily resolved logger and mapper.
 */
using Elledex.Convention.Services;


namespace Elledex.Common
{
    public class BaseProvider : BaseService
    {
    }
}
