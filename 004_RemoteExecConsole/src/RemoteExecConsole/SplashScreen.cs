using System.ComponentModel;
using System.Windows.Forms;
using ObtaTia.DocumentLibrary;

namespace RemoteExecConsole
{
    /// <summary>
    /// All splash behaviour comes from SplashScreenBase; this class only supplies the designer
    /// setup and name.
    /// </summary>
    public class SplashScreen : ObtaTia.DocumentLibrary.SplashScreenBase
    {
        #region Construction

        public SplashScreen()
        {
            InitializeComponent();
        }

        #endregion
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

        #region Dipose
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
        #endregion
    }
}
