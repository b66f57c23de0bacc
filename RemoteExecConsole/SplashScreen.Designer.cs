
using System.ComponentModel;
using System.Windows.Forms;
using ObtaTia.DocumentLibrary;

namespace RemoteExecConsole
{
    /// <summary>
    /// All splash behaviour comes from SplashScreenBase; this class only supplies the designer
    /// setup and name.
    /// </summary>
    public partial class SplashScreen : ObtaTia.DocumentLibrary.SplashScreenBase
    {
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SplashScreen
            // 
            this.Name = "SplashScreen";
            this.ResumeLayout(false);
        }

        #endregion

    }
}
