/*
 * Runs a dialog that builds a random password from four editable character sets and shows the
 * result in a read-only box exposed through Password. Each set has a minimum and a maximum count.
 * The Load handler fills the sets and limits. The ValueChanged handlers keep each set's min at or
 * below its max, and call SetMinimum or SetMaximum so the overall length controls stay between the
 * sums of the per-set minima and maxima. generateButton_Click first takes each set's minimum, then
 * draws extra characters from sets with room left until a randomly chosen length is reached, and
 * finally shuffles them, with all randomness coming from the nested SecureRandom.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace HandyVault.Forms
{
    /// <summary>Provides a dialog allowing a user to generate a password according
    /// to predefined criteria</summary>
    public class PasswordGeneratorForm : Form
    {
        /// <summary>Required Visual Studio designer variable</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Gets or sets the generated password</summary>
        public string Password
        {
            // Reads the displayed text box, so the value is whatever the last generation or
            // assignment left there; the setter writes straight to the box and is not checked
            // against any of the limits.
            get { return passwordTextBox.Text; }
            set { passwordTextBox.Text = value; }
        }

        /// <summary>Initializes a new instance of this form</summary>
        public PasswordGeneratorForm()
        {
            // Set before InitializeComponent, so the font-based autoscaling the designer enables
            // compares this font against the 6 by 13 design dimensions.
            Font = SystemFonts.IconTitleFont;

            // initialize designer - DO NOT REMOVE
            InitializeComponent();
        }

        /// <summary>Handles the Load event</summary>
        private void PasswordGenerationForm_Load(object sender, EventArgs e)
        {
            // initialize the sets of characters to choose from
            upperTextBox.Text = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            lowerTextBox.Text = "abcdefghijklmnopqrstuvwxyz";
            numbersTextBox.Text = "0123456789";
            // Every character is taken with Substring(index, 1), so each char in these strings is
            // one candidate, and a character listed twice is twice as likely to be picked.
            specialTextBox.Text = "!@#$%^&*(){}[]";

            // set the minimum and maximum values
            upperMin.Minimum = 0;
            upperMin.Maximum = 99;
            // Each assignment raises its ValueChanged handler. Setting upperMin to 2 while
            // upperMax still holds 0 makes upperMin_ValueChanged raise upperMax to 2, and the next
            // lines then move it to 6; every group sets its min before its max.
            upperMin.Value = 2;
            upperMax.Minimum = 0;
            upperMax.Maximum = 99;
            upperMax.Value = 6;

            lowerMin.Minimum = 0;
            lowerMin.Maximum = 99;
            lowerMin.Value = 2;
            lowerMax.Minimum = 0;
            lowerMax.Maximum = 99;
            lowerMax.Value = 6;

            numbersMin.Minimum = 0;
            numbersMin.Maximum = 99;
            numbersMin.Value = 2;
            numbersMax.Minimum = 0;
            numbersMax.Maximum = 99;
            numbersMax.Value = 6;

            specialMin.Minimum = 0;
            specialMin.Maximum = 99;
            specialMin.Value = 2;
            specialMax.Minimum = 0;
            specialMax.Maximum = 99;
            // With specialMax equal to specialMin, the special set adds exactly 2 characters by
            // default. Once all four groups are set, the minima sum to 8 and the maxima to 20, the
            // range SetMinimum and SetMaximum place on both length controls.
            specialMax.Value = 2;

            // Set after the per-set groups so these values fall inside the 8 to 20 range those
            // groups have just established.
            passwordMin.Value = 10;
            passwordMax.Value = 12;

            // Fills the password box so the dialog opens with a ready result. The handler is
            // called directly, as PerformClick does nothing while the button is not yet visible.
            generateButton_Click(generateButton, EventArgs.Empty);
        }

        #region Control Event Handlers

        /// <summary>Handles the ValueChanged event</summary>
        private void upperMin_ValueChanged(object sender, EventArgs e)
        {
            // Pushing the max up keeps min at or below max for this set, which
            // generateButton_Click relies on for a non-negative limit. The change also raises
            // upperMax_ValueChanged, so the maximum total is recomputed along with the minimum
            // total.
            if (upperMax.Value < upperMin.Value) { upperMax.Value = upperMin.Value; }

            SetMinimum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void upperMax_ValueChanged(object sender, EventArgs e)
        {
            // Lowering the max below the min drags the min down with it, and that change reruns
            // SetMinimum through upperMin_ValueChanged, so both totals stay current.
            if (upperMin.Value > upperMax.Value) { upperMin.Value = upperMax.Value; }

            SetMaximum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void lowerMin_ValueChanged(object sender, EventArgs e)
        {
            // Same pairing as the upper set; every set's min and max handlers follow this pattern.
            if (lowerMax.Value < lowerMin.Value) { lowerMax.Value = lowerMin.Value; }

            SetMinimum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void lowerMax_ValueChanged(object sender, EventArgs e)
        {
            if (lowerMin.Value > lowerMax.Value) { lowerMin.Value = lowerMax.Value; }

            SetMaximum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void numbersMin_ValueChanged(object sender, EventArgs e)
        {
            if (numbersMax.Value < numbersMin.Value) { numbersMax.Value = numbersMin.Value; }

            SetMinimum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void numbersMax_ValueChanged(object sender, EventArgs e)
        {
            if (numbersMin.Value > numbersMax.Value) { numbersMin.Value = numbersMax.Value; }

            SetMaximum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void specialMin_ValueChanged(object sender, EventArgs e)
        {
            if (specialMax.Value < specialMin.Value) { specialMax.Value = specialMin.Value; }

            SetMinimum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void specialMax_ValueChanged(object sender, EventArgs e)
        {
            if (specialMin.Value > specialMax.Value) { specialMin.Value = specialMax.Value; }

            SetMaximum();
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void passwordMin_ValueChanged(object sender, EventArgs e)
        {
            // The overall pair keeps the same ordering but calls neither SetMinimum nor
            // SetMaximum, because its bounds come from the per-set totals and not the other way
            // round.
            if (passwordMax.Value < passwordMin.Value) { passwordMax.Value = passwordMin.Value; }
        }

        /// <summary>Handles the ValueChanged event</summary>
        private void passwordMax_ValueChanged(object sender, EventArgs e)
        {
            if (passwordMin.Value > passwordMax.Value) { passwordMin.Value = passwordMax.Value; }
        }

        /// <summary>Sets the minimum values for the password length controls</summary>
        private void SetMinimum()
        {
            // With the defaults, 2 + 2 + 2 + 2 = 8 becomes the lowest value either length control
            // accepts, so the chosen length does not fall below what the per-set minima add.
            decimal minTotal = upperMin.Value + lowerMin.Value + numbersMin.Value + specialMin.Value;

            passwordMin.Minimum = minTotal;
            passwordMax.Minimum = minTotal;
        }

        /// <summary>Sets the maximum values for the password length controls</summary>
        private void SetMaximum()
        {
            // With the defaults, 6 + 6 + 6 + 2 = 20. Capping both controls here is what lets the
            // fill loop in generateButton_Click reach the chosen length whenever every set has
            // characters.
            decimal maxTotal = upperMax.Value + lowerMax.Value + numbersMax.Value + specialMax.Value;

            passwordMin.Maximum = maxTotal;
            passwordMax.Maximum = maxTotal;
        }

        /// <summary>Handles the Click event</summary>
        private void generateButton_Click(object sender, EventArgs e)
        {
            // create a random number generator
            SecureRandom random = new SecureRandom();

            // Collects characters grouped by set, in set order; the shuffle at the end removes
            // that grouping.
            var passwordChars = new System.Text.StringBuilder();

            // pick and add the initial min characters; a set whose box was cleared adds none
            for (int i = 0; i < upperMin.Value && upperTextBox.Text.Length > 0; i++)
            {
                // The Length > 0 test in the loop condition keeps this line from running on an
                // empty set, where Next(0) would return 0 and Substring(0, 1) would throw
                // ArgumentOutOfRangeException.
                int index = random.Next(upperTextBox.Text.Length);
                passwordChars.Append(upperTextBox.Text.Substring(index, 1));
            }

            for (int i = 0; i < lowerMin.Value && lowerTextBox.Text.Length > 0; i++)
            {
                int index = random.Next(lowerTextBox.Text.Length);
                passwordChars.Append(lowerTextBox.Text.Substring(index, 1));
            }

            for (int i = 0; i < numbersMin.Value && numbersTextBox.Text.Length > 0; i++)
            {
                int index = random.Next(numbersTextBox.Text.Length);
                passwordChars.Append(numbersTextBox.Text.Substring(index, 1));
            }

            for (int i = 0; i < specialMin.Value && specialTextBox.Text.Length > 0; i++)
            {
                int index = random.Next(specialTextBox.Text.Length);
                passwordChars.Append(specialTextBox.Text.Substring(index, 1));
            }

            // Each limit is how many characters a set may still add beyond its minimum. It stays
            // non-negative while the ValueChanged handlers keep min at or below max, and is 0 for
            // a set whose box was cleared. The length that follows is passwordMin plus a draw
            // from 0 to the span. With 10 and 12, Next(3) gives 0 to 2, so the length is 10, 11
            // or 12 inclusive.
            int localUpperLimit = upperTextBox.Text.Length == 0 ? 0 : (int)(upperMax.Value - upperMin.Value);
            int localLowerLimit = lowerTextBox.Text.Length == 0 ? 0 : (int)(lowerMax.Value - lowerMin.Value);
            int localNumbersLimit = numbersTextBox.Text.Length == 0 ? 0 : (int)(numbersMax.Value - numbersMin.Value);
            int localSpecialLimit = specialTextBox.Text.Length == 0 ? 0 : (int)(specialMax.Value - specialMin.Value);
            
            // calculate how long the password is
            int passwordSize = (int)passwordMin.Value + random.Next((int)(passwordMax.Value - passwordMin.Value) + 1);

            // pick all additional characters until we get to the chosen length
            while (passwordChars.Length < passwordSize && localUpperLimit + localLowerLimit + localNumbersLimit + localSpecialLimit > 0)
            {
                // randomly pick a character type
                int rIndex = random.Next(4);
                // A draw may land on a set whose limit is spent; that pass appends nothing and the
                // loop draws again. SetMaximum caps both length controls at the sum of the per-set
                // maxima, so the target length never exceeds the minima plus the remaining limits;
                // with a cleared set it can, and the loop then ends when every limit is spent, with
                // a shorter password.
                switch (rIndex)
                {
                    case 0:
                        // upper case letters
                        if (localUpperLimit > 0)
                        {
                            // rIndex is reused here for the character index; the next pass draws a
                            // new set index before reading it.
                            rIndex = random.Next(upperTextBox.Text.Length);
                            passwordChars.Append(upperTextBox.Text.Substring(rIndex, 1));
                            // Each appending pass spends one unit of one limit. With the defaults,
                            // the minima give 8 characters and limits of 4, 4, 4 and 0; for a
                            // chosen length of 11, three more characters come from the first three
                            // sets, and special draws append nothing.
                            localUpperLimit--;
                        }
                        break;
                    case 1:
                        // lower case letters
                        if (localLowerLimit > 0)
                        {
                            rIndex = random.Next(lowerTextBox.Text.Length);
                            passwordChars.Append(lowerTextBox.Text.Substring(rIndex, 1));
                            localLowerLimit--;
                        }
                        break;
                    case 2:
                        // numbers
                        if (localNumbersLimit > 0)
                        {
                            rIndex = random.Next(numbersTextBox.Text.Length);
                            passwordChars.Append(numbersTextBox.Text.Substring(rIndex, 1));
                            localNumbersLimit--;
                        }
                        break;
                    case 3:
                        // special characters
                        if (localSpecialLimit > 0)
                        {
                            rIndex = random.Next(specialTextBox.Text.Length);
                            passwordChars.Append(specialTextBox.Text.Substring(rIndex, 1));
                            localSpecialLimit--;
                        }
                        break;
                }
            }


            // randomly order the characters so we don't get predictable groupings
            var mixedPasswordChars = new System.Text.StringBuilder();

            // Each pass picks one of the remaining characters at random and removes it, so with
            // uniform draws every ordering is equally likely. For three collected characters, the
            // first pick is one of 3 positions, the next one of 2, then the last one.
            while (passwordChars.Length > 0)
            {
                int sIndex = random.Next(passwordChars.Length);
                mixedPasswordChars.Append(passwordChars[sIndex]);
                passwordChars.Remove(sIndex, 1);   // otherwise we might get duplicates
            }

            // Replaces whatever was shown, including any value assigned earlier through Password.
            passwordTextBox.Text = mixedPasswordChars.ToString();
        }

        /// <summary>Handles the MouseClick event</summary>
        private void upperTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // The set boxes start read-only with TabStop off, so a click is the way into editing.
            // Focus makes the box active, so its Validated handler runs when focus later leaves
            // it.
            upperTextBox.ReadOnly = false;

            upperTextBox.Focus();
            upperTextBox.SelectAll();
        }

        /// <summary>Handles the Validated event</summary>
        private void upperTextBox_Validated(object sender, EventArgs e)
        {
            // Locks the box again once focus moves on; the edited text stays and is read by the
            // next Generate click.
            upperTextBox.ReadOnly = true;
        }

        /// <summary>Handles the MouseClick event</summary>
        private void lowerTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            lowerTextBox.ReadOnly = false;

            lowerTextBox.Focus();
            lowerTextBox.SelectAll();
        }

        /// <summary>Handles the Validated event</summary>
        private void lowerTextBox_Validated(object sender, EventArgs e)
        {
            lowerTextBox.ReadOnly = true;
        }

        /// <summary>Handles the MouseClick event</summary>
        private void numbersTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            numbersTextBox.ReadOnly = false;

            numbersTextBox.Focus();
            numbersTextBox.SelectAll();
        }

        /// <summary>Handles the Validated event</summary>
        private void numbersTextBox_Validated(object sender, EventArgs e)
        {
            numbersTextBox.ReadOnly = true;
        }

        /// <summary>Handles the MouseClick event</summary>
        private void specialTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            specialTextBox.ReadOnly = false;

            specialTextBox.Focus();
            specialTextBox.SelectAll();
        }

        /// <summary>Handles the Validated event</summary>
        private void specialTextBox_Validated(object sender, EventArgs e)
        {
            specialTextBox.ReadOnly = true;
        }

        /// <summary>Handles the MouseClick event</summary>
        private void passwordTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // The password box stays read-only; a click only selects its whole text, ready for
            // copying.
            passwordTextBox.Focus();
            passwordTextBox.SelectAll();
        }

        #endregion

        /// <summary>Produces uniformly distributed random numbers from a cryptographic source</summary>
        private sealed class SecureRandom
        {
            /// <summary>
            /// Static, so one generator serves every SecureRandom that each Generate click creates.
            /// </summary>
            private static readonly RandomNumberGenerator generator = new RNGCryptoServiceProvider();

            /// <summary>Returns a random number from 0 up to but not including the given value</summary>
            public int Next(int maxValue)
            {
                // Covers 0, 1 and negative values, where 0 is returned. It also keeps the modulus
                // below from dividing by zero.
                if (maxValue <= 1) { return 0; }

                byte[] buffer = new byte[4];
                // limit is the largest multiple of maxValue that fits in a uint, so accepted
                // values fall evenly on each remainder. For maxValue 10, uint.MaxValue 4294967295
                // leaves remainder 5 and limit 4294967290, so the top five values are redrawn.
                uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
                uint value;

                do
                {
                    generator.GetBytes(buffer);
                    // BitConverter follows the machine's byte order, which makes no difference for
                    // uniformly random bytes.
                    value = BitConverter.ToUInt32(buffer, 0);
                }
                while (value >= limit);

                // The result is below maxValue, a positive int, so the cast cannot overflow.
                return (int)(value % (uint)maxValue);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Each of the four set rows has a Min and a Max NumericUpDown and a character TextBox;
        /// passwordMin and passwordMax bound the overall length.
        /// </summary>
        private System.Windows.Forms.NumericUpDown passwordMax;
        private System.Windows.Forms.NumericUpDown passwordMin;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.Label maxLabel;
        private System.Windows.Forms.Label minLabel;
        private System.Windows.Forms.NumericUpDown specialMin;
        private System.Windows.Forms.NumericUpDown numbersMin;
        private System.Windows.Forms.NumericUpDown lowerMin;
        private System.Windows.Forms.NumericUpDown upperMin;
        private System.Windows.Forms.NumericUpDown specialMax;
        private System.Windows.Forms.NumericUpDown numbersMax;
        private System.Windows.Forms.NumericUpDown lowerMax;
        private System.Windows.Forms.NumericUpDown upperMax;
        private System.Windows.Forms.Label specialLabel;
        private System.Windows.Forms.Label numbersLabel;
        private System.Windows.Forms.Label lowerLabel;
        private System.Windows.Forms.Label upperLabel;
        private System.Windows.Forms.TextBox specialTextBox;
        private System.Windows.Forms.TextBox numbersTextBox;
        private System.Windows.Forms.TextBox lowerTextBox;
        private System.Windows.Forms.TextBox upperTextBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button generateButton;

        /// <summary>Dispose of the controls</summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the components container; base.Dispose then disposes
            // the form and its child controls.
            if (disposing)
            {
                if (components != null) { components.Dispose(); }
            }

            base.Dispose(disposing);
        }

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordGeneratorForm));

            passwordMax = new System.Windows.Forms.NumericUpDown();
            passwordMin = new System.Windows.Forms.NumericUpDown();
            optionsGroupBox = new System.Windows.Forms.GroupBox();
            maxLabel = new System.Windows.Forms.Label();
            minLabel = new System.Windows.Forms.Label();
            specialMin = new System.Windows.Forms.NumericUpDown();
            numbersMin = new System.Windows.Forms.NumericUpDown();
            lowerMin = new System.Windows.Forms.NumericUpDown();
            upperMin = new System.Windows.Forms.NumericUpDown();
            specialMax = new System.Windows.Forms.NumericUpDown();
            numbersMax = new System.Windows.Forms.NumericUpDown();
            lowerMax = new System.Windows.Forms.NumericUpDown();
            upperMax = new System.Windows.Forms.NumericUpDown();
            specialLabel = new System.Windows.Forms.Label();
            numbersLabel = new System.Windows.Forms.Label();
            lowerLabel = new System.Windows.Forms.Label();
            upperLabel = new System.Windows.Forms.Label();
            specialTextBox = new System.Windows.Forms.TextBox();
            numbersTextBox = new System.Windows.Forms.TextBox();
            lowerTextBox = new System.Windows.Forms.TextBox();
            upperTextBox = new System.Windows.Forms.TextBox();
            passwordTextBox = new System.Windows.Forms.TextBox();
            passwordLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            generateButton = new System.Windows.Forms.Button();

            ((System.ComponentModel.ISupportInitialize)(this.passwordMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordMin)).BeginInit();
            this.optionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.specialMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numbersMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upperMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specialMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numbersMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upperMax)).BeginInit();
            this.SuspendLayout();
            // 
            // passwordMax
            // 
            this.passwordMax.Location = new System.Drawing.Point(181, 164);
            this.passwordMax.Name = "passwordMax";
            this.passwordMax.Size = new System.Drawing.Size(39, 20);
            this.passwordMax.TabIndex = 21;
            this.passwordMax.ValueChanged += new System.EventHandler(this.passwordMax_ValueChanged);
            // 
            // passwordMin
            // 
            this.passwordMin.Location = new System.Drawing.Point(136, 164);
            this.passwordMin.Name = "passwordMin";
            this.passwordMin.Size = new System.Drawing.Size(39, 20);
            this.passwordMin.TabIndex = 20;
            this.passwordMin.ValueChanged += new System.EventHandler(this.passwordMin_ValueChanged);
            // 
            // optionsGroupBox
            // 
            this.optionsGroupBox.Controls.Add(this.maxLabel);
            this.optionsGroupBox.Controls.Add(this.minLabel);
            this.optionsGroupBox.Controls.Add(this.specialMin);
            this.optionsGroupBox.Controls.Add(this.numbersMin);
            this.optionsGroupBox.Controls.Add(this.lowerMin);
            this.optionsGroupBox.Controls.Add(this.upperMin);
            this.optionsGroupBox.Controls.Add(this.specialMax);
            this.optionsGroupBox.Controls.Add(this.numbersMax);
            this.optionsGroupBox.Controls.Add(this.lowerMax);
            this.optionsGroupBox.Controls.Add(this.upperMax);
            this.optionsGroupBox.Controls.Add(this.specialLabel);
            this.optionsGroupBox.Controls.Add(this.numbersLabel);
            this.optionsGroupBox.Controls.Add(this.lowerLabel);
            this.optionsGroupBox.Controls.Add(this.upperLabel);
            this.optionsGroupBox.Controls.Add(this.specialTextBox);
            this.optionsGroupBox.Controls.Add(this.numbersTextBox);
            this.optionsGroupBox.Controls.Add(this.lowerTextBox);
            this.optionsGroupBox.Controls.Add(this.upperTextBox);
            this.optionsGroupBox.Location = new System.Drawing.Point(13, 13);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(432, 144);
            this.optionsGroupBox.TabIndex = 0;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Options";
            // 
            // maxLabel
            // 
            this.maxLabel.AutoSize = true;
            this.maxLabel.Location = new System.Drawing.Point(165, 15);
            this.maxLabel.Name = "maxLabel";
            this.maxLabel.Size = new System.Drawing.Size(30, 13);
            this.maxLabel.TabIndex = 2;
            this.maxLabel.Text = "Max.";
            // 
            // minLabel
            // 
            this.minLabel.AutoSize = true;
            this.minLabel.Location = new System.Drawing.Point(120, 15);
            this.minLabel.Name = "minLabel";
            this.minLabel.Size = new System.Drawing.Size(27, 13);
            this.minLabel.TabIndex = 1;
            this.minLabel.Text = "Min.";
            // 
            // specialMin
            // 
            this.specialMin.Location = new System.Drawing.Point(123, 109);
            this.specialMin.Name = "specialMin";
            this.specialMin.Size = new System.Drawing.Size(39, 20);
            this.specialMin.TabIndex = 16;
            this.specialMin.ValueChanged += new System.EventHandler(this.specialMin_ValueChanged);
            // 
            // numbersMin
            // 
            this.numbersMin.Location = new System.Drawing.Point(123, 83);
            this.numbersMin.Name = "numbersMin";
            this.numbersMin.Size = new System.Drawing.Size(39, 20);
            this.numbersMin.TabIndex = 12;
            this.numbersMin.ValueChanged += new System.EventHandler(this.numbersMin_ValueChanged);
            // 
            // lowerMin
            // 
            this.lowerMin.Location = new System.Drawing.Point(123, 57);
            this.lowerMin.Name = "lowerMin";
            this.lowerMin.Size = new System.Drawing.Size(39, 20);
            this.lowerMin.TabIndex = 8;
            this.lowerMin.ValueChanged += new System.EventHandler(this.lowerMin_ValueChanged);
            // 
            // upperMin
            // 
            this.upperMin.Location = new System.Drawing.Point(123, 31);
            this.upperMin.Name = "upperMin";
            this.upperMin.Size = new System.Drawing.Size(39, 20);
            this.upperMin.TabIndex = 4;
            this.upperMin.ValueChanged += new System.EventHandler(this.upperMin_ValueChanged);
            // 
            // specialMax
            // 
            this.specialMax.Location = new System.Drawing.Point(168, 109);
            this.specialMax.Name = "specialMax";
            this.specialMax.Size = new System.Drawing.Size(39, 20);
            this.specialMax.TabIndex = 17;
            this.specialMax.ValueChanged += new System.EventHandler(this.specialMax_ValueChanged);
            // 
            // numbersMax
            // 
            this.numbersMax.Location = new System.Drawing.Point(168, 83);
            this.numbersMax.Name = "numbersMax";
            this.numbersMax.Size = new System.Drawing.Size(39, 20);
            this.numbersMax.TabIndex = 13;
            this.numbersMax.ValueChanged += new System.EventHandler(this.numbersMax_ValueChanged);
            // 
            // lowerMax
            // 
            this.lowerMax.Location = new System.Drawing.Point(168, 57);
            this.lowerMax.Name = "lowerMax";
            this.lowerMax.Size = new System.Drawing.Size(39, 20);
            this.lowerMax.TabIndex = 9;
            this.lowerMax.ValueChanged += new System.EventHandler(this.lowerMax_ValueChanged);
            // 
            // upperMax
            // 
            this.upperMax.Location = new System.Drawing.Point(168, 31);
            this.upperMax.Name = "upperMax";
            this.upperMax.Size = new System.Drawing.Size(39, 20);
            this.upperMax.TabIndex = 5;
            this.upperMax.ValueChanged += new System.EventHandler(this.upperMax_ValueChanged);
            // 
            // specialLabel
            // 
            this.specialLabel.AutoSize = true;
            this.specialLabel.Location = new System.Drawing.Point(6, 113);
            this.specialLabel.Name = "specialLabel";
            this.specialLabel.Size = new System.Drawing.Size(99, 13);
            this.specialLabel.TabIndex = 15;
            this.specialLabel.Text = "Special Characters:";
            // 
            // numbersLabel
            // 
            this.numbersLabel.AutoSize = true;
            this.numbersLabel.Location = new System.Drawing.Point(6, 86);
            this.numbersLabel.Name = "numbersLabel";
            this.numbersLabel.Size = new System.Drawing.Size(52, 13);
            this.numbersLabel.TabIndex = 11;
            this.numbersLabel.Text = "Numbers:";
            // 
            // lowerLabel
            // 
            this.lowerLabel.AutoSize = true;
            this.lowerLabel.Location = new System.Drawing.Point(6, 61);
            this.lowerLabel.Name = "lowerLabel";
            this.lowerLabel.Size = new System.Drawing.Size(101, 13);
            this.lowerLabel.TabIndex = 7;
            this.lowerLabel.Text = "Lower Case Letters:";
            // 
            // upperLabel
            // 
            this.upperLabel.AutoSize = true;
            this.upperLabel.Location = new System.Drawing.Point(6, 34);
            this.upperLabel.Name = "upperLabel";
            this.upperLabel.Size = new System.Drawing.Size(101, 13);
            this.upperLabel.TabIndex = 3;
            this.upperLabel.Text = "Upper Case Letters:";
            // 
            // specialTextBox
            // 
            this.specialTextBox.Location = new System.Drawing.Point(213, 109);
            this.specialTextBox.Name = "specialTextBox";
            this.specialTextBox.ReadOnly = true;
            this.specialTextBox.Size = new System.Drawing.Size(203, 20);
            this.specialTextBox.TabIndex = 18;
            this.specialTextBox.TabStop = false;
            this.specialTextBox.Validated += new System.EventHandler(this.specialTextBox_Validated);
            this.specialTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.specialTextBox_MouseClick);
            // 
            // numbersTextBox
            // 
            this.numbersTextBox.Location = new System.Drawing.Point(213, 83);
            this.numbersTextBox.Name = "numbersTextBox";
            this.numbersTextBox.ReadOnly = true;
            this.numbersTextBox.Size = new System.Drawing.Size(203, 20);
            this.numbersTextBox.TabIndex = 14;
            this.numbersTextBox.TabStop = false;
            this.numbersTextBox.Validated += new System.EventHandler(this.numbersTextBox_Validated);
            this.numbersTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numbersTextBox_MouseClick);
            // 
            // lowerTextBox
            // 
            this.lowerTextBox.Location = new System.Drawing.Point(213, 57);
            this.lowerTextBox.Name = "lowerTextBox";
            this.lowerTextBox.ReadOnly = true;
            this.lowerTextBox.Size = new System.Drawing.Size(203, 20);
            this.lowerTextBox.TabIndex = 10;
            this.lowerTextBox.TabStop = false;
            this.lowerTextBox.Validated += new System.EventHandler(this.lowerTextBox_Validated);
            this.lowerTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lowerTextBox_MouseClick);
            // 
            // upperTextBox
            // 
            this.upperTextBox.Location = new System.Drawing.Point(213, 31);
            this.upperTextBox.Name = "upperTextBox";
            this.upperTextBox.ReadOnly = true;
            this.upperTextBox.Size = new System.Drawing.Size(203, 20);
            this.upperTextBox.TabIndex = 6;
            this.upperTextBox.TabStop = false;
            this.upperTextBox.Validated += new System.EventHandler(this.upperTextBox_Validated);
            this.upperTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.upperTextBox_MouseClick);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passwordTextBox.Location = new System.Drawing.Point(226, 163);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.ReadOnly = true;
            this.passwordTextBox.Size = new System.Drawing.Size(203, 21);
            this.passwordTextBox.TabIndex = 22;
            this.passwordTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.passwordTextBox_MouseClick);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(19, 166);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 19;
            this.passwordLabel.Text = "Password:";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(353, 190);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(76, 23);
            this.cancelButton.TabIndex = 24;
            this.cancelButton.Text = "Close";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(271, 189);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(76, 23);
            this.okButton.TabIndex = 23;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // generateButton
            // 
            this.generateButton.Location = new System.Drawing.Point(136, 190);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(84, 23);
            this.generateButton.TabIndex = 23;
            this.generateButton.Text = "Generate";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // PasswordGenerationForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(459, 224);
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.passwordMin);
            this.Controls.Add(this.passwordMax);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordGenerationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Generate Password";
            this.Load += new System.EventHandler(this.PasswordGenerationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.passwordMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordMin)).EndInit();
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.specialMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numbersMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upperMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specialMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numbersMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upperMax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        #endregion
    }
}
