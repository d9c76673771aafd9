namespace ProjectCleaner.Units
{
    using System;
    public sealed class ProjectCleaner
    {
        /// <summary>
        /// Windows Forms dialogs and controls require a single-threaded apartment, so Main must
        /// keep this attribute.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            // Run blocks until the main form closes, which ends the application.
            System.Windows.Forms.Application.Run(new global::Main.TFormMain());
        }
    }
}
