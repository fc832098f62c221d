// The host's start: loads Preload and reads commands, one a line, from standard input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--data");
        Host.Boot(i >= 0 && i + 1 < args.Length ? args[i + 1] : "data");
        string line;
        while ((line = Console.ReadLine()) != null && Host.Run(line))
        {
        }
    }
}
