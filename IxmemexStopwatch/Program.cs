// The product's stopwatch program IxmemexStopwatch.exe, written from its callers (the first
// commit holds only its options class): GlobalMethods.StartStopwatch starts it with the options of
// StopwatchCommandLineArguments (/config, /case, /description, /windowmode, /tijdschrijfgroep,
// /start, /language, /pofile).
using System;
using System.Windows.Forms;
using Internationalization;
using SolneTec;
using SolneTec.CommandLineArguments;

namespace IxmemexStopwatch
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var arguments = new StopwatchCommandLineArguments(args);

            Translator.SetLanguage(arguments.Language);
            if (arguments.IsPoFileSet)
            {
                Translator.ReadPoFile(arguments.PoFile);
            }
            // StartSaveActivity hands this config file on to the client.
            LocalConfig.Instance.ConfigFile = arguments.PathConfigFile;

            Application.EnableVisualStyles();
            Application.Run(new StopwatchForm(arguments));
        }
    }
}
