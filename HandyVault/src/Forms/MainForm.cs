/*
 * Hosts the application window and hands nearly all work to a VaultManager. The constructor wires
 * the manager to the tree view, image list, fonts and three events, and menu clicks call its
 * commands. The event handlers update the menus, remember the opened file and swap the right-hand
 * view. Window bounds, splitter distances, fonts and the last file come from Settings at start and
 * are written back when the form closes, after every open file's client has been closed. Closing
 * stops early if the manager's ClearContext returns false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HandyVault.Controls;

namespace HandyVault.Forms
{
    /// <summary>The main window: the tree of open files on the left, the selected entity's view on
    /// the right, and the menus that run the manager's commands</summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Read at construction and saved only in FormClosing; the handlers change it in between,
        /// e.g. LastFile and HorizontalSplitterDistance.
        /// </summary>
        private readonly Settings settings = new Settings();
        private readonly VaultManager manager = new VaultManager();
        /// <summary>
        /// The control now in the right panel, or null; it is disposed when replaced.
        /// </summary>
        private Control currentView;

        /// <summary>Initializes a new instance of this form</summary>
        public MainForm()
        {
            InitializeComponent();

            // one blank placeholder image for each icon key that the entity types name
            foreach (string key in new string[] { "Folder", "FolderOpen", "Item" })
            {
                imageList.Images.Add(key, new Bitmap(16, 16));
            }

            // restore the window as it was left
            Location = settings.FormLocation;
            // The form's StartPosition is Manual, so this restored Location is kept when the form
            // is shown.
            Size = settings.FormSize;
            splitContainer.SplitterDistance = settings.VerticalSplitterDistance;

            manager.Owner = this;
            manager.ImageList = imageList;
            manager.TreeView = treeView;
            manager.TreeViewFont = settings.TreeViewFont;
            manager.ListViewFont = settings.ListViewFont;
            manager.GridViewFont = settings.GridViewFont;
            manager.TextViewFont = settings.TextViewFont;
            // Handlers and all the manager's properties are set before Initialize and UpdateFonts
            // run.
            manager.ContextChanged += new EventHandler(manager_ContextChanged);
            manager.FileOpened += new EventHandler<FileOpenedEventArgs>(manager_FileOpened);
            manager.ViewChanged += new VaultViewEventHandler(manager_ViewChanged);
            manager.Initialize();
            manager.UpdateFonts();
        }

        /// <summary>Handles the Shown event</summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // offer the last file again; its password is asked for
            if (!string.IsNullOrEmpty(settings.LastFile) && File.Exists(settings.LastFile))
            {
                manager.OpenFile(settings.LastFile);
            }
        }

        /// <summary>Handles the FormClosing event</summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // keep the current view's edits; a view that refuses cancels the close
            if (!manager.ClearContext())
            {
                e.Cancel = true;
                return;
            }

            // Only top-level nodes are visited; each is cast to VaultEntityNode, so another node
            // type at that level would throw here.
            foreach (VaultEntityNode node in treeView.Nodes)
            {
                node.Client.Close();
            }

            // Bounds are stored only in the Normal state, so a maximized or minimized window does
            // not overwrite the size used on the next start.
            if (WindowState == FormWindowState.Normal)
            {
                settings.FormLocation = Location;
                settings.FormSize = Size;
            }
            settings.VerticalSplitterDistance = splitContainer.SplitterDistance;
            settings.TreeViewFont = manager.TreeViewFont;
            settings.ListViewFont = manager.ListViewFont;
            settings.GridViewFont = manager.GridViewFont;
            settings.TextViewFont = manager.TextViewFont;
            settings.Save();
        }

        /// <summary>Keeps the menus' enabled state in step with the selection</summary>
        private void manager_ContextChanged(object sender, EventArgs e)
        {
            bool fileSelected = (manager.SelectedFileNode != null);
            closeMenuItem.Enabled = fileSelected;
            changePasswordMenuItem.Enabled = fileSelected;
            // File commands follow the manager's SelectedFileNode, while View checks the tree's
            // own selected node.
            viewMenuItem.Enabled = (treeView.SelectedNode is VaultEntityNode);
        }

        /// <summary>Remembers the file that has just been opened</summary>
        private void manager_FileOpened(object sender, FileOpenedEventArgs e)
        {
            // Taken from the opened client, so this is the file Shown offers on the next start.
            settings.LastFile = e.Client.FileName;
        }

        /// <summary>Shows the new view on the right in place of the one before</summary>
        private void manager_ViewChanged(object sender, VaultViewEventArgs e)
        {
            if (currentView != null)
            {
                VaultEntityView comboView = currentView as VaultEntityView;
                if (comboView != null)
                {
                    // The outgoing combo view's splitter is saved before it is disposed, and the
                    // same value is given to the next combo view, so the split carries from view
                    // to view and into Settings.
                    settings.HorizontalSplitterDistance = comboView.SplitterDistance;
                }
                splitContainer.Panel2.Controls.Remove(currentView);
                currentView.Dispose();
            }

            // A view that is not a Control gives null here, leaving the right panel empty.
            currentView = e.View as Control;

            if (currentView != null)
            {
                currentView.Dock = DockStyle.Fill;
                splitContainer.Panel2.Controls.Add(currentView);
                VaultEntityView comboView = currentView as VaultEntityView;
                if (comboView != null)
                {
                    comboView.SplitterDistance = settings.HorizontalSplitterDistance;
                }
            }
        }

        #region Menu Event Methods

        private void newMenuItem_Click(object sender, EventArgs e)
        {
            manager.NewFile();
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            manager.OpenFile();
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            manager.CloseFile();
        }

        private void changePasswordMenuItem_Click(object sender, EventArgs e)
        {
            manager.ChangePassword();
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void undoMenuItem_Click(object sender, EventArgs e)
        {
            manager.Undo();
        }

        private void redoMenuItem_Click(object sender, EventArgs e)
        {
            manager.Redo();
        }

        private void cutMenuItem_Click(object sender, EventArgs e)
        {
            manager.Cut();
        }

        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            manager.Copy();
        }

        private void pasteMenuItem_Click(object sender, EventArgs e)
        {
            manager.Paste();
        }

        private void selectAllMenuItem_Click(object sender, EventArgs e)
        {
            manager.SelectAll();
        }

        /// <summary>The menu text is the name of the view</summary>
        private void viewMenuItem_Click(object sender, EventArgs e)
        {
            // The texts are List, Grid, Text and Combo, set in InitializeComponent; renaming an
            // item changes the name SetView receives.
            manager.SetView(((ToolStripMenuItem)sender).Text);
        }

        /// <summary>Puts the generated password on the clipboard, to paste into a field</summary>
        private void generatePasswordMenuItem_Click(object sender, EventArgs e)
        {
            using (PasswordGeneratorForm form = new PasswordGeneratorForm())
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // The password reaches the clipboard only when the dialog ends with OK; Cancel
                    // leaves the clipboard untouched.
                    Clipboard.SetText(form.Password);
                }
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changePasswordMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer;
        private HandyVault.Controls.VaultTreeView treeView;
        private System.Windows.Forms.ImageList imageList;

        /// <summary>Makes a menu item that runs the handler when clicked</summary>
        private static ToolStripMenuItem MenuItem(string text, EventHandler click)
        {
            // The four View items share one click handler through this helper, which is why that
            // handler reads the sender's text.
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Click += click;
            return item;
        }

        /// <summary>Initialize the form's controls</summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.newMenuItem = MenuItem("&New...", this.newMenuItem_Click);
            this.openMenuItem = MenuItem("&Open...", this.openMenuItem_Click);
            this.closeMenuItem = MenuItem("&Close", this.closeMenuItem_Click);
            this.changePasswordMenuItem = MenuItem("Change &Password...", this.changePasswordMenuItem_Click);
            this.exitMenuItem = MenuItem("E&xit", this.exitMenuItem_Click);
            this.fileMenuItem = new System.Windows.Forms.ToolStripMenuItem("&File");
            this.editMenuItem = new System.Windows.Forms.ToolStripMenuItem("&Edit");
            this.viewMenuItem = new System.Windows.Forms.ToolStripMenuItem("&View");
            this.toolsMenuItem = new System.Windows.Forms.ToolStripMenuItem("&Tools");
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treeView = new HandyVault.Controls.VaultTreeView();
            this.imageList = new System.Windows.Forms.ImageList();
            this.menuStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.newMenuItem,
                this.openMenuItem,
                this.closeMenuItem,
                new System.Windows.Forms.ToolStripSeparator(),
                this.changePasswordMenuItem,
                new System.Windows.Forms.ToolStripSeparator(),
                this.exitMenuItem});
            this.editMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                MenuItem("&Undo", this.undoMenuItem_Click),
                MenuItem("&Redo", this.redoMenuItem_Click),
                new System.Windows.Forms.ToolStripSeparator(),
                MenuItem("Cu&t", this.cutMenuItem_Click),
                MenuItem("&Copy", this.copyMenuItem_Click),
                MenuItem("&Paste", this.pasteMenuItem_Click),
                new System.Windows.Forms.ToolStripSeparator(),
                MenuItem("Select &All", this.selectAllMenuItem_Click)});
            this.viewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                MenuItem("List", this.viewMenuItem_Click),
                MenuItem("Grid", this.viewMenuItem_Click),
                MenuItem("Text", this.viewMenuItem_Click),
                MenuItem("Combo", this.viewMenuItem_Click)});
            this.toolsMenuItem.DropDownItems.Add(MenuItem("&Generate Password...", this.generatePasswordMenuItem_Click));
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.fileMenuItem,
                this.editMenuItem,
                this.viewMenuItem,
                this.toolsMenuItem});
            this.menuStrip.Name = "menuStrip";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.treeView);
            this.splitContainer.TabIndex = 1;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.ImageList = this.imageList;
            this.treeView.Name = "treeView";
            this.treeView.TabIndex = 0;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 440);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "HandyVault";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
