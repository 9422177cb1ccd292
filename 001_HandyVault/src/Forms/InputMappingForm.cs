using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Services;

namespace HandyVault.Forms
{
    /// <summary>Edits an entity's input maps: which input of a page takes which of the entity's
    /// fields when the page is opened from it</summary>
    public class InputMappingForm : Form
    {
        private VaultClient client;

        /// <summary>Initializes a new instance of this form</summary>
        public InputMappingForm()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets the manager, whose Fields are the inputs of the last page loaded</summary>
        public VaultManager Manager { get; set; }

        /// <summary>Gets or sets the entity whose maps are edited</summary>
        public VaultEntity Entity { get; set; }

        /// <summary>Handles the Load event</summary>
        private void InputMappingForm_Load(object sender, EventArgs e)
        {
            client = Manager.GetSelectedClient();

            NameValueCollection mappings = client.GetAttributes(Entity, AttributeType.Source);
            string[] fields = client.GetAttributes(Entity, AttributeType.Instance).AllKeys;

            // a map may name a field that is gone, so the choices hold it too
            fieldColumn.Items.Add(string.Empty);
            foreach (string field in fields.Union(mappings.AllKeys.Select(input => mappings[input])))
            {
                fieldColumn.Items.Add(field);
            }

            foreach (string input in (Manager.Fields ?? new string[0]).Union(mappings.AllKeys))
            {
                mappingGridView.Rows.Add(input, mappings[input] ?? string.Empty);
            }
        }

        /// <summary>Handles the Click event</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            mappingGridView.EndEdit();

            NameValueCollection mappings = new NameValueCollection();
            foreach (DataGridViewRow row in mappingGridView.Rows)
            {
                string field = row.Cells[1].Value as string;
                if (!string.IsNullOrEmpty(field))
                {
                    mappings.Add((string)row.Cells[0].Value, field);
                }
            }

            client.UpdateAttributes(Entity, AttributeType.Source, mappings);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.DataGridView mappingGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn fieldColumn;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            this.mappingGridView = new System.Windows.Forms.DataGridView();
            this.inputColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fieldColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mappingGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mappingGridView
            // 
            this.mappingGridView.AllowUserToAddRows = false;
            this.mappingGridView.AllowUserToDeleteRows = false;
            this.mappingGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mappingGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.inputColumn, this.fieldColumn });
            this.mappingGridView.Location = new System.Drawing.Point(12, 12);
            this.mappingGridView.Name = "mappingGridView";
            this.mappingGridView.RowHeadersVisible = false;
            this.mappingGridView.Size = new System.Drawing.Size(356, 200);
            this.mappingGridView.TabIndex = 0;
            // 
            // inputColumn
            // 
            this.inputColumn.HeaderText = "Page Input";
            this.inputColumn.Name = "inputColumn";
            this.inputColumn.ReadOnly = true;
            this.inputColumn.Width = 170;
            // 
            // fieldColumn
            // 
            this.fieldColumn.HeaderText = "Field";
            this.fieldColumn.Name = "fieldColumn";
            this.fieldColumn.Width = 170;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(210, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(76, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(292, 222);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(76, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // InputMappingForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(380, 257);
            this.Controls.Add(this.mappingGridView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MinimizeBox = false;
            this.Name = "InputMappingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Input Maps";
            this.Load += new System.EventHandler(this.InputMappingForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mappingGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
