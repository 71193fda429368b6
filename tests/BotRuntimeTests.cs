/*
 * Exercises BotRuntime through its static members. The tests cover frame capture into a snapshot,
 * and the worker loop that runs modules, a script fiber and queued actions. They also cover
 * pausing and stopping, coordinate scaling between client and bitmap, process killing, logging and
 * running code on the form's thread. Private setters are reached by reflection, and WaitFor polls
 * for conditions. BotRuntime's state is static and shared between tests, so each test sets the
 * fields it depends on itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class BotRuntimeTests
{
    /// <summary>
    /// Invokes a private static BotRuntime method with one argument; a wrong name makes GetMethod
    /// return null, and the call then throws NullReferenceException.
    /// </summary>
    private static void CallPrivate(string name, object value)
    {
        typeof(BotRuntime).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] {value});
    }

    /// <summary>
    /// Polls every 10 ms for up to 10 seconds, then checks once more so a condition met right at
    /// the deadline still counts; it returns false on timeout instead of throwing.
    /// </summary>
    internal static bool WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < 10000)
            Thread.Sleep(10);
        return condition();
    }

    /// <summary>
    /// Each MoveNext runs one step, so a Fiber over this sequence needs two Run calls to run both
    /// steps and a third that reports the end.
    /// </summary>
    private static IEnumerable<int> Steps(Action step)
    {
        step();
        yield return 1;
        step();
        yield return 2;
    }

    [Fact]
    public void CaptureFrameRaisesSnapshotOfSourceBitmap()
    {
        var source = new Bitmap(4, 4);
        source.SetPixel(2, 1, Color.Red);
        Bitmap snapshot = null;
        Action<Bitmap> handler = frame => snapshot = frame;
        BotRuntime.AddFrameCaptured(handler);
        // All three assignments and the capture happen while holding BitmapLock, and SourceBitmap
        // is cleared before the lock is let go.
        lock (BotRuntime.BitmapLock)
        {
            BotRuntime.FrameBitmap = new Bitmap(4, 4);
            BotRuntime.SourceBitmap = source;
            BotRuntime.CaptureFrame();
            BotRuntime.SourceBitmap = null;
        }
        BotRuntime.RemoveFrameCaptured(handler);

        // NotSame shows the handler gets a copy, not FrameBitmap itself; the pixels show the copy
        // holds the source's red at (2,1) and transparent black, ARGB 0, elsewhere.
        Assert.NotSame(BotRuntime.FrameBitmap, snapshot);
        Assert.Equal(Color.Red.ToArgb(), snapshot.GetPixel(2, 1).ToArgb());
        Assert.Equal(0, snapshot.GetPixel(1, 1).ToArgb());
    }

    [Fact]
    public void FailedWindowCaptureLogsAnErrorAndRaisesNoFrame()
    {
        bool raised = false;
        Action<Bitmap> handler = frame => raised = true;
        BotRuntime.AddFrameCaptured(handler);
        var messages = LoggerTests.Collect(BotRuntime.CaptureFrame);
        BotRuntime.RemoveFrameCaptured(handler);

        Assert.False(raised);
        Assert.Contains(messages, message => message.LogLevel == LogLevel.Error && message.Message.StartsWith("1232083648"));
    }

    [Fact]
    public void HiddenCallsGoThroughTheConnectionStandIn()
    {
        // These calls only need to return without throwing; the test asserts nothing else.
        BotRuntime.AttachToForm(new Form());
        BotRuntime.ReleaseHost();
        BotRuntime.HandleUnknownProcess();
    }

    [Fact]
    public void FrameLoopRunsModulesFiberAndQueuedActionsUntilStopped()
    {
        // Sets the sign-in flag directly, since nothing else in the run sets it.
        Core.IsAuthenticated = true;
        string failure = null;
        Logger.OnLogMessageDelegate logged = message =>
        {
            if (message.Message.Contains("queued failure"))
                failure = message.Message;
        };
        Logger.OnMessage += logged;
        // In DEBUG builds Start packs the graphics first and logs how many it packed.
        Assert.Contains(LoggerTests.Collect(BotRuntime.Start), message => message.Message.Contains("Dev Debug: 1232081348"));
        // A long-lived process that the runtime is given as its game; finally kills it.
        Process game = Process.Start("sleep", "60");
        try
        {
            // A 1x1 source bitmap gives CaptureFrame something to copy without a game window.
            BotRuntime.SourceBitmap = new Bitmap(1, 1);
            int frames = 0;
            BotRuntime.GetModuleManager().HostCallback += () => frames++;
            // After SetBotProcess the loop raises HostCallback on each frame; more than two calls
            // show that it keeps running.
            CallPrivate("SetBotProcess", game);
            Assert.True(WaitFor(() => frames > 2));

            int steps = 0;
            BotRuntime.ScriptFiber = new Fiber<int>(Steps(() => steps++));
            // The loop clears ScriptFiber once Run reports the end; steps is 2, not 3, because the
            // third Run executes nothing.
            Assert.True(WaitFor(() => BotRuntime.ScriptFiber == null));
            Assert.Equal(2, steps);

            BotRuntime.SetPaused(true);
            // The first sleep lets a frame already under way finish before sampling; the count
            // must then stay fixed for 200 ms.
            Thread.Sleep(100);
            int pausedAt = frames;
            Thread.Sleep(200);
            Assert.Equal(pausedAt, frames);
            BotRuntime.SetPaused(false);

            int ranOn = 0;
            // The throwing action goes first to show that its failure is logged and doesn't stop
            // the next queued action from running.
            BotRuntime.EnqueueAction(() => { throw new InvalidOperationException("queued failure"); });
            BotRuntime.EnqueueAction(() => ranOn = Thread.CurrentThread.ManagedThreadId);
            Assert.True(WaitFor(() => ranOn != 0));
            // Queued actions run on the runtime's worker thread, not on the test thread.
            Assert.Equal(BotRuntime.GetWorkerThread().ManagedThreadId, ranOn);
            Assert.NotNull(failure);

            // After StopBot even a fresh SetBotProcess brings no more HostCallback calls to this
            // test's handler, which the second sleep window checks.
            BotRuntime.StopBot();
            Assert.False(BotRuntime.HasBotProcess());
            CallPrivate("SetBotProcess", game);
            Thread.Sleep(100);
            int stoppedAt = frames;
            Thread.Sleep(300);
            Assert.Equal(stoppedAt, frames);
            // Stops again so no loop is left running from the process set above.
            BotRuntime.StopBot();
        }
        finally
        {
            Logger.OnMessage -= logged;
            BotRuntime.SourceBitmap = null;
            game.Kill();
        }
    }

    [Fact]
    public void CoordinatesMapBetweenBitmapAndClient()
    {
        // A client of 800x600 over a bitmap of 400x300 is a factor of 2 each way. So bitmap
        // (100,75) maps to client (200,150), and fractions 0.25 and 0.5 of the bitmap give
        // (100,150). The fraction rectangle 0.25 to 0.75 by 0.5 to 1 spans 100 to 300 by 150 to
        // 300.
        CallPrivate("SetClientWidth", 800);
        CallPrivate("SetClientHeight", 600);
        CallPrivate("SetBitmapWidth", 400);
        CallPrivate("SetBitmapHeight", 300);

        Assert.Equal(new Point(200, 150), BotRuntime.ToClientPoint(new Point(100, 75)));
        Assert.Equal(new Point(100, 150), BotRuntime.ToBitmapPoint(0.25, 0.5));
        Assert.Equal(Rectangle.FromLTRB(100, 150, 300, 300), BotRuntime.CreateScaledRectangle(0.25, 0.5, 0.75, 1));
        Assert.Equal(Rectangle.FromLTRB(100, 150, 300, 300), BotRuntime.ScaleRectangle(RectangleF.FromLTRB(0.25f, 0.5f, 0.75f, 1f)));
    }

    [Fact]
    public void KillGameProcessesEndsProcessesWithTheGamesName()
    {
        // Copies sleep under this file name, so only the started process carries the name that
        // KillGameProcesses is expected to end.
        string path = Path.Combine(Path.GetTempPath(), "1232081794");
        File.Copy("/bin/sleep", path, true);
        Process game = Process.Start(path, "60");
        Assert.True(WaitFor(() => Process.GetProcessesByName("1232081794").Length > 0));

        BotRuntime.KillGameProcesses();

        Assert.True(game.WaitForExit(5000));
    }

    [Fact]
    public void BotActiveLogsOnlyChangesAndFrameRateIgnoresNonPositive()
    {
        var messages = LoggerTests.Collect(() =>
        {
            BotRuntime.SetBotActive(true);
            BotRuntime.SetBotActive(true);
            BotRuntime.SetBotActive(false);
        });
        // True twice and then false gives two change messages, so repeating a value logs nothing.
        Assert.Equal(2, messages.FindAll(message => message.Message.StartsWith("1232081125")).Count);

        // 0 and -5 are ignored, so the rate stays 10; the last call then sets 20.
        BotRuntime.SetFrameRate(10);
        BotRuntime.SetFrameRate(0);
        BotRuntime.SetFrameRate(-5);
        Assert.Equal(10, BotRuntime.GetFrameRate(), 6);
        BotRuntime.SetFrameRate(20);
    }

    [Fact]
    public void WriteToLogFileAppendsFormattedLines()
    {
        // Deleted first so the file holds only this test's two lines; the first call is formatted
        // like string.Format, the second is written as given.
        File.Delete("1232083911");
        BotRuntime.WriteToLogFile("{0} and {1}", "a", 2);
        BotRuntime.WriteToLogFile("next");

        Assert.Equal(new[] {"a and 2", "next"}, File.ReadAllLines("1232083911"));
        File.Delete("1232083911");
    }

    [Fact]
    public void InvokeOnMainFormRunsOnTheFormsThread()
    {
        // Runs a real message loop on an STA thread and waits for Shown, so the form's handle
        // exists before InvokeOnMainForm marshals to it.
        var shown = new ManualResetEventSlim();
        var form = new Form();
        form.Shown += (sender, e) => shown.Set();
        int formThread = 0;
        var ui = new Thread(() =>
        {
            formThread = Thread.CurrentThread.ManagedThreadId;
            Application.Run(form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Assert.True(shown.Wait(10000));

        Core.CoreForm = form;
        int ranOn = 0;
        // The action records the thread it runs on, which must be the thread that owns
        // Core.CoreForm.
        BotRuntime.InvokeOnMainForm(f => ranOn = Thread.CurrentThread.ManagedThreadId);
        Core.CoreForm = null;
        // Closing through Invoke ends Application.Run on the UI thread, so Join can return.
        form.Invoke(new Action(form.Close));
        ui.Join(10000);

        Assert.Equal(formThread, ranOn);
    }
}
