/*
 * Runs a CameraInterface form as the main window of an STA WinForms application.
 */
using System;
using System.Windows.Forms;

namespace CameraInterface
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new CameraInterface());
        }
    }
}
