// Stands in for launching the Android app (MainApplication, then SplashScreen): sets the app up,
// prints the first screen, then reads commands from standard input until `quit` or end of input.
//
//   dotnet run --project stubs/Host -- [--server http://127.0.0.1:5080] [--data run-data] [--assets DIR] [--quiz ID]

using System;

namespace RENSARIX.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions options;
            try
            {
                options = HostOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                if (e.Message != HostOptions.Usage)
                {
                    Console.Error.WriteLine(e.Message);
                }
                Console.Error.WriteLine(HostOptions.Usage);
                return 2;
            }

            var output = Console.Out;
            var host = new HostSetup(options, output);
            output.WriteLine("RENSARIX host: data " + host.DataFolder + ", assets " + host.AssetsFolder
                + (options.Server == null ? string.Empty : ", server " + options.Server));
            host.Start();

            var interpreter = new CommandInterpreter(host, output);
            interpreter.PrintScreen();
            output.WriteLine("(type help for the commands)");
            while (!interpreter.Quit && !host.Presenter.Finished)
            {
                output.Write("> ");
                output.Flush();
                // Reminders fall due while the app waits for a tap.
                var reading = System.Threading.Tasks.Task.Run(() => Console.In.ReadLine());
                while (!reading.Wait(1000))
                {
                    host.FireDueReminders();
                }
                var line = reading.Result;
                if (line == null)
                {
                    break;
                }
                if (Console.IsInputRedirected)
                {
                    // Echo piped commands so the transcript reads like a session.
                    output.WriteLine(line);
                }
                interpreter.Execute(line);
            }
            return 0;
        }
    }
}
