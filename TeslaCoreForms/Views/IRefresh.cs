/*
 * Contracts for views that refresh themselves or refresh from an IToDict source.
 */
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.Views
{
    public interface IRefresh
    {
        void Refresh();
    }
    public interface IRefreshDetail
    {
        void Refresh(IToDict tb);
    }
}
