using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Feeds the receiver stand-ins: each line is "delay-ms msg param1 json".</summary>
static class Receivers
{
    public static void Feed(string variable, params string[] lines)
    {
        string path = null;
        // With no lines the path stays null, so the variable is cleared.
        if (lines.Length > 0)
        {
            path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
        }
        Environment.SetEnvironmentVariable(variable, path);
    }

    public static bool WaitFor(Func<bool> condition, int milliseconds = 3000)
    {
        // Sleeps in 50 ms steps while pumping messages so form-thread work can run, then checks
        // once more after the timeout; the default 3000 ms allows at most 60 steps.
        for (int waited = 0; !condition() && waited < milliseconds; waited += 50)
        {
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(50);
        }
        return condition();
    }

    public static string Buzz(string hexId) => "{\"DevSN\":\"A1\",\"AttenceID\":[{\"ID\":\"" + hexId + "\"}]}";
    public static string Answer(string hexId, string key) => "{\"DevSN\":\"A1\",\"AnswerKey\":[{\"ID\":\"" + hexId + "\",\"Key\":\"" + key + "\",\"Time\":\"1\"}]}";
}
