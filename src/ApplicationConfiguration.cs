/*
 * Applies process-wide Windows Forms rendering and DPI defaults before Main creates its first
 * form.
 */
using System.Windows.Forms;

namespace PDFEncrypt;

internal static class ApplicationConfiguration
{
    /// <summary>
    ///  Initializes the application configuration and sets up the main application context.
    /// </summary>
    public static void Initialize()
    {
        // Initialize the application configuration
        Application.EnableVisualStyles();
        // This call throws if any window already exists, so Initialize must run first.
        Application.SetCompatibleTextRenderingDefault(false);

        // Set high DPI mode to ensure proper scaling on high-resolution displays (.NET Core 3.0+ only)
#if NETCOREAPP3_0_OR_GREATER
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
