// The start: opens the plug-in's window in the stand-in editor and drives it from the lines of standard input.
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string project = args.Length > 0 ? args[0] : Path.Combine(Host.RepositoryFolder(), "example", "Project");
            var host = new Host();
            host.Start(project);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == ":ui")
                    host.PrintUi();
                else if (line == ":scene")
                    host.PrintScene();
                else if (line.StartsWith(":click "))
                    host.Click(line.Substring(":click ".Length));
                else if (line.StartsWith(":menu "))
                    host.RunMenu(line.Substring(":menu ".Length));
                else
                    host.Submit(line);
                host.StepUntilIdle();
            }
        }
    }
}
