// The start program: stands in for the phone. It gives the app a data folder, starts its launcher
// activity and reads the device's commands from standard input (see Android.App.Device).
public static class Program
{
    public static int Main(string[] args)
    {
        return Android.App.Device.RunConsole(args, typeof(SolroNix.Droid.SplashScreen).Assembly);
    }
}
