/*
 * Floating toolbar window whose two buttons each open Form1 modally over it with the stored Revit
 * command data, one button setting SATFileExport to false and the other to true.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace CDSRevitDLL
{
    public partial class RALRANORToolForm : Form
    {
        public Autodesk.Revit.Creation.Document Doc;
        public Autodesk.Revit.UI.ExternalCommandData Command;

        /// <summary>
        /// Keeps the command data so the button handlers can build Form1 later; the Doc field is
        /// not set here.
        /// </summary>
        public RALRANORToolForm(Autodesk.Revit.UI.ExternalCommandData aCommand)
        {
            InitializeComponent();
            Command = aCommand;
        }

        /// <summary>
        /// Reads the active document on each call, so it follows whichever document is active in
        /// Revit at that moment rather than at construction.
        /// </summary>
        public Autodesk.Revit.Creation.Document leggiDocumentoRevit()
        {
            return Command.Application.ActiveUIDocument.Document.Create;
        }

        public Autodesk.Revit.UI.ExternalCommandData leggiComandoRevit()
        {
            return Command;
        }

        private void RALRANORToolForm_Load(object sender, EventArgs e)
        {

        }

        private void toolButtesportaCDS_Click(object sender, EventArgs e)
        {
            
            Form1 aForm = new Form1(leggiComandoRevit());
            aForm.SATFileExport=false;
            aForm.ShowDialog(this);
        }

        private void RALRANORToolForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is always cancelled and the form hidden instead, so the single instance kept
            // by the command survives and can be shown again.
            e.Cancel = true;
            Hide();
        }

        private void RALRANORToolForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            
        }

        private void toolCDSWin_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void ToolExportCDJ_Click(object sender, EventArgs e)
        {
            // Same as the other button except that SATFileExport is true; ShowDialog blocks until
            // Form1 closes.
            Form1 aForm = new Form1(leggiComandoRevit());
            aForm.SATFileExport=true;
            aForm.ShowDialog(this);


        }



    }
}
