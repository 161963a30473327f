using System.Collections.Concurrent;
using System.Diagnostics;

namespace QualaZo.Plugins.DorteVio.Tests;

/// <summary>
///     Runs stubs/led-panel.py in the test's working folder, so that COM&lt;n&gt; leads to a
///     pseudo-terminal, and reads back each frame it prints as "COM&lt;n&gt; address a: shown".
/// </summary>
internal sealed class LedPanels : IDisposable
{
    private readonly Process m_process;
    private readonly BlockingCollection<string> m_lines = new();

    public LedPanels(params int[] ports)
    {
        var script = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "led-panel.py");
        m_process = Process.Start(new ProcessStartInfo("python3", $"-u {script} {string.Join(' ', ports)}")
        {
            RedirectStandardOutput = true,
            WorkingDirectory = Directory.GetCurrentDirectory()
        })!;
        Task.Run(() =>
        {
            while (m_process.StandardOutput.ReadLine() is { } line) m_lines.Add(line);
        });
        foreach (var _ in ports) Assert.Contains(" -> ", Next(10));
    }

    /// <summary>The next frames, in sorted order, since two ports can be read in either order.</summary>
    public string[] Take(int count, int seconds = 5)
    {
        return Enumerable.Range(0, count).Select(_ =>
        {
            var line = Next(seconds);
            Assert.EndsWith(", check ok", line);
            return line[..line.IndexOf(':')] + " " + line[(line.IndexOf("  ", StringComparison.Ordinal) + 2)..^10];
        }).Order().ToArray();
    }

    public void AssertQuiet()
    {
        Assert.False(m_lines.TryTake(out var line, 500), line);
    }

    private string Next(int seconds)
    {
        return m_lines.TryTake(out var line, TimeSpan.FromSeconds(seconds)) ? line : "nothing";
    }

    public void Dispose()
    {
        m_process.Kill();
        m_process.WaitForExit();
    }
}
