/*
 * Hosts the import window that drives a background reader importing a Tekla model, either an
 * analysis model or a steel joint, against an archive loaded from the install path found on load.
 * The reader kind comes from the radio buttons, or is fixed by the command-line argument. An
 * Import click runs a chain of checks before it starts the reader. While the reader's thread runs,
 * the UI thread spins in a DoEvents loop. This lets the public methods the reader calls from its
 * thread marshal progress, messages and dialogs onto the UI thread through Invoke.
 */
using System;
using Tekla.Structures.Model;
using Tekla.Structures.Analysis;
using System.Windows.Forms;

namespace MisaLin
{
    public class TSImportForm : Form
    {
        /// <summary>
        /// Current reader. Every radio CheckedChanged replaces it with a fresh instance, so options
        /// set through ShowOptions belong only to the instance present at that moment.
        /// </summary>
        private TSBaseReader reader_;
        /// <summary>
        /// Install directory read from the INI file in ImportForm_Load and handed to the reader on
        /// each Import.
        /// </summary>
        private string cdswin_path_;
        /// <summary>
        /// Title as loaded from resources; a confirmed import appends the active model name to it.
        /// </summary>
        private string caption_;

        private System.ComponentModel.IContainer components;
        private Button buttonImp;
        private ProgressBar progressObjects;
        private Label labelObjsCount;
        private Button buttonStopImport;
        private ListBox listBoxMessages;
        private Label label1;
        private GroupBox groupBoxObjImp;
        private RadioButton radioButtonSJ;
        private RadioButton radioButtonAM;
        private Label label2;
        private Button buttonOptions;

        public TSImportForm(string first_param)
        {
            // Any exception while building the form or a reader, such as a Tekla assembly failing
            // to load, is reported as a missing dll and ends the process with exit code -1.
            try // testing dll
            {
                InitializeComponent();
                // init ui elements
                buttonStopImport.Enabled = false;
                reader_ = null;
                labelObjsCount.Visible = false;
                radioButtonAM.Select(); // default select analysis model 
                caption_ = this.Text;

                // "Joint" or "Analysis" fixes the reader kind and disables the other radio button;
                // any other argument, including an empty one, defaults to the analysis model with
                // both buttons enabled.
                if (first_param == "Joint")
                {
                    radioButtonSJ.Checked = true;
                    radioButtonAM.Enabled = false;
                }
                else if (first_param == "Analysis")
                {
                    radioButtonAM.Checked = true;
                    radioButtonSJ.Enabled = false;
                }
                else
                    radioButtonAM.Checked = true;
                    
                // Changing Checked above may fire the CheckedChanged handlers, which replace
                // reader_; the reader is built again here from the final radio state so it matches
                // what is shown.
                if (radioButtonSJ.Checked)
                    reader_ = new TSSteelJointReader(this);
                else
                    reader_ = new TSAnalysisModelReader(this);

                buttonOptions.Enabled = reader_.HasOptions();

            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Missing Tekla dll: " + ex.Message);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Shows a modal box on the UI thread. Unlike the other callbacks it still runs after a
        /// stop, and Invoke blocks the calling thread until the box is closed.
        /// </summary>
        public void ShowMessage(string title, string message, System.Windows.Forms.MessageBoxIcon icon)
        {
            this.Invoke((Action)(() =>
            {
                MessageBox.Show(message, title,
                    MessageBoxButtons.OK, icon);
            }));
        }

        /// <summary>
        /// Sets the bar's range before a pass, with the step defaulting to 1. Like the other worker
        /// callbacks, it does nothing once the reader reports a stop, so a worker winding down no
        /// longer touches the form.
        /// </summary>
        public void SetProgresBar(int maximum, int step = 1)
        {
            if (reader_.ThreadStopped()) return;

            // progress bar is not owned by this thread
            progressObjects.Invoke((Action)(() =>
            {
                progressObjects.Maximum = maximum;
                progressObjects.Step = step;
            }));
        }

        public void ResetProgressBarAndLabelText() // reset after reading
        {
            if (reader_.ThreadStopped()) return;

            // progress bar is not owned by this thread
            progressObjects.Invoke((Action)(() =>
            {
                // reset progress bar and hide label count
                progressObjects.Value = 0;
            }));

            // The label's updates go through the form: under Mono an Invoke on the label never
            // returns once the label has been hidden, which hung a second import.
            this.Invoke((Action)(() =>
            {
                labelObjsCount.Text = "0/0";
                labelObjsCount.Visible = false;
            }));
        }

        /// <summary>
        /// Shows or hides the counter with empty text; UpdateReadingStatus fills it in later.
        /// </summary>
        public void LabelTextVisible(bool visible = true)
        {
            if (reader_.ThreadStopped()) return;

            this.Invoke((Action)(() =>
            {
                labelObjsCount.Text = "";
                labelObjsCount.Visible = visible;
            }));
        }

        /// <summary>
        /// Empties the message list before a new run.
        /// </summary>
        public void ResetListBoxErrorMessages()
        {
            if (reader_.ThreadStopped()) return;

            listBoxMessages.Invoke((Action)(() =>
            {
                listBoxMessages.Items.Clear();
            }));
        }


        /// <summary>
        /// num_of_obj is zero-based and is incremented only for display: ("Beam ", 4, 10) shows
        /// "Beam 5/10".
        /// </summary>
        public void UpdateReadingStatus(string label_text, int num_of_obj, int total_number_of_objs)
        {
            if (reader_.ThreadStopped()) return;

            this.Invoke((Action)(() =>
            {
                labelObjsCount.Text = label_text + ++num_of_obj + "/" + total_number_of_objs;
            })); // label is not owned by this thread
        }

        /// <summary>
        /// Advances by exactly 1, independent of the Step set in SetProgresBar.
        /// </summary>
        public void IncrementProgressBar()
        {
            if (reader_.ThreadStopped()) return;

            // progress bar is not owned by this thread
            progressObjects.Invoke((Action)(() =>
            {
                progressObjects.Increment(1);
            }));
            
        }

        /// <summary>
        /// Appends a timestamped line such as "{14:05:09} text" and selects it, so the list scrolls
        /// to the newest entry.
        /// </summary>
        public void AddErrorMessage(string message)
        {
            if (reader_.ThreadStopped())
                return;

            listBoxMessages.Invoke((Action)(() =>
            {
			    listBoxMessages.Items.Add("{" + System.DateTime.Now.ToString("HH:mm:ss") + "} " + message);
                listBoxMessages.SelectedIndex = listBoxMessages.Items.Count - 1;
            }));
        }

        /// <summary>
        /// Builds and shows a modal file prompt on the UI thread and returns the chosen .ifc path.
        /// It returns an empty string on Cancel or when OK is pressed with no file chosen, and the
        /// worker blocks in Invoke until the prompt closes.
        /// </summary>
        public string ShowFindFile(string caption, string text)
        {
            string ifc_file = "";
            this.Invoke((Action)(() =>
            {
                Form form = new Form();
                Label label = new Label();
                TextBox textBox = new TextBox();
                Button buttonOpen = new Button();
                Button buttonOK = new Button();
                Button buttonCancel = new Button();

                form.Text = caption;
                label.Text = text;
                textBox.Text = "";
                buttonOpen.Text = "Open...";
                buttonOK.Text = "OK";
                buttonCancel.Text = "Cancel";
                buttonOK.DialogResult = DialogResult.OK;
                buttonCancel.DialogResult = DialogResult.Cancel;

                label.SetBounds(9, 20, 372, 13);
                textBox.SetBounds(12, 40, 392, 22);
                // The text box cannot be typed into; only the Open... button fills it, so OK
                // returns either a path picked through the file dialog or an empty string.
                textBox.Enabled = false;
                buttonOpen.SetBounds(408, 40, 75, 22);
                buttonOK.SetBounds(328, 72, 75, 23);
                buttonCancel.SetBounds(408, 72, 75, 23);

                label.AutoSize = true;
                textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
                buttonOpen.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
                buttonOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
                buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
                form.ClientSize = new System.Drawing.Size(496, 107);
                form.Controls.AddRange(new Control[] { label, textBox, buttonOpen, buttonOK, buttonCancel });
                // Width becomes the larger of 300 and the label's right edge plus 10, replacing
                // the 496 set above: a label ending at 209 gives 300, and one ending at 450 gives
                // 460.
                form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.AcceptButton = buttonOK;
                form.CancelButton = buttonCancel;
                form.ShowIcon = false;

                buttonOpen.Click += (sender, e) =>
                {
                    OpenFileDialog open = new OpenFileDialog();
                    open.Filter = "Industry Foundation Files (*.ifc)|*.ifc";
                    // These flags make the file dialog refuse names of files or folders that do
                    // not exist.
                    open.CheckFileExists = true;
                    open.CheckPathExists = true;
                    open.FilterIndex = 1;
                    open.RestoreDirectory = false;
                    // The path is copied only when the file dialog returns OK; otherwise the
                    // previous text stays.
                    if (open.ShowDialog() == DialogResult.OK)
                    {
                        textBox.Text = open.FileName;
                    }
                    open.Dispose();
                };

                if (form.ShowDialog() == DialogResult.OK)
                    ifc_file = textBox.Text;
                form.Dispose();
            }));
            return ifc_file;
        }

        /// <summary>
        /// Asks the user to pair a section name with one from list. A non-empty choice is recorded
        /// in the reader's steel archive through AddMissingMacth, while Cancel or an empty choice
        /// records nothing.
        /// </summary>
        public void ShowNoMatchingSection(string name, System.Collections.Generic.List<string> list)
        {
            if (reader_.ThreadStopped())
                return;

            this.Invoke((Action)(() => //This must be executed by a thread different of initiator.
            {
                var no_sec_form = new TSNotMachingSection();
                IntPtr h = no_sec_form.Handle; // create the handle before invoking on the form
                
                // Both Invoke calls run on the UI thread, so the dialog is modal over this form
                // while the worker waits for it to close.
                no_sec_form.Invoke((Action)(() =>
                {
                    no_sec_form.SetCaption("Missing Section");
                    no_sec_form.SetLabelInfo("The sequent section has no match in CDS Win Archive:");
                    no_sec_form.SetName(name);
                    no_sec_form.SetLabelInfo2("Select the maching section in the below list. If no one match the Tekla Structure section, create a new section in CDS Win and run again the importation process.");
                    no_sec_form.SetList(ref list);

                    if (no_sec_form.ShowDialog(this) == DialogResult.OK)
                    {
                        string name2 = no_sec_form.GetSelectionName();
                        if (name2 != "")
                            reader_.cds_steel_archive.AddMissingMacth(name, name2);
                    }
                }));
            }));
        }

        /// <summary>
        /// Returns the chosen analytic model name, or null when the reader is already stopped or
        /// the dialog is cancelled.
        /// </summary>
        public string ShowSelectAnalyticModel(string prj_name, System.Collections.Generic.List<string> list)
        {
            string selected_model_name = null;
            if (reader_.ThreadStopped())
                return null;

            this.Invoke((Action)(() => //This must be executed by a thread different of initiator.
            {
                var ams_form = new TSNotMachingSection();
                IntPtr h = ams_form.Handle; // create the handle before invoking on the form

                ams_form.Invoke((Action)(() =>
                {
                    ams_form.SetCaption("Analytic Models");
                    ams_form.SetLabelInfo("The project you are trying to import:");
                    ams_form.SetName(prj_name);
                    ams_form.SetLabelInfo2("Has many analytic models, select the one you want to import in the list below.");
                    ams_form.SetList(ref list);

                    if (ams_form.ShowDialog(this) == DialogResult.OK)
                        selected_model_name = ams_form.GetSelectionName();
                }));
            }));
            return selected_model_name;
        }

        /// <summary>
        /// Fills the options form's group box with one grid row per reader option: a label, an
        /// integer spinner from 0 to 1000, and an enable checkbox. Values are written back into
        /// reader_.options only when the dialog returns OK.
        /// </summary>
        private void ShowOptions()
        {
            if (reader_.HasOptions())
            {
                var opt = new TSOptimizationOptionsForm();
                GroupBox gb = opt.GetOptGroupBox();

                gb.AutoSize = true;
                int y_pos = 30;
                int x_pos = 10;

                // each option is in a differen row,
                // the layout manager makes the grid for the different elements
                TableLayoutPanel glayout_manager = new TableLayoutPanel();
                glayout_manager.Location = new System.Drawing.Point(x_pos, y_pos);
                glayout_manager.AutoSize = true;
                glayout_manager.ColumnCount = 3;
                glayout_manager.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40f));
                glayout_manager.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
                glayout_manager.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
                gb.Controls.Add(glayout_manager);

                var op = reader_.options;
                // Row heights use integer division, so 3 options give each row 33 percent.
                for (int i = 0; i < op.Count; i++)
                {
                    // every row has equal height
                    glayout_manager.RowStyles.Add(new RowStyle(SizeType.Percent, 100 / op.Count));

                    Label optLabel = new Label();
                    optLabel.Location = new System.Drawing.Point(x_pos, y_pos);
                    optLabel.Text = op[i].name + ":";
                    optLabel.AutoSize = true;
                    // Names carry the option index, so the controls can be matched back to option
                    // i after OK.
                    optLabel.Name = op[i].name + "_label_" + i;
                    optLabel.Parent = glayout_manager;

                    optLabel.Margin = new Padding(3, 5, 3, 3);
                    glayout_manager.Controls.Add(optLabel, 0, i);

                    NumericUpDown num_updown = new NumericUpDown();
                    x_pos += optLabel.Width + 5; // shifting right for the new element
                    num_updown.Name = op[i].name + "_num_updown_" + i;
                    num_updown.Maximum = 1000;
                    num_updown.Minimum = 0;
                    num_updown.DecimalPlaces = 0;
                    num_updown.Increment = 1;
                    // The spinner starts from the stored string value of the option.
                    num_updown.Text = op[i].value_opt;
                    glayout_manager.Controls.Add(num_updown, 1, i);

                    CheckBox cb = new CheckBox();
                    x_pos += num_updown.Width + 5; // shifting right for the new element
                    cb.Text = "Enable\\Disable";
                    cb.AutoSize = true;
                    cb.Name = op[i].name + "_check_box_" + i;
                    // The option's enabled flag sets the checkbox and the enabled state of both
                    // the label and the spinner; the handler below keeps them in step afterwards.
                    optLabel.Enabled = num_updown.Enabled = cb.Checked = op[i].enabled;
                    cb.CheckedChanged += (sender, e) =>
                    {
                        optLabel.Enabled = (sender is CheckBox) && (sender as CheckBox).Checked;
                        num_updown.Enabled = (sender is CheckBox) && (sender as CheckBox).Checked;
                    };
                    glayout_manager.Controls.Add(cb, 2, i);
                }
                y_pos += gb.Height;

                // form OK and CANCEL Buttons
                x_pos = gb.Width / 2;
                // The buttons are centred under the group box: with a 400-wide box and 75-wide
                // buttons, OK sits at x 120 and Cancel at x 200.
                Button bOK = new Button();
                bOK.Text = "OK";
                x_pos -= bOK.Width + 5;
                bOK.Location = new System.Drawing.Point(x_pos, y_pos);
                bOK.DialogResult = DialogResult.OK;
                Button bCancel = new Button();
                bCancel.Text = "Cacel";
                bCancel.DialogResult = DialogResult.Cancel;
                bCancel.Location = new System.Drawing.Point(x_pos + bOK.Width + 5, y_pos);

                opt.Controls.Add(bOK);
                opt.Controls.Add(bCancel);

                // On OK, each option scans every grid control for its indexed names and copies
                // back the spinner text and the checkbox state; Cancel leaves the options
                // unchanged.
                if (opt.ShowDialog(this) == DialogResult.OK)
                {
                    for (int i = 0; i < op.Count; i++)
                        foreach (System.Windows.Forms.Control c in glayout_manager.Controls)
                        {
                            if ((c is System.Windows.Forms.NumericUpDown) && (c.Name == op[i].name + "_num_updown_" + i))
                                op[i].value_opt = (c as System.Windows.Forms.NumericUpDown).Text;
                            else if ((c is System.Windows.Forms.CheckBox) && (c.Name == op[i].name + "_check_box_" + i))
                                op[i].enabled = (c as System.Windows.Forms.CheckBox).Checked;
                        }
                }
            }
        }

        /// <summary>
        /// Runs the pre-checks in this order: archive load at the install path, Tekla connection, a
        /// non-empty model name, then the reader's Init. Each failure shows a message and restores
        /// the idle buttons. After a Yes, the reader runs on its own thread while this handler
        /// keeps the UI responsive.
        /// </summary>
        private void buttonImp_Click(object sender, EventArgs e)
        {
            // Inizialize before new Start
            progressObjects.Value = 0;
            buttonStopImport.Enabled = true;
            buttonImp.Enabled = false;
            buttonOptions.Enabled = false;
            // set cds win path
            reader_.SetCdsWinDataPath(cdswin_path_);

            // Load CDS Archive
            if (!reader_.LoadCdsArchive(cdswin_path_, TSBaseReader.ArchiveType.ALL))
            {
                MessageBox.Show("Failed to load CDSWin Archive.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                buttonStopImport.Enabled = false;
                buttonImp.Enabled = true;
                buttonOptions.Enabled = reader_.HasOptions();
                return;
            }

            // Testing Connection to Tekla
            if (!reader_.CheckConnection())
            {
                MessageBox.Show("Failed to connect to Tekla Structure! Run Tekla Structure.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Disable Import Button 
                buttonStopImport.Enabled = false;
                buttonImp.Enabled = true;
                buttonOptions.Enabled = reader_.HasOptions();
                return;
            }

            // An empty name means no model is available to read.
            string active_model = reader_.GetPhisicalModelName();
            if (active_model == "")
            {
                MessageBox.Show("No model to read. Please, load a project with a valid analysis model or select a steel joint!",
                "No model found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                buttonStopImport.Enabled = false;
                buttonImp.Enabled = true;
                buttonOptions.Enabled = reader_.HasOptions();
                return;
            }

            // reader specific initialization hook
            if (!reader_.Init())
            {
                MessageBox.Show("Error while initializing", "Initalization Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                buttonStopImport.Enabled = false;
                buttonImp.Enabled = true;
                buttonOptions.Enabled = reader_.HasOptions();
                return;
            }

            // Confirms using the reader's description, the model name and the Tekla version;
            // answering No skips straight to the idle reset at the end.
            DialogResult dr = MessageBox.Show("Do you want to import the " + reader_.ToString() + " of the model " +
                    active_model + " from TS " + reader_.GetProgramVersion() + "?", "Starting the Import Process...",
                    MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                this.Text = caption_ + ": " + active_model;
                // The reader can't be swapped while it runs.
                groupBoxObjImp.Enabled = false;
                try
                {
                    reader_.Start();
                    // Spins while pumping messages. Without DoEvents, the worker's Invoke calls
                    // would wait forever, because the UI thread would never process them; the Stop
                    // button also needs this loop to stay clickable.
                    while (reader_.IsAlive())
                    {
                        Application.DoEvents(); // process GUI events
                    }
                    //When done we may join
                    reader_.Join();

                    // ThreadStopped tells a user stop apart from a normal finish; only a normal
                    // finish shows the result report.
                    if (!reader_.ThreadStopped()) // execute only in case of process completion
                    {
                        AddErrorMessage("COMPLETED: Close the window, to continue in CDSWIN or start again the importation process!");
                        MessageBox.Show(reader_.ResultMessage(), "Report",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                        AddErrorMessage("Error: Process interrupted by user!");
                }
                catch (System.Exception exc)
                {
                    // Exceptions from starting or joining the reader are shown here, and finally
                    // then restores the idle UI; the title keeps the model name.
                    MessageBox.Show(exc.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Init default the UI components!
                    groupBoxObjImp.Enabled = true;
                    buttonStopImport.Enabled = false;
                    buttonImp.Enabled = true;
                    buttonOptions.Enabled = reader_.HasOptions();
                    progressObjects.Value = 0;
                    labelObjsCount.Text = "0/0";
                }
            }
            // Also reached after a No answer, which skips the import block entirely.
            buttonStopImport.Enabled = false;
            buttonImp.Enabled = true;
            buttonOptions.Enabled = reader_.HasOptions();
        }

        private void ImportForm_Load(object sender, EventArgs e)
        {
            // Looks for two INI files in a ralranor folder at the root of the system drive, for
            // example C:\ when SystemRoot is C:\Windows. If either file is missing, the process
            // exits with -1.
            string xRootDevice = System.IO.Path.GetPathRoot(Environment.GetEnvironmentVariable("SystemRoot"));
            string strLibVer = xRootDevice + "ralranor/RalranorLibVer.ini";
            string strFileIni = xRootDevice + "ralranor/RalranorInstallazione.ini";
            if (!System.IO.File.Exists(strLibVer) || !System.IO.File.Exists(strFileIni))
            {
                MessageBox.Show("CDSWin not installed properly.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(-1);
                return;
            }

            Ini.IniFile Iniz = new Ini.IniFile(strLibVer);
            String strLastVersion = Iniz.IniReadValue("STSLIB", "ULTIMA_VERSIONE_POST_2007");
            // The version is cut at its first '.', so "12.3" gives "12", and the install directory
            // is then read from key CDS_DIRINST_12.
            String NVer = strLastVersion.Remove(strLastVersion.IndexOf('.'));

            Ini.IniFile EquiusIniz = new Ini.IniFile(strFileIni);
            cdswin_path_ = EquiusIniz.IniReadValue("CDS", "CDS_DIRINST_" + NVer);
        }

        private void buttonStopImport_Click(object sender, EventArgs e)
        {
            // Stop only asks the worker to end. The wait loop in buttonImp_Click notices when it
            // does and restores the form, Import included.
            if (reader_ != null)
                reader_.Stop();
           
            // Options is re-enabled unconditionally here; Import stays disabled until the wait
            // loop ends.
            buttonOptions.Enabled = true;
            buttonStopImport.Enabled = false;
            labelObjsCount.Text = "0/0";
            labelObjsCount.Visible = false;
        }

        /// <summary>
        /// FormClosing has already asked for a stop; a worker still alive after that is aborted.
        /// </summary>
        private void ImportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Abort thread before close
            if ((reader_ != null) && reader_.IsAlive())
                reader_.Abort();
        }

        /// <summary>
        /// Runs before FormClosed, which gives the worker a chance to end on its own.
        /// </summary>
        private void ImportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // stop the reading thread before closing
            if (reader_ != null)
                reader_.Stop();
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so each radio change creates a new
        /// reader and discards any options set on the previous one.
        /// </summary>
        private void radioButtonAM_CheckedChanged(object sender, EventArgs e)
        {
            reader_ = new TSAnalysisModelReader(this);
            buttonOptions.Enabled = reader_.HasOptions();
        }

        /// <summary>
        /// Same as the analysis handler, but for steel joints.
        /// </summary>
        private void radioButtonSJ_CheckedChanged(object sender, EventArgs e)
        {
            reader_ = new TSSteelJointReader(this);
            buttonOptions.Enabled = reader_.HasOptions();
        }

        /// <summary>
        /// Focus returns to Import after the options dialog closes.
        /// </summary>
        private void buttonOptions_Click(object sender, EventArgs e)
        {
            ShowOptions();
            buttonImp.Focus();
        }

        /// <summary>
        /// Disposes the designer components together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout: texts, sizes and positions come from the form's resources.
        /// radioButtonAM is checked before its handler is attached, so building the form does not
        /// create a reader.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TSImportForm));
            this.buttonImp = new Button();
            this.progressObjects = new ProgressBar();
            this.labelObjsCount = new Label();
            this.buttonStopImport = new Button();
            this.listBoxMessages = new ListBox();
            this.label1 = new Label();
            this.groupBoxObjImp = new GroupBox();
            this.radioButtonSJ = new RadioButton();
            this.radioButtonAM = new RadioButton();
            this.label2 = new Label();
            this.buttonOptions = new Button();
            this.groupBoxObjImp.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonImp
            // 
            resources.ApplyResources(this.buttonImp, "buttonImp");
            this.buttonImp.Name = "buttonImp";
            this.buttonImp.UseVisualStyleBackColor = true;
            this.buttonImp.Click += new EventHandler(this.buttonImp_Click);
            // 
            // progressObjects
            // 
            resources.ApplyResources(this.progressObjects, "progressObjects");
            this.progressObjects.Name = "progressObjects";
            // 
            // labelObjsCount
            // 
            this.labelObjsCount.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(this.labelObjsCount, "labelObjsCount");
            this.labelObjsCount.Name = "labelObjsCount";
            // 
            // buttonStopImport
            // 
            resources.ApplyResources(this.buttonStopImport, "buttonStopImport");
            this.buttonStopImport.Name = "buttonStopImport";
            this.buttonStopImport.UseVisualStyleBackColor = true;
            this.buttonStopImport.Click += new EventHandler(this.buttonStopImport_Click);
            // 
            // listBoxMessages
            // 
            this.listBoxMessages.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxMessages, "listBoxMessages");
            this.listBoxMessages.Name = "listBoxMessages";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBoxObjImp
            // 
            this.groupBoxObjImp.Controls.Add(this.radioButtonSJ);
            this.groupBoxObjImp.Controls.Add(this.radioButtonAM);
            resources.ApplyResources(this.groupBoxObjImp, "groupBoxObjImp");
            this.groupBoxObjImp.Name = "groupBoxObjImp";
            this.groupBoxObjImp.TabStop = false;
            // 
            // radioButtonSJ
            // 
            resources.ApplyResources(this.radioButtonSJ, "radioButtonSJ");
            this.radioButtonSJ.Name = "radioButtonSJ";
            this.radioButtonSJ.UseVisualStyleBackColor = true;
            this.radioButtonSJ.CheckedChanged += new EventHandler(this.radioButtonSJ_CheckedChanged);
            // 
            // radioButtonAM
            // 
            resources.ApplyResources(this.radioButtonAM, "radioButtonAM");
            this.radioButtonAM.Checked = true;
            this.radioButtonAM.Name = "radioButtonAM";
            this.radioButtonAM.TabStop = true;
            this.radioButtonAM.UseVisualStyleBackColor = true;
            this.radioButtonAM.CheckedChanged += new EventHandler(this.radioButtonAM_CheckedChanged);
            // 
            // label2
            // 
            this.label2.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonOptions
            // 
            resources.ApplyResources(this.buttonOptions, "buttonOptions");
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonOptions.Click += new EventHandler(this.buttonOptions_Click);
            // 
            // TSImportForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonOptions);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressObjects);
            this.Controls.Add(this.labelObjsCount);
            this.Controls.Add(this.groupBoxObjImp);
            this.Controls.Add(this.listBoxMessages);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonStopImport);
            this.Controls.Add(this.buttonImp);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TSImportForm";
            this.FormClosing += new FormClosingEventHandler(this.ImportForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.ImportForm_FormClosed);
            this.Load += new EventHandler(this.ImportForm_Load);
            this.groupBoxObjImp.ResumeLayout(false);
            this.groupBoxObjImp.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    } // class TSImportForm
}
