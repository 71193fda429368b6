/*
 * Checks the extension helpers. ParseInt gives the default, 0 unless one is passed, for text that
 * isn't a number or overflows int. KillSafe ends a process and tolerates an exited process or
 * null. SetDoubleBuffered turns on Control's protected DoubleBuffered, and BeginUpdate and
 * EndUpdate keep text appended between them.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class HelperTests
{
    [Fact]
    public void ParseIntGivesTheNumberOrTheDefault()
    {
        Assert.Equal(12, "12".ParseInt());
        Assert.Equal(0, "abc".ParseInt());
        Assert.Equal(-1, "99999999999".ParseInt(-1));
    }

    [Fact]
    public void KillSafeEndsAProcessAndNeverThrows()
    {
        Process process = Process.Start("sleep", "60");
        process.KillSafe();
        Assert.True(process.WaitForExit(5000));

        process.KillSafe();
        ((Process) null).KillSafe();
    }

    [Fact]
    public void SetDoubleBufferedTurnsOnTheProtectedProperty()
    {
        var control = new Panel();
        control.SetDoubleBuffered();

        // DoubleBuffered is protected on Control, so it is read through reflection.
        var property = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.True((bool) property.GetValue(control));
    }

    [Fact]
    public void BeginAndEndUpdateKeepTheAppendedText()
    {
        var box = new RichTextBox();
        box.BeginUpdate();
        box.AppendText("abc");
        box.EndUpdate();

        Assert.Equal("abc", box.Text);
    }
}
