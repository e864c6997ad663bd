/*
 * Contract for showing a message as either a long or a short alert.
 */
namespace TeslaCoreForms
{

    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
