/*
 * Collects up to three passwords for a vault file in a modal dialog. The caller sets FileName and
 * the Show properties before showing it. The OK handler closes it only when the new password
 * matches its confirmation, and afterwards the caller reads OldPassword and NewPassword.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HandyVault.Forms
{
    /// <summary>Asks for the password of a file: the old one, a new one, and the new one again to
    /// confirm it, each box shown only where the caller asks for it</summary>
    public class PasswordForm : Form
    {
        /// <summary>Initializes a new instance of this form</summary>
        public PasswordForm()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets the name of the file, shown at the top</summary>
        public string FileName
        {
            // The label auto-sizes but is capped at 320 pixels wide, so a long path wraps onto
            // more lines rather than widening the dialog.
            get { return fileNameLabel.Text; }
            set { fileNameLabel.Text = value; }
        }

        /// <summary>Gets the password typed in the first box</summary>
        public string OldPassword
        {
            // Returns whatever the box holds even when it is hidden; a box that was never shown
            // still holds the empty text it started with.
            get { return oldPasswordTextBox.Text; }
        }

        /// <summary>Gets the new password</summary>
        public string NewPassword
        {
            get { return newPasswordTextBox.Text; }
        }

        /// <summary>Shows or hides the box of the password typed in the first box</summary>
        public bool ShowOldPassword
        {
            // These setters are write-only, and each one shows or hides a label and its box
            // together so that the table row appears or disappears as a whole.
            set { oldPasswordLabel.Visible = oldPasswordTextBox.Visible = value; }
        }

        /// <summary>Shows or hides the box of the new password</summary>
        public bool ShowNewPassword
        {
            set { newPasswordLabel.Visible = newPasswordTextBox.Visible = value; }
        }

        /// <summary>Shows or hides the box that repeats the new password</summary>
        public bool ShowConfirmPassword
        {
            set { confirmPasswordLabel.Visible = confirmPasswordTextBox.Visible = value; }
        }

        /// <summary>Handles the Click event</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // A mismatch keeps the dialog open and says so.
            if (confirmPasswordTextBox.Visible && newPasswordTextBox.Text != confirmPasswordTextBox.Text)
            {
                // Showing the red label makes the auto-sized form grow by one row, and the focus
                // and selection let the user retype the confirmation at once.
                messageLabel.Visible = true;
                confirmPasswordTextBox.Focus();
                confirmPasswordTextBox.SelectAll();
            }
            else
            {
                // The OK button has no DialogResult of its own, so this assignment is what closes
                // the modal dialog; when the confirm box is hidden, no comparison is made.
                DialogResult = DialogResult.OK;
            }
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.Windows.Forms.Label fileNameLabel;
        private System.Windows.Forms.Label oldPasswordLabel;
        private System.Windows.Forms.TextBox oldPasswordTextBox;
        private System.Windows.Forms.Label newPasswordLabel;
        private System.Windows.Forms.TextBox newPasswordTextBox;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.TextBox confirmPasswordTextBox;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.FlowLayoutPanel buttonPanel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.oldPasswordLabel = new System.Windows.Forms.Label();
            this.oldPasswordTextBox = new System.Windows.Forms.TextBox();
            this.newPasswordLabel = new System.Windows.Forms.Label();
            this.newPasswordTextBox = new System.Windows.Forms.TextBox();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.layoutPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.ColumnCount = 2;
            this.layoutPanel.Controls.Add(this.fileNameLabel, 0, 0);
            this.layoutPanel.SetColumnSpan(this.fileNameLabel, 2);
            this.layoutPanel.Controls.Add(this.oldPasswordLabel, 0, 1);
            this.layoutPanel.Controls.Add(this.oldPasswordTextBox, 1, 1);
            this.layoutPanel.Controls.Add(this.newPasswordLabel, 0, 2);
            this.layoutPanel.Controls.Add(this.newPasswordTextBox, 1, 2);
            this.layoutPanel.Controls.Add(this.confirmPasswordLabel, 0, 3);
            this.layoutPanel.Controls.Add(this.confirmPasswordTextBox, 1, 3);
            this.layoutPanel.Controls.Add(this.messageLabel, 0, 4);
            this.layoutPanel.SetColumnSpan(this.messageLabel, 2);
            this.layoutPanel.Controls.Add(this.buttonPanel, 0, 5);
            this.layoutPanel.SetColumnSpan(this.buttonPanel, 2);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.Padding = new System.Windows.Forms.Padding(8);
            this.layoutPanel.Name = "layoutPanel";
            // 
            // fileNameLabel
            // 
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.MaximumSize = new System.Drawing.Size(320, 0);
            this.fileNameLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.fileNameLabel.Name = "fileNameLabel";
            // 
            // oldPasswordLabel
            // 
            this.oldPasswordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.oldPasswordLabel.AutoSize = true;
            this.oldPasswordLabel.Name = "oldPasswordLabel";
            this.oldPasswordLabel.Text = "Password:";
            // 
            // oldPasswordTextBox
            // 
            this.oldPasswordTextBox.Name = "oldPasswordTextBox";
            this.oldPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.oldPasswordTextBox.TabIndex = 1;
            this.oldPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // newPasswordLabel
            // 
            this.newPasswordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.newPasswordLabel.AutoSize = true;
            this.newPasswordLabel.Name = "newPasswordLabel";
            this.newPasswordLabel.Text = "New Password:";
            // 
            // newPasswordTextBox
            // 
            this.newPasswordTextBox.Name = "newPasswordTextBox";
            this.newPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.newPasswordTextBox.TabIndex = 2;
            this.newPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // confirmPasswordLabel
            // 
            this.confirmPasswordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.confirmPasswordLabel.AutoSize = true;
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            this.confirmPasswordLabel.Text = "Confirm Password:";
            // 
            // confirmPasswordTextBox
            // 
            this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
            this.confirmPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.confirmPasswordTextBox.TabIndex = 3;
            this.confirmPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Text = "The new password and its confirmation do not match.";
            this.messageLabel.Visible = false;
            // 
            // buttonPanel
            // 
            this.buttonPanel.AutoSize = true;
            this.buttonPanel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonPanel.Name = "buttonPanel";
            // 
            // okButton
            // 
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
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(76, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // PasswordForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.layoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Password";
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
