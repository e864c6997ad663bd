// Stand-in for the phone: gives the app its own data folder (HOME with Documents in it, outside the
// repo), launches the head's MainLauncher activity as Android does (create, OnCreate, OnResume), runs
// the main looper and reads typed commands from standard input until `quit` or its end.
// Usage: dotnet run --project stubs/Device [-- --data DIR]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;

string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teslacore-device");
for (int i = 0; i < args.Length - 1; i++)
    if (args[i] == "--data")
        data = Path.GetFullPath(args[i + 1]);
Directory.CreateDirectory(Path.Combine(data, "Documents"));
Environment.SetEnvironmentVariable("HOME", data);
Screen.Print("[device] data folder " + Path.Combine(data, "Documents"));

Type launcher = Assembly.Load("TeslaCoreForms.Android").GetTypes()
    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
Android.App.Application.Context = new Android.App.Application();

MainLooper.Post(() =>
{
    var activity = (Activity)Activator.CreateInstance(launcher);
    activity.Intent = new Android.Content.Intent(Android.Content.Intent.ActionMain, null);
    activity.PerformCreate(null);
    activity.PerformResume();
    Screen.Print("[device] started " + launcher.FullName);
});

new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        string command = line;
        MainLooper.Post(() => Screen.Instance.Run(command));
        if (command.Trim() == "quit")
            return;
    }
    MainLooper.Post(MainLooper.Quit);
}) { IsBackground = true }.Start();

MainLooper.Loop();
