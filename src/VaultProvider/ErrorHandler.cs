using System;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Services;

namespace VaultProvider
{
    internal static class ErrorHandler
    {
        /// <summary>
        /// reports a failure to the user, captioned with the application name
        /// </summary>
        /// <param name="aApplicationName">caption of the message box</param>
        /// <param name="aExceptionService">gives the text for the exception</param>
        /// <param name="aException">the failure</param>
        internal static void HandleError(string aApplicationName, IExceptionParserService aExceptionService, Exception aException)
        {
            string lMessage = aExceptionService.GetMessage(aException);
            Trace.WriteLine(lMessage);
            MessageBox.Show(lMessage, aApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
