/*
 * Entry point: turns on visual styles, passes the first command-line argument, or an empty string
 * when there is none, to the import form, and runs that form.
 */
using System;
using System.Windows.Forms;

namespace MisaLin
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string first_param = "";
            if (args.Length > 0)
                first_param = args[0];
            Application.Run(new TSImportForm(first_param));
        }
    }
}
