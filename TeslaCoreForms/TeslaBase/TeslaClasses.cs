/*
 * Shared types for the Tesla layer: an enum that separates command answers from vehicle-status
 * answers, and delegate signatures for cancellation, movement and narrowing flags, messages,
 * command answers, refresh, option changes and login prompts.
 */
using System.Threading;
using TeslaCoreForms.TeslaCoreBase;
using TeslaCoreForms.Views;
using Xamarin.Forms;

namespace TeslaCoreForms.TeslaBase
{
    public enum CommandAnswerType
    {
        commandanswer,
        vehiclestatusanswer
    }
    public delegate void TaskCancelEventHandler(object sender, CancellationTokenSource cts);
    public delegate void HasMovedEventHandler(object sender, bool flag);
    public delegate void HasNarrowedEventHandler(object sender, bool flag);
    public delegate void MessageEventHandler(object sender, string title, string message);
    public delegate void VehicleCommandEventHandler(object sender, string answer);
    public delegate void PostAsyncCommandEventHandler(object sender, CommandAnswer answer);
    public delegate void DispatcherRefresh(object sender);
    public delegate void OptionsChangedEventHandler(UserOptions op);
    public delegate void LoginRequired(object sender);
    /// <summary>
    /// A schedulable job that IBackGround.Schedule receives; CTS has the same type that UnSchedule
    /// takes, so a caller can pass a task's CTS there.
    /// </summary>
    public interface ISchedule
    {
        void Execute();
        CancellationTokenSource CTS { get; }
    }
}
