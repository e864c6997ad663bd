/*
 * Lists the account regions the code tells apart: unknown, USA and China.
 */
namespace TeslaAuth
{
    public enum TeslaAccountRegion
    {
        Unknown,
        USA,
        China,
    }
}
