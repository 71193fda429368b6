/*
 * Runs Program.Main on an STA thread inside a new AppDomain and waits for the log form to be
 * visible. It checks the title, the single docked rich text box, the live worker thread and the
 * initialized runtime. It then closes the form and expects Main to return with the shutdown flag
 * set, and unloading the domain afterwards discards the static state that Main created.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ProgramTests
{
    // The program keeps static state, so it starts in a domain of its own.
    [Fact]
    public void StartOpensTheLogWindowAndClosingItEndsTheProgram()
    {
        AppDomain domain = AppDomain.CreateDomain("Bot", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(StartAndClose);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void StartAndClose()
    {
        var main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
        main.SetApartmentState(ApartmentState.STA);
        main.Start();
        Assert.True(BotRuntimeTests.WaitFor(() => Core.CoreForm != null && Core.CoreForm.Visible));

        Form form = Core.CoreForm;
        Assert.Equal(BotRuntime.DisplayName, form.Text);
        var box = Assert.IsType<RichTextBox>(Assert.Single(form.Controls.Cast<Control>()));
        Assert.Equal(DockStyle.Fill, box.Dock);
        Assert.True(BotRuntime.GetWorkerThread().IsAlive);
        Assert.True(BotRuntime.IsInitialized);

        // Close has to run on the form's thread, so it goes through Invoke; FormClosing then sets
        // IsShuttingDown before Application.Run ends.
        form.Invoke(new Action(form.Close));
        Assert.True(main.Join(10000));
        Assert.True(SessionGuard.IsShuttingDown);
    }
}
