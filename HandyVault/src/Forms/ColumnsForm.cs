/*
 * A dialog that fills two list boxes from the caller's column lists on Load and moves selected
 * names between them with the two arrow buttons. It copies the right-hand list back into
 * AddedColumns only when OK is clicked. The caller fills both lists through the properties before
 * ShowDialog and reads AddedColumns afterwards; Cancel leaves it as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace HandyVault.Forms
{
    /// <summary>Lets the user choose, in order, which of the available columns a list shows</summary>
    public class ColumnsForm : Form
    {
        private readonly List<string> availableColumns = new List<string>();
        private readonly List<string> addedColumns = new List<string>();

        /// <summary>Initializes a new instance of this form</summary>
        public ColumnsForm()
        {
            InitializeComponent();
        }

        /// <summary>Gets the columns that may be added, filled before the dialog is shown</summary>
        public List<string> AvailableColumns
        {
            get { return availableColumns; }
        }

        /// <summary>Gets the columns shown, in order; after OK it holds the user's choice</summary>
        public List<string> AddedColumns
        {
            get { return addedColumns; }
        }

        /// <summary>Handles the Load event</summary>
        private void ColumnsForm_Load(object sender, EventArgs e)
        {
            addedListBox.Items.AddRange(addedColumns.ToArray());
            // Except drops names already shown and also repeats: available A, B, C with added B
            // lists A and C. A shown name missing from AvailableColumns still appears on the
            // right.
            availableListBox.Items.AddRange(availableColumns.Except(addedColumns).ToArray());
        }

        /// <summary>Handles the Click event</summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            MoveSelected(availableListBox, addedListBox);
        }

        /// <summary>Handles the Click event</summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            MoveSelected(addedListBox, availableListBox);
        }

        /// <summary>Moves the selected names to the end of the other list</summary>
        private static void MoveSelected(ListBox from, ListBox to)
        {
            // The selection is copied to an array first, because removing items from the list box
            // changes SelectedItems while it is being enumerated.
            foreach (string name in from.SelectedItems.Cast<string>().ToArray())
            {
                from.Items.Remove(name);
                // Moved names go to the end, so adding a column puts it last in the shown order.
                to.Items.Add(name);
            }
        }

        /// <summary>Handles the Click event</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The same list instance the property returns is cleared and refilled, so a caller
            // holding it sees the new order.
            addedColumns.Clear();
            addedColumns.AddRange(addedListBox.Items.Cast<string>());
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Label availableLabel;
        private System.Windows.Forms.ListBox availableListBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Label addedLabel;
        private System.Windows.Forms.ListBox addedListBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            this.availableLabel = new System.Windows.Forms.Label();
            this.availableListBox = new System.Windows.Forms.ListBox();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.addedLabel = new System.Windows.Forms.Label();
            this.addedListBox = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // availableLabel
            // 
            this.availableLabel.AutoSize = true;
            this.availableLabel.Location = new System.Drawing.Point(12, 9);
            this.availableLabel.Name = "availableLabel";
            this.availableLabel.Text = "Available Columns:";
            // 
            // availableListBox
            // 
            this.availableListBox.Location = new System.Drawing.Point(12, 27);
            this.availableListBox.Name = "availableListBox";
            this.availableListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.availableListBox.Size = new System.Drawing.Size(150, 160);
            this.availableListBox.TabIndex = 0;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(170, 70);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(40, 23);
            this.addButton.TabIndex = 1;
            this.addButton.Text = ">";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Location = new System.Drawing.Point(170, 100);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(40, 23);
            this.removeButton.TabIndex = 2;
            this.removeButton.Text = "<";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addedLabel
            // 
            this.addedLabel.AutoSize = true;
            this.addedLabel.Location = new System.Drawing.Point(218, 9);
            this.addedLabel.Name = "addedLabel";
            this.addedLabel.Text = "Shown Columns:";
            // 
            // addedListBox
            // 
            this.addedListBox.Location = new System.Drawing.Point(218, 27);
            this.addedListBox.Name = "addedListBox";
            this.addedListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.addedListBox.Size = new System.Drawing.Size(150, 160);
            this.addedListBox.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(210, 197);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(76, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(292, 197);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(76, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ColumnsForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(380, 232);
            this.Controls.Add(this.availableLabel);
            this.Controls.Add(this.availableListBox);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addedLabel);
            this.Controls.Add(this.addedListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Columns";
            this.Load += new System.EventHandler(this.ColumnsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
