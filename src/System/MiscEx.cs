using System.Diagnostics;
using System.Windows.Forms;

namespace System
{
    public static class MiscEx
    {
        /// <summary>
        /// A null process does nothing. Every exception from Kill is swallowed, for example when
        /// the process has already exited or access is denied.
        /// </summary>
        public static void KillSafe(this Process proc)
        {
            try
            {
                if (proc != null)
                    proc.Kill();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Enables DoubleBuffering for Control - For controls that you want to update frequently
        /// </summary>
        public static void SetDoubleBuffered(this Control control)
        {
            //The code below is invoked by Reflection. Simply because those properties / parameters are protected and we cannot modify it / alter it
            typeof(Control).InvokeMember("DoubleBuffered",
             System.Reflection.BindingFlags.SetProperty
             | System.Reflection.BindingFlags.Instance
             | System.Reflection.BindingFlags.NonPublic, null, control, new object[] { true });
        }
    }
}
