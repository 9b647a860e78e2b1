// Stand-in for the game studio's map server (not rebuilt), keeping maps in memory.
using System.Runtime.InteropServices;

internal static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
        using var server = new MapServer(port, Console.Out);
        Console.WriteLine($"map server stand-in listening on 127.0.0.1:{server.Port}");

        // Run until Ctrl+C or SIGTERM; standard input is not watched (it may be /dev/null).
        var stop = new TaskCompletionSource();
        using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
        using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
        stop.Task.Wait();
        return 0;
    }
}
