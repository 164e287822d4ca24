using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>
/// Runs a test's body in a process of its own that plays the game inside itself, so that the game's
/// statics start as in a new game. For tests whose own calls must reach a stand-in (a paid
/// purchase, a skipped ad) or set up a far-on save.
/// </summary>
public static class Isolated
{
    /// <summary>
    /// Runs the static method of this name on the type in a new process; its failure fails the test.
    /// </summary>
    public static void Run(Type type, string method)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Tests.dll"));
        start.ArgumentList.Add(type.FullName);
        start.ArgumentList.Add(method);
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.Environment.Remove("TIME_SERVER_URL");
        using (Process process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output + error.Result);
        }
    }

    /// <summary>
    /// The entry point of that process: the type and method to run.
    /// </summary>
    public static int Main(string[] args)
    {
        try
        {
            Type.GetType(args[0]).GetMethod(args[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
            return 0;
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
            return 1;
        }
    }
}
