/*
 * Tests the Logger: the levels, colours and prefixes that OnMessage subscribers see, flushing the
 * buffer into a rich text box, capture scopes and exception logging. Every test shares one
 * RichTextBox registered in the static constructor. The assembly attribute turns off parallel runs
 * because Logger and BotRuntime keep static state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoggerTests
{
    private static readonly string NewLine = Environment.NewLine;
    private static readonly RichTextBox Box = new RichTextBox();

    static LoggerTests()
    {
        Logger.SetRTFBox(Box);
    }

    /// <summary>
    /// Subscribes a list only for the length of one action and unsubscribes even if it throws;
    /// callers read the list right after, relying on handlers running during each log call.
    /// </summary>
    internal static List<Logger.LogMessage> Collect(Action log)
    {
        var messages = new List<Logger.LogMessage>();
        Logger.OnLogMessageDelegate handler = messages.Add;
        Logger.OnMessage += handler;
        try
        {
            log();
        }
        finally
        {
            Logger.OnMessage -= handler;
        }
        return messages;
    }

    [Fact]
    public void EachLevelReachesSubscribersWithColourLevelAndText()
    {
        var messages = Collect(() =>
        {
            Logger.Error("e {0}", 1);
            Logger.Warning("w");
            Logger.Info("i {x}");
            Logger.Debug("d");
            Logger.DebugDev("dev");
            Logger.DebugUI("ui");
            Logger.DebugWrite(Color.Blue, "dw {0}", 2);
        });

        // Each Message ends with a newline, which is stripped here; "{x}" stays as written because
        // Info without arguments isn't formatted, while the debug variants add their prefixes.
        Assert.Equal(new[] {"e 1", "w", "i {x}", "Debug: d", "Debug: Dev Debug: dev", "Debug: GUI Debug: ui", "Debug: dw 2"},
            messages.Select(m => m.Message.Substring(0, m.Message.Length - NewLine.Length)));
        // DebugUI is the only level here that also carries GuiOnly.
        Assert.Equal(new[] {LogLevel.Error, LogLevel.Warning, LogLevel.Info, LogLevel.Debug, LogLevel.Debug,
            LogLevel.Debug | LogLevel.GuiOnly, LogLevel.Debug}, messages.Select(m => m.LogLevel).ToArray());
        Assert.Equal(new[] {Logger.ColorError, Logger.ColorWarning, Logger.ColorInfo, Logger.ColorDebug, Logger.ColorDebug,
            Logger.ColorDebug, Color.Blue}, messages.Select(m => m.Color));
        // OrangeRed (255, 69, 0) a tenth toward black; DimGray (105) half way to white.
        Assert.Equal(Color.FromArgb(229, 62, 0).ToArgb(), Logger.ColorError.ToArgb());
        Assert.Equal(Color.FromArgb(180, 180, 180).ToArgb(), Logger.ColorDebug.ToArgb());
    }

    [Fact]
    public void FlushWritesTimedColouredLinesFilteredByLevelKeepingTheSelection()
    {
        // Flushing first empties the buffer, so only this test's lines reach the box after its
        // text is reset to "sel".
        Logger.Info("start");
        Logger.FlushMessageBuffer();
        Box.Text = "sel";
        Box.Select(0, 3);

        // Flushing at Info drops the Debug line, the FileOnly line never reaches the box, and
        // WriteInline joins " more" onto the line before it.
        Logger.Info("one");
        Logger.Debug("hidden");
        Logger.Write(Color.Blue, "file only", LogLevel.Info | LogLevel.FileOnly);
        Logger.WriteInline(Color.Green, " more", LogLevel.Info);
        Logger.FlushMessageBuffer(LogLevel.Info);

        // The selection over "sel" is the same after the flush as before it.
        Assert.Equal(0, Box.SelectionStart);
        Assert.Equal(3, Box.SelectionLength);
        Assert.Matches(new Regex("^sel" + NewLine + @"\d\d:\d\d:\d\d: one more$"), Box.Text);
        int one = Box.Text.IndexOf("one", StringComparison.Ordinal);
        // The ten characters before "one" are the time stamp and ": "; the first eight, hh:mm:ss,
        // are DimGray.
        Box.Select(one - 10, 8);
        Assert.Equal(Color.DimGray.ToArgb(), Box.SelectionColor.ToArgb());
        Box.Select(one, 3);
        Assert.Equal(Logger.ColorInfo.ToArgb(), Box.SelectionColor.ToArgb());
        // " more" is five characters in its own green.
        Box.Select(one + 3, 5);
        Assert.Equal(Color.Green.ToArgb(), Box.SelectionColor.ToArgb());
    }

    [Fact]
    public void CaptureScopeReturnsTextLoggedInsideIt()
    {
        Logger.Info("before");
        // Captured text holds only what was logged after the scope opened, here followed by two
        // newlines.
        using (var scope = new Logger.CaptureScope())
        {
            Logger.Info("inside");
            Assert.Equal("inside" + NewLine + NewLine, scope.GetCapturedText());
        }

        // Another thread logging while a scope is open waits for it instead of deadlocking.
        var inScope = new ManualResetEventSlim();
        // Sleeping 300 ms inside the scope makes sure the other task starts logging while the
        // scope is still held.
        var scoped = Task.Run(() =>
        {
            using (new Logger.CaptureScope(true))
            {
                inScope.Set();
                Thread.Sleep(300);
                Logger.WriteInline(Color.Green, "inline", LogLevel.Info);
            }
        });
        inScope.Wait();
        var other = Task.Run(() => Logger.Info("other"));
        Assert.True(Task.WaitAll(new[] {scoped, other}, 5000));

        // A scope that ends with an empty buffer still writes its newline and lets go of the buffer.
        Logger.FlushMessageBuffer();
        // Creating and disposing a scope at once gives the empty-buffer case; the Info on a fresh
        // task finishing in time shows no lock is left held.
        var messages = Collect(() => new Logger.CaptureScope(true).Dispose());
        Assert.Equal(NewLine, Assert.Single(messages).Message);
        Assert.True(Task.Run(() => Logger.Info("after")).Wait(5000));
    }

    [Fact]
    public void ExceptionLogsInnerChainAndTrimsStackTrace()
    {
        var error = new Exception("outer text", new InvalidOperationException("inner text"));
        var messages = Collect(() => Logger.Exception("context", error));

        var message = Assert.Single(messages);
        // The outer line joins context and message with a colon, and the inner exception adds text
        // prefixed "context: Inner".
        Assert.Contains("context:outer text", message.Message);
        Assert.Contains("context: Innerinner text", message.Message);
        Assert.Equal(Logger.ColorException, message.Color);
        // An exception message also becomes the last entry in the recent-messages list.
        Assert.Same(message, Logger.GetRecentMessages().Last());

        var lines = Enumerable.Range(1, 25).Select(i => "line" + i).ToArray();
        // A 25-line stack trace keeps its first 20 lines joined by newline characters, with no
        // trailing newline.
        Assert.Equal(string.Join("\n", lines.Take(20)), Logger.TrimStackTrace(string.Join("\n", lines)));
    }
}
