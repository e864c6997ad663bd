/*
 * Contract for requesting directions to a named point from longitude and latitude strings.
 */
namespace TeslaCoreForms
{

    public interface IGoogleMaps
    {
        void DirectionsTo(string longitude, string latitude, string name);
    }
}
