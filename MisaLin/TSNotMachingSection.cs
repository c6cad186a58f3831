using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MisaLin
{
    /// <summary>
    /// Asks the user to pick one name from a list: a catalogue section for a section with no match,
    /// or one of several analysis models. Built in code, as TSImportForm.ShowFindFile builds its dialog.
    /// </summary>
    public class TSNotMachingSection : Form
    {
        private Label labelInfo;
        private TextBox textBoxName;
        private Label labelInfo2;
        private ListBox listBoxNames;
        private Button buttonOK;
        private Button buttonCancel;

        public TSNotMachingSection()
        {
            labelInfo = new Label();
            textBoxName = new TextBox();
            labelInfo2 = new Label();
            listBoxNames = new ListBox();
            buttonOK = new Button();
            buttonCancel = new Button();

            buttonOK.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;
            textBoxName.ReadOnly = true;

            labelInfo.SetBounds(9, 12, 392, 13);
            textBoxName.SetBounds(12, 34, 392, 22);
            labelInfo2.SetBounds(9, 64, 395, 54);
            listBoxNames.SetBounds(12, 122, 392, 150);
            buttonOK.SetBounds(248, 282, 75, 23);
            buttonCancel.SetBounds(329, 282, 75, 23);

            labelInfo.AutoSize = true;
            ClientSize = new System.Drawing.Size(416, 317);
            Controls.AddRange(new Control[] { labelInfo, textBoxName, labelInfo2, listBoxNames, buttonOK, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ShowIcon = false;

            // A double click picks the name as OK does.
            listBoxNames.DoubleClick += (sender, e) =>
            {
                if (listBoxNames.SelectedItem != null)
                    buttonOK.PerformClick();
            };
        }

        public void SetCaption(string caption)
        {
            Text = caption;
        }

        public void SetLabelInfo(string text)
        {
            labelInfo.Text = text;
        }

        public void SetName(string name)
        {
            textBoxName.Text = name;
        }

        public void SetLabelInfo2(string text)
        {
            labelInfo2.Text = text;
        }

        public void SetList(ref List<string> list)
        {
            listBoxNames.Items.Clear();
            listBoxNames.Items.AddRange(list.ToArray());
        }

        /// <summary>
        /// The picked name, or the empty string when nothing is picked.
        /// </summary>
        public string GetSelectionName()
        {
            if (listBoxNames.SelectedItem == null)
                return "";
            return listBoxNames.SelectedItem.ToString();
        }
    }
}
