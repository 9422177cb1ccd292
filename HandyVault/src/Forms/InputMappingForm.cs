/*
 * Builds one label and drop-down per page input when the dialog loads, and saves the picks as the
 * entity's Source attributes on OK. The Source attributes map input name to field name, and the
 * entity's Instance attribute names are the fields offered. Load and OK share the client fetched
 * from the manager, so OK relies on Load having run.
 */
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

        /// <summary>Handles the Load event: a row for each input, with the field it takes</summary>
        private void InputMappingForm_Load(object sender, EventArgs e)
        {
            client = Manager.GetSelectedClient();

            NameValueCollection mappings = client.GetAttributes(Entity, AttributeType.Source);
            string[] fields = client.GetAttributes(Entity, AttributeType.Instance).AllKeys;

            // Inputs that have a map but are no longer among the page's Fields still get a row,
            // and a null Fields gives rows only for existing maps; Union also drops repeated
            // names.
            foreach (string input in (Manager.Fields ?? new string[0]).Union(mappings.AllKeys))
            {
                // Each row adds two controls, so half the count is the row index: the third row
                // starts with four controls and gets top 54.
                int top = mappingPanel.Controls.Count / 2 * 27;

                Label inputLabel = new Label();
                inputLabel.AutoSize = true;
                inputLabel.Location = new System.Drawing.Point(0, top + 3);
                inputLabel.Text = input;

                ComboBox fieldComboBox = new ComboBox();
                fieldComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                fieldComboBox.Location = new System.Drawing.Point(178, top);
                // Tag keeps the input name so OK can pair each pick with its input.
                fieldComboBox.Tag = input;
                fieldComboBox.Width = 170;
                // a map may name a field that is gone, so the choices hold it too
                fieldComboBox.Items.AddRange(new string[] { string.Empty }.Union(fields).Union(new string[] { mappings[input] ?? string.Empty }).ToArray());
                // An input with no map selects the empty choice, which is always first in the
                // list.
                fieldComboBox.SelectedItem = mappings[input] ?? string.Empty;

                mappingPanel.Controls.Add(inputLabel);
                mappingPanel.Controls.Add(fieldComboBox);
            }
        }

        /// <summary>Handles the Click event</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            NameValueCollection mappings = new NameValueCollection();
            // OfType skips the row labels, which share the panel with the drop-downs.
            foreach (ComboBox fieldComboBox in mappingPanel.Controls.OfType<ComboBox>())
            {
                string field = (string)fieldComboBox.SelectedItem;
                // The empty choice means no map, so those rows are left out of the collection
                // passed on.
                if (!string.IsNullOrEmpty(field))
                {
                    mappings.Add((string)fieldComboBox.Tag, field);
                }
            }

            client.UpdateAttributes(Entity, AttributeType.Source, mappings);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Label inputLabel;
        private System.Windows.Forms.Label fieldLabel;
        private System.Windows.Forms.Panel mappingPanel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            this.inputLabel = new System.Windows.Forms.Label();
            this.fieldLabel = new System.Windows.Forms.Label();
            this.mappingPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // inputLabel
            // 
            this.inputLabel.AutoSize = true;
            this.inputLabel.Location = new System.Drawing.Point(12, 9);
            this.inputLabel.Name = "inputLabel";
            this.inputLabel.Text = "Page Input";
            // 
            // fieldLabel
            // 
            this.fieldLabel.AutoSize = true;
            this.fieldLabel.Location = new System.Drawing.Point(190, 9);
            this.fieldLabel.Name = "fieldLabel";
            this.fieldLabel.Text = "Field";
            // 
            // mappingPanel
            // 
            this.mappingPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mappingPanel.AutoScroll = true;
            this.mappingPanel.Location = new System.Drawing.Point(12, 27);
            this.mappingPanel.Name = "mappingPanel";
            this.mappingPanel.Size = new System.Drawing.Size(356, 185);
            this.mappingPanel.TabIndex = 0;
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
            this.Controls.Add(this.inputLabel);
            this.Controls.Add(this.fieldLabel);
            this.Controls.Add(this.mappingPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MinimizeBox = false;
            this.Name = "InputMappingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Input Maps";
            this.Load += new System.EventHandler(this.InputMappingForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
