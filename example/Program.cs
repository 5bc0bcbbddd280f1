// The start: a console program doing the engine's part; typed touches come on standard input, one a line.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        Host.Start(Path.GetFullPath("playerprefs.json"), Path.Combine(AppContext.BaseDirectory, "seed", "accounts.json"), Path.GetFullPath("server-state.json"));
        if (!Console.IsInputRedirected)
            Console.WriteLine("Shepherd Saga 2. Commands: press NAME, tap X Y, hold X Y SECONDS, drag X Y DX DY, type NAME TEXT, wait SECONDS, network on|off, show, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            Console.Write(Host.Do(line));
        }
    }
}
