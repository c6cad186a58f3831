using System.Windows.Forms;

namespace MisaLin
{
    /// <summary>
    /// The Options dialog: TSImportForm.ShowOptions fills its group box with one row per option and
    /// adds the OK and Cancel buttons below it.
    /// </summary>
    public class TSOptimizationOptionsForm : Form
    {
        private GroupBox groupBoxOptions;

        public TSOptimizationOptionsForm()
        {
            groupBoxOptions = new GroupBox();
            groupBoxOptions.Text = "Options";
            groupBoxOptions.Location = new System.Drawing.Point(0, 0);
            groupBoxOptions.MinimumSize = new System.Drawing.Size(360, 0);

            Text = "Options";
            Controls.Add(groupBoxOptions);
            // Grows to hold the group box and the buttons placed below it.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(0, 0, 10, 10);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
        }

        public GroupBox GetOptGroupBox()
        {
            return groupBoxOptions;
        }
    }
}
