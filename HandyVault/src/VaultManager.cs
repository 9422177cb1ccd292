/*
 * Connects a tree of open vault database files with the entity view shown beside it, and turns
 * menu commands into VaultClient calls. Each file node carries its own VaultClient, and commands
 * reach it through the node passed in or through the current selection (GetSelectedClient,
 * SelectedFileNode). Most public commands catch exceptions and show them in an error box owned by
 * the form. Selecting a node goes through SetContext, which records currentEntity and builds a
 * view through SetView. Before a view is replaced or cleared, the current view is asked to
 * UpdateContext, and it can stop the change. The import and export methods move folders, CSV and
 * text files between disk and entities, and one shared browser window fills page inputs from
 * mapped attributes.
 */
namespace HandyVault
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using RenteTo.Common;
    using HandyVault.Controls;
    using HandyVault.Data;
    using HandyVault.Forms;
    using HandyVault.Services;
    using mshtml;
    using SHDocVw;

    /// <summary>
    /// TreeView must be set before Initialize, because Initialize links the tree back to this
    /// manager and then runs CloseFile to bring the UI to its empty state; owner must be set before
    /// any command that shows a dialog or changes the cursor.
    /// </summary>
    public class VaultManager
    {
        /// <summary>
        /// Parent of every dialog and message box. Commands that may take a while set its Cursor to
        /// the wait cursor and restore the default in a finally block.
        /// </summary>
        private Form owner;
        private ImageList imageList;
        /// <summary>
        /// The selection in this tree decides which client and entity many commands act on, through
        /// SelectedFileNode, GetSelectedClient and SelectEntity.
        /// </summary>
        private VaultTreeView treeView;
        /// <summary>
        /// The view shown for currentEntity, or null when none is shown. ClearContext and SetView
        /// ask it to UpdateContext before replacing it, and a false answer cancels the change.
        /// </summary>
        private IEntityView currentView;
        /// <summary>
        /// Set by SetContext and cleared by ClearContext. SetView, the text-view NewEntity and the
        /// browser fill-in all read it.
        /// </summary>
        private VaultEntity currentEntity;
        /// <summary>
        /// Only the tree font is applied in this class, by UpdateFonts. The list, grid and text
        /// fonts are only stored and exposed through their properties here.
        /// </summary>
        private Font treeViewFont;
        private Font listViewFont;
        private Font gridViewFont;
        private Font textViewFont;
        /// <summary>
        /// Names of the named input elements on the last page the browser finished loading.
        /// SetContext resets it to null.
        /// </summary>
        private string[] fields;

        public Form Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        public VaultTreeView TreeView
        {
            get { return treeView; }
            set { treeView = value; }
        }

        public Font TreeViewFont
        {
            get { return treeViewFont; }
            set { treeViewFont = value; }
        }

        public Font ListViewFont
        {
            get { return listViewFont; }
            set { listViewFont = value; }
        }

        public Font GridViewFont
        {
            get { return gridViewFont; }
            set { gridViewFont = value; }
        }

        public Font TextViewFont
        {
            get { return textViewFont; }
            set { textViewFont = value; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its elements changes the list
        /// this manager holds.
        /// </summary>
        public string[] Fields { get { return fields; } }

        /// <summary>
        /// A public delegate field rather than an event, so null means no subscribers. SetContext
        /// raises it after changing currentEntity, and CloseFile raises it when no file node
        /// remains selected.
        /// </summary>
        public EventHandler ContextChanged;

        /// <summary>
        /// Raised by OpenFile(VaultClient) only after the new file node has been added, selected
        /// and expanded without an exception.
        /// </summary>
        public EventHandler<FileOpenedEventArgs> FileOpened;

        /// <summary>
        /// Walks up from the selected node through its parents until it finds a VaultFileNode. For
        /// an item inside a folder inside a file, that takes two steps up. Returns null when
        /// nothing is selected or no ancestor is a file node.
        /// </summary>
        public VaultFileNode SelectedFileNode
        {
            get
            {
                var node = treeView.SelectedNode;

                var filenode = node as VaultFileNode;

                while (filenode == null && node != null)
                {
                    node = node.Parent;

                    filenode = node as VaultFileNode;
                }

                return filenode;
            }
        }

        /// <summary>
        /// Safe to call from a worker thread: when InvokeRequired is true, it calls itself again on
        /// the tree's UI thread through Invoke and returns that result.
        /// </summary>
        public VaultClient GetSelectedClient()
        {
            if (treeView.InvokeRequired)
            {
                return (VaultClient)treeView.Invoke(new Func<VaultClient>(this.GetSelectedClient));
            }
            else
            {
                // Only a selection that is a VaultEntityNode gives a client; any other node, or no
                // selection, gives null. Callers turn that null into a "No data source selected."
                // error.
                var node = treeView.SelectedNode as VaultEntityNode;

                if (node != null)
                {
                    return node.Client;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Initialize the UI handler
        /// </summary>
        public void Initialize()
        {
            // The manager link is set first. With nothing selected, CloseFile then only clears the
            // view state, raises ViewChanged and, because no file node is selected, raises
            // ContextChanged.
            treeView.Manager = this;

            // close file by default (initialize UI)
            CloseFile();
        }

        /// <summary>
        /// Add child nodes for an entity node.
        /// </summary>
        public void AddChildNodes(VaultEntityNode node)
        {
            // Adds one child node for each entity that GetEntities returns for this node's entity.
            // If enumeration fails partway, the error is shown and the children already added stay
            // in the tree.
            try
            {
                foreach (var entity in node.Client.GetEntities(node.Entity))
                {
                    var childNode = new VaultEntityNode(this, node.Client, entity);
                    node.AddNode(childNode);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clear the current view and make sure the user has a chance to save any changes first.
        /// </summary>
        public bool ClearContext()
        {
            // If the current view's UpdateContext returns false, currentEntity and currentView
            // stay as they are and false is returned, so callers such as CloseFile stop.
            if (currentView != null && !currentView.UpdateContext())
            {
                return false;
            }

            currentEntity = null;

            currentView = null;

            // Raised with a null view, because currentView was just cleared.
            if (this.ViewChanged != null)
            {
                this.ViewChanged(this, new VaultViewEventArgs(this.currentView));
            }

            return true;
        }

        /// <summary>
        /// Close the currently selected file.
        /// </summary>
        public bool CloseFile()
        {
            try
            {
                // The view gets its chance to update before anything is closed. A refusal returns
                // false and leaves the file open.
                if (this.ClearContext())
                {
                    // Closes the file that contains the selected node, not a node passed in, so a
                    // selected item deep in a file closes the whole file.
                    var fileNode = this.SelectedFileNode;

                    if (fileNode != null)
                    {
                        // The client is closed before the node is removed. If Close throws, the
                        // node stays in the tree, the error is shown and false is returned.
                        fileNode.Client.Close();
                        fileNode.Remove();

                        // Mono's tree keeps a removed descendant selected, where Windows' selects
                        // a node still in the tree.
                        if (fileNode.IsAncestorOf(this.treeView.SelectedNode))
                        {
                            // Falls back to the first remaining root node, or to no selection when
                            // no file is left open.
                            this.treeView.SelectedNode = this.treeView.Nodes.Count > 0 ? this.treeView.Nodes[0] : null;
                        }
                    }

                    // Raised when the tree no longer has a file node selected, for example after
                    // the last file is closed or when Initialize runs on an empty tree.
                    if (this.SelectedFileNode == null
                        && this.ContextChanged != null)
                    {
                        this.ContextChanged(this, EventArgs.Empty);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(this.owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Create a new database file.
        /// </summary>
        public void CreateFile(string filename)
        {
            try
            {
                // Only the new and confirm fields are shown, because a brand-new file has no old
                // password.
                var form = new PasswordForm();

                form.ShowOldPassword = false;
                form.ShowNewPassword = true;
                form.ShowConfirmPassword = true;
                form.FileName = filename;

                if (form.ShowDialog(this.owner) == DialogResult.OK)
                {
                    // Any existing file is deleted only once the password is given, so a cancelled
                    // password keeps it; File > New's save dialog has already asked the user to
                    // confirm overwriting it.
                    File.Delete(filename);

                    // open database file
                    var client = new VaultClient();
                    // The client creates the file with the new password. OpenFile(VaultClient)
                    // then adds its node as a root node and selects it.
                    client.Create(filename, form.NewPassword);

                    // open new file
                    this.OpenFile(client);

                    // edit root node
                    if (this.treeView.Nodes.Count > 0)
                    {
                        // Right after OpenFile the selection is the new file's node. If that node
                        // is a VaultEntityNode, its label edit starts so the user can name the
                        // root.
                        var node = this.treeView.SelectedNode as VaultEntityNode;

                        if (node != null && this.owner.ContainsFocus)
                        {
                            node.BeginEdit();
                        }
                        else if (node != null)
                        {
                            // under Mono the window takes the focus back only after the dialog has
                            // closed, and that ends an edit begun before; so it begins once the tree
                            // has the focus
                            EventHandler edit = null;
                            // The handler removes itself on the first GotFocus, so the edit starts
                            // only once. BeginInvoke delays BeginEdit until the focus change being
                            // handled has finished.
                            edit = delegate { this.treeView.GotFocus -= edit; this.owner.BeginInvoke(new MethodInvoker(node.BeginEdit)); };
                            this.treeView.GotFocus += edit;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(this.owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Change the password for the database.
        /// </summary>
        public void ChangePassword()
        {
            try
            {
                // The password change applies to the file of the selected node. With no usable
                // selection, the exception below is caught and shown like any other error.
                var client = this.GetSelectedClient();

                if (client == null)
                {
                    throw new InvalidOperationException("No data source selected.");
                }

                var form = new PasswordForm();

                form.ShowOldPassword = true;
                form.ShowNewPassword = true;
                form.ShowConfirmPassword = true;
                form.FileName = client.FileName;

                if (form.ShowDialog(this.owner) == DialogResult.OK)
                {
                    // The old password goes to the client together with the new one. The form
                    // shows all three fields here, unlike CreateFile and OpenFile.
                    client.ChangePassword(form.OldPassword, form.NewPassword);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(this.owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Delete an entity or entity folder.
        /// </summary>
        public void DeleteEntity(VaultEntityNode node)
        {
            try 
            {
                // make sure the user wants to delete
                if (MessageBox.Show(owner, "Are you sure you wish to delete this folder?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The finally block restores the default cursor on every path, including a No
                    // answer where it was never changed.
                    owner.Cursor = Cursors.WaitCursor;

                    // clear context, if this node or one of its descendants is selected
                    var selectedNode = treeView.SelectedNode as VaultEntityNode;

                    // The context is cleared before the database delete when the selected node is
                    // this node or lies below it. That lets the view showing the entity, or a
                    // descendant, update first.
                    if (selectedNode != null && node.IsAncestorOf(selectedNode))
                    {
                        ClearContext();
                    }

                    // delete selected node
                    node.Client.DeleteEntity(node.Entity);

                    // select the parent, as Mono's tree keeps a removed descendant selected
                    if (node.IsAncestorOf(treeView.SelectedNode))
                    {
                        // The database delete runs before this point. If it throws, the node is
                        // neither reselected nor removed, so the tree still shows it.
                        treeView.SelectedNode = node.Parent;
                    }

                    // remove node from treeview
                    node.Remove();
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Edit input maps for the selected folder.
        /// </summary>
        public void EditInputMaps(VaultEntityNode node)
        {
            try
            {
                // display input maps form
                var form = new InputMappingForm();
                // The dialog is modal. It gets the manager and node.Entity and does its own work
                // on them, and this method returns once the dialog closes.
                form.Manager = this;
                form.Entity = node.Entity;
                form.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Export a folder to an XML file.
        /// </summary>
        public void ExportXmlFile(VaultEntityNode node)
        {
            try
            {
                var form = new SaveFileDialog();

                form.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";

                // enter filename
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    owner.Cursor = Cursors.WaitCursor;
                    // The whole export of the folder entity is done by the client into the chosen
                    // file. The cursor returns to normal in finally, even when the export fails.
                    node.Client.ExportXml(node.Entity, form.FileName);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Export a folder to a CSV file.
        /// </summary>
        public void ExportCsvFile(VaultEntityNode node)
        {
            try
            {
                var form = new SaveFileDialog();

                form.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";

                // enter filename
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    owner.Cursor = Cursors.WaitCursor;
                    // The private overload below writes the file. Any exception it throws is shown
                    // by this method's catch.
                    this.ExportCsvFile(node, form.FileName);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Writes a header row of "Name" followed by the folder's attribute names, then one row for
        /// each direct child whose TypeName is not "folder" in any letter case. Values come in
        /// header order. Example: with fields User and Pass, and an item Mail with only User=a, if
        /// the indexer gives null for Pass the row is "Mail,a,". StreamWriter(string) replaces any
        /// existing file and writes UTF-8.
        /// </summary>
        private void ExportCsvFile(VaultEntityNode node, string filename)
        {
            var entity = node.Entity;

            using (var stream = new StreamWriter(filename))
            {
                // write field headings
                var fields = node.Client.GetAttributeNames(entity);
                stream.Write("Name");

                foreach (var field in fields)
                {
                    stream.Write(',');
                    stream.Write(Quoted(field));
                }

                stream.WriteLine();

                // write item rows
                foreach (var item in node.Client.GetEntities(entity))
                {
                    // Nested folders are skipped, and so are their contents, because only the
                    // direct children returned by GetEntities are written.
                    if (item.TypeName.ToLower() != "folder")
                    {
                        // write name
                        stream.Write(Quoted(item.Name));

                        // write attributes
                        var attributes = node.Client.GetAttributes(item, AttributeType.Instance);

                        foreach (var name in fields)
                        {
                            var value = attributes[name];
                            stream.Write(',');
                            stream.Write(Quoted(value));
                        }

                        stream.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Null becomes an empty cell. A value that contains a quote, comma or line break is wrapped
        /// in quotes and its quotes are doubled; for example, a"b,c becomes "a""b,c".
        /// </summary>
        private string Quoted(string value)
        {
            if (value == null) { return string.Empty; }

            // A value without a quote, comma, CR or LF is written unchanged, so leading and
            // trailing spaces pass through as they are.
            if (value.Contains("\"") || value.Contains(",") || value.Contains("\r") || value.Contains("\n"))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            else
                return value;
        }

        /// <summary>
        /// Each row that has fields becomes an "Item" child of entity. It takes its name from the
        /// "Name" column and stores the other columns as instance attributes keyed by column
        /// heading.
        /// </summary>
        private void ImportCsvFile(VaultClient client, VaultEntity entity, string filename)
        {
            using (DelimitedDataReader reader = new DelimitedDataReader(filename))
            {
                var rowIndex = 0;

                while (reader.Read())
                {
                    // Counts every row that Read returns, including empty ones. A blank name in
                    // the third row read therefore becomes "Row 3".
                    rowIndex++;

                    if (reader.FieldCount > 0)
                    {
                        // get item name
                        string name = null;

                        // When nameIndex is negative, the first column supplies the name. Because
                        // no index then equals nameIndex, that first column is also stored as an
                        // attribute.
                        var nameIndex = reader.GetOrdinal("Name");

                        if (nameIndex >= 0)
                        {
                            name = reader.GetString(nameIndex);
                        }
                        else
                        {
                            name = reader.GetString(0);
                        }

                        if (string.IsNullOrEmpty(name))
                        {
                            name = "Row " + rowIndex;
                        }

                        // get attribute values
                        var attributes = new System.Collections.Specialized.NameValueCollection();

                        for (int index = 0; index < reader.FieldCount; index++)
                        {
                            if (index != nameIndex)
                            {
                                // With a repeated heading, NameValueCollection.Add keeps both
                                // values under one key, and its indexer returns them joined with a
                                // comma.
                                attributes.Add(reader.GetName(index), reader.GetString(index));
                            }
                        }

                        // create new item
                        var newEntity = client.CreateEntity(entity, "Item", name, false);
                        // The attributes are written in a second call after the entity exists. A
                        // failure here ends the file's import, and the items already created stay
                        // in the database.
                        client.UpdateAttributes(newEntity, AttributeType.Instance, attributes);
                    }
                }
            }
        }

        /// <summary>
        /// Each selected file becomes its own folder, named after the file without its extension.
        /// The target node is expanded before each import, as MoveEntity does, so its children are
        /// loaded before the new folder node is added.
        /// </summary>
        public void ImportCsvFile(VaultEntityNode node)
        {
            try
            {
                var form = new OpenFileDialog();

                form.Filter = "CSV Files (*.csv))|*.csv|All Files (*.*)|*.*";
                form.Multiselect = true;

                // choose file to import
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    owner.Cursor = Cursors.WaitCursor;

                    foreach (var filename in form.FileNames)
                    {
                        node.Expand();
                        // Errors in one file are caught inside the private overload, so the
                        // remaining selected files are still imported.
                        this.ImportCsvFile(node, filename);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The folder entity is created first, then the rows are imported, and only then is a node
        /// added. If a row fails, the folder and the rows already stored stay in the database, but
        /// no node appears until the parent is refreshed.
        /// </summary>
        private void ImportCsvFile(VaultEntityNode node, string filename)
        {
            try
            {
                var entity = node.Client.CreateEntity(node.Entity, "Folder", Path.GetFileNameWithoutExtension(filename), false);

                ImportCsvFile(node.Client, entity, filename);

                var newNode = new VaultEntityNode(this, node.Client, entity);

                node.AddNode(newNode);
            }
            catch (Exception ex)
            {
                var message = "An error occurred importing from file:\n" + filename + "\n\n" + VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void ImportFolder(VaultEntityNode node)
        {
            try
            {
                var form = new FolderBrowserDialog();

                // choose folder to import
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    owner.Cursor = Cursors.WaitCursor;

                    var folder = new DirectoryInfo(form.SelectedPath);

                    // The chosen directory becomes a new folder under node, and its subdirectories
                    // and files are brought in by the recursive overload.
                    this.ImportFolder(node, folder);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Creates the folder entity and its node first, then imports subdirectories depth-first,
        /// then the files of this directory. An exception caught here skips the rest of this
        /// directory only.
        /// </summary>
        private void ImportFolder(VaultEntityNode node, DirectoryInfo folder)
        {
            try
            {
                // create new folder
                var entity = node.Client.CreateEntity(node.Entity, "Folder", folder.Name, false);

                // add node to tree
                var newNode = new VaultEntityNode(this, node.Client, entity);

                node.AddNode(newNode);

                // import folders
                foreach (var childFolder in folder.GetDirectories())
                {
                    // Each child directory has its own try/catch, so a failure inside it is
                    // reported there and does not stop its siblings.
                    this.ImportFolder(newNode, childFolder);
                }

                // import files
                var extensions = "|.txt|.xml|.htm|.html|";

                foreach (var file in folder.GetFiles())
                {
                    // The comparisons are case-sensitive, so ".CSV" or ".TXT" files are skipped.
                    // Files with any other extension are ignored.
                    if (file.Extension == ".csv")
                    {
                        this.ImportCsvFile(newNode, file.FullName);
                    }
                    else if (extensions.IndexOf("|" + file.Extension + "|") >= 0)
                    {
                        this.ImportTextFile(newNode, file.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = "An error occurred importing from directory:\n" + folder.FullName + "\n\n" + VaultClient.GetErrorMessage(ex);
                MessageBox.Show(this.owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the entity as an "Item" and saves that change before storing the whole file
        /// content as the entity's text. StreamReader reads UTF-8 unless the file starts with
        /// another byte-order mark.
        /// </summary>
        private void ImportTextFile(VaultClient client, VaultEntity entity, string filename)
        {
            // update entity type
            entity.TypeName = "Item";
            client.UpdateEntity(entity);

            // update entity text
            using (var reader = new StreamReader(filename))
            {
                var text = reader.ReadToEnd();
                client.UpdateText(entity, text);
            }
        }

        /// <summary>
        /// Each selected file becomes an "Item" under node, named after the file without its
        /// extension. Errors are reported per file by the private overload, so the remaining files
        /// still load.
        /// </summary>
        public void ImportTextFile(VaultEntityNode node)
        {
            try
            {
                var form = new OpenFileDialog();

                form.Filter = "Text Files (*.txt))|*.txt|All Files (*.*)|*.*";
                form.Multiselect = true;

                // choose file to import
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    owner.Cursor = Cursors.WaitCursor;

                    foreach (var filename in form.FileNames)
                    {
                        node.Expand();
                        this.ImportTextFile(node, filename);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                owner.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The "View" attribute is set to "Text" before the text is loaded. SetContext reads this
        /// same attribute, so selecting the imported item opens the text view.
        /// </summary>
        private void ImportTextFile(VaultEntityNode node, string filename)
        {
            try
            {
                // create entity
                var entity = node.Client.CreateEntity(node.Entity, "Item", Path.GetFileNameWithoutExtension(filename), false);

                // set default view
                node.Client.SetAttribute(entity, AttributeType.Type, "View", "Text");

                // set text
                this.ImportTextFile(node.Client, entity, filename);

                // add node to tree
                var newNode = new VaultEntityNode(this, node.Client, entity);

                // The node is added only after the entity, its view attribute and its text are all
                // stored. A failure partway leaves a stored entity with no node.
                node.AddNode(newNode);
            }
            catch (Exception ex)
            {
                var message = "An error occurred importing from file:\n" + filename + "\n\n" + VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Move an entity to a different parent.
        /// </summary>
        public void MoveEntity(VaultEntityNode source, VaultEntityNode target)
        {
            // Both nodes must share one client, because a move is a single client call that takes
            // the new parent first and the moved entity second.
            try
            {
                // move source node to target node
                if (source.Client != target.Client)
                {
                    throw new InvalidOperationException("Moving between data sources is not supported.");
                }

                // The target is expanded before the source node is attached, so its lazily loaded
                // children are filled first and the moved node is not added twice.
                target.Expand();
                // The database move happens before the tree changes. If it throws, the tree is
                // left as it was and the error is shown.
                source.Client.MoveEntity(target.Entity, source.Entity);
                source.Remove();
                target.AddNode(source);
                // The moved node becomes the selection in its new place under target.
                treeView.SelectedNode = source;
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Create a new child entity.
        /// </summary>
        public void NewEntity(VaultEntityNode node, string type)
        {
            try
            {
                // Expanding first loads the existing children, so the new node is not added a
                // second time by a later lazy load.
                node.Expand();

                // create and add child node
                var newEntity = node.Client.CreateEntity(node.Entity, type, "New " + type, true);

                var newNode = new VaultEntityNode(this, node.Client, newEntity);

                node.AddNode(newNode);

                // select node and edit name
                treeView.SelectedNode = newNode;
                // The new node is selected, and its label edit starts so the user can replace the
                // default name straight away.
                newNode.BeginEdit();
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Create a new entity (at the same level as another).
        /// </summary>
        public void NewEntity(VaultTextView vaultTextView, string text)
        {
            try
            {
                // The new entity becomes a sibling of the selected node, under that node's parent.
                // A selected root has no parent entity node, so the exception below is shown.
                var node = treeView.SelectedNode.Parent as VaultEntityNode;

                if (node == null)
                {
                    throw new InvalidOperationException("No data source selected.");
                }

                // create and add entity
                var newEntity = node.Client.CreateEntity(node.Entity, currentEntity.TypeName, currentEntity.Name, true);

                // update text
                node.Client.UpdateText(newEntity, text);

                // create and add child node
                var newNode = new VaultEntityNode(this, node.Client, newEntity);

                node.Nodes.Add(newNode);

                // select node and edit name
                treeView.SelectedNode = newNode;
                newNode.BeginEdit();
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// New file command implementation.
        /// </summary>
        public void NewFile()
        {
            try
            {
                // SaveFileDialog prompts before an existing file is overwritten by default.
                // CreateFile depends on that prompt before it deletes the file.
                var form = new SaveFileDialog();
                form.Title = "New File";
                form.Filter = "HandyVault Database (*.hvd)|*.hvd|All Files (*.*)|*.*";

                // select or create file
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    this.CreateFile(form.FileName);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Open a link in the browser, created once and kept in the ie field.
        /// </summary>
        public void OpenInternetExplorer(string url)
        {
            try
            {
                // One browser instance is created and kept, and later calls reuse its window. Its
                // OnQuit handler clears the field, so the next call after the window closes
                // creates a new one.
                if (ie == null)
                {
                    ie = new InternetExplorer();
                    ie.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(OpenInternetExplorer_DocumentComplete);
                    ie.OnQuit += new DWebBrowserEvents2_OnQuitEventHandler(OpenInternetExplorer_OnQuit);
                }

                ie.Visible = true;
                ie.Navigate(url);
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs for each completed document in the browser. It fills every named input whose name
        /// has a Source attribute on currentEntity with the instance attribute that the mapping
        /// names. Example: the Source attribute user = Login, with the instance attribute Login =
        /// alice, puts alice into the input named user.
        /// </summary>
        void OpenInternetExplorer_DocumentComplete(object browser, ref object url)
        {
            var client = this.GetSelectedClient();

            if (client == null)
            {
                throw new InvalidOperationException("No data source selected.");
            }

            var ie = (InternetExplorer)browser;
            var document = (HTMLDocument)ie.Document;
            // getElementsByTagName returns only input elements, so textarea and select elements
            // are neither recorded nor filled.
            var items = ((DispHTMLDocument)document).getElementsByTagName("input");
            var names = new List<string>();

            // process input controls
            if (items != null)
            {
                foreach (IHTMLInputElement item in items)
                {
                    if (item.name != null)
                    {
                        names.Add(item.name);

                        // fill in value if specified
                        var values = client.GetAttributes(currentEntity, AttributeType.Instance);
                        var mappings = client.GetAttributes(currentEntity, AttributeType.Source);
                        var mapping = mappings[item.name];

                        if (mapping != null)
                        {
                            // Inputs without a mapping keep whatever value the page gave them.
                            item.value = values[mapping];
                        }
                    }
                }
            }

            // save fields
            if (names.Count > 0)
            {
                // The list is replaced only when the page has at least one named input. A page
                // without any leaves the previous names in place.
                this.fields = names.ToArray();
            }
        }

        void OpenInternetExplorer_OnQuit()
        {
            // Clearing the field makes the next OpenInternetExplorer call create a new browser
            // instead of using the one that has quit.
            ie = null;
        }

        InternetExplorer ie;

        /// <summary>
        /// Open file command implementation.
        /// </summary>
        public void OpenFile()
        {
            try
            {
                // A save dialog serves as the open dialog. CreatePrompt asks before a missing name
                // is used, and OverwritePrompt off keeps an existing file from triggering a
                // replace warning.
                var form = new SaveFileDialog();
                form.CreatePrompt = true;
                form.OverwritePrompt = false;
                form.Title = "Open File";
                form.Filter = "HandyVault Database (*.hvd)|*.hvd|All Files (*.*)|*.*";

                // select or create file
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    // An existing file is opened with its password. A new name goes through
                    // CreateFile, which asks for a new password.
                    if (File.Exists(form.FileName))
                    {
                        this.OpenFile(form.FileName);
                    }
                    else
                    {
                        this.CreateFile(form.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Open file command implementation.
        /// </summary>
        public void OpenFile(string filename)
        {
            try
            {
                var form = new PasswordForm();

                // Only the old-password field is shown, because opening only needs the existing
                // password.
                form.ShowOldPassword = true;
                form.ShowNewPassword = false;
                form.ShowConfirmPassword = false;
                form.FileName = filename;

                if (form.ShowDialog(this.owner) == DialogResult.OK)
                {
                    // open database file
                    var client = new VaultClient();
                    // If Open throws, the catch below shows the error and nothing is added to the
                    // tree.
                    client.Open(filename, form.OldPassword);

                    // open new file; this selects its root node
                    this.OpenFile(client);
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Open an HVD file.
        /// </summary>
        public void OpenFile(VaultClient client)
        {
            try
            {
                // create file node
                var fileNode = new VaultFileNode(this, client);

                treeView.Nodes.Add(fileNode);

                treeView.SelectedNode = fileNode;
                // Selecting the node before expanding it makes the new file the one that later
                // commands and SelectedFileNode act on.
                fileNode.Expand();

                if (this.FileOpened != null)
                {
                    this.FileOpened(this, new FileOpenedEventArgs(client));
                }
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Refresh an entity node (remove child nodes, refetch from database, and repopulate treeview).
        /// </summary>
        public void Refresh(VaultEntityNode node)
        {
            // the current entity is looked at before the clear, as Mono's tree keeps a removed
            // descendant selected and cuts it off from the folder
            var selectedNode = this.treeView.SelectedNode as VaultEntityNode;
            // Worked out before the clear. Afterwards the old child nodes are detached, and the
            // ancestor test could no longer see the link.
            var isChild = selectedNode != null && node.IsAncestorOf(selectedNode);

            // remove existing child nodes
            node.Nodes.Clear();

            // add child nodes to tree
            node.AddChildNodes(null);
            // The children are rebuilt from the database by the node's own AddChildNodes, then the
            // node refreshes itself.
            node.Refresh();

            // select folder, if the current entity is a child
            if (isChild)
            {
                // The selected child's node was discarded, so the folder itself is selected and
                // its context set again, which builds the folder's view.
                this.treeView.SelectedNode = node;
                this.SetContext(node);
            }
        }

        /// <summary>
        /// Rename an entity.
        /// </summary>
        public void RenameEntity(VaultEntityNode node, NodeLabelEditEventArgs e)
        {
            try
            {
                // The tree gives a null Label when the user cancels the edit or leaves the text
                // unchanged, so nothing is written to the database.
                if (e.Label != null)
                {
                    // update entity name
                    var entity = node.Entity;

                    // The entity's name is changed on the node's own entity object, then saved
                    // through UpdateEntity.
                    entity.Name = e.Label;

                    node.Client.UpdateEntity(entity);
                }
            }
            catch (Exception ex)
            {
                // When the database update fails, CancelEdit makes the tree keep the old label.
                e.CancelEdit = true;
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Select an entity.
        /// </summary>
        public void SelectEntity(VaultEntity entity)
        {
            // select child entity
            this.treeView.SelectedNode.Expand();

            // The selected node is expanded so its children exist, and the child whose EntityID
            // matches becomes the selection. The loop walks the original node's children to the
            // end. When no child matches, the selection stays as it was.
            foreach (VaultEntityNode node in this.treeView.SelectedNode.Nodes)
            {
                if (node.Entity.EntityID == entity.EntityID)
                {
                    this.treeView.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// Set the current context.
        /// </summary>
        public void SetContext(VaultEntityNode node)
        {
            try
            {
                // The browser field list is cleared because it belonged to the previous entity.
                this.fields = null;
                this.currentEntity = node.Entity;

                if (this.ContextChanged != null)
                {
                    // Listeners hear of the new entity before its view is built, so at that moment
                    // currentView is still the old view.
                    this.ContextChanged(this, EventArgs.Empty);
                }

                // The preferred view is stored per entity as the type-level "View" attribute. When
                // that attribute is empty, the entity type's DefaultView is used instead.
                var preferred = node.Client.GetAttribute(this.currentEntity, AttributeType.Type, "View");

                // get default view
                if (string.IsNullOrEmpty(preferred))
                {
                    var type = node.Client.GetEntityType(this.currentEntity);
                    preferred = type.DefaultView;
                }

                // set context
                this.SetView(preferred);
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Set the entity view.
        /// </summary>
        public void SetView(string view)
        {
            // Unlike most commands, SetView does not catch its own errors. When it is called
            // directly, the "No data source selected." exception reaches the caller.
            var client = this.GetSelectedClient();

            if (client == null)
            {
                throw new InvalidOperationException("No data source selected.");
            }

            // get entity type
            var type = client.GetEntityType(this.currentEntity);

            // check view type
            if (type.Views.Contains(view))
            {
                // update context of the current view
                if (currentView == null || currentView.UpdateContext())
                {
                    // set view
                    switch (view.ToLower())
                    {
                        // This switch runs only for a view listed in the type's Views whose
                        // current view accepted UpdateContext. Otherwise the old view stays,
                        // ViewChanged is not raised, and only the fonts are updated.
                        case "list":

                            this.currentView = new VaultListView(client);
                            break;

                        case "grid":

                            this.currentView = new VaultGridView(client);
                            break;

                        case "text":

                            this.currentView = new VaultTextView(client);
                            break;

                        case "combo":

                            this.currentView = new VaultEntityView(client);
                            break;

                        // A view listed for the type but matching none of these four names leaves
                        // no view. Nothing is saved, and ViewChanged is raised with null.
                        default:

                            this.currentView = null;
                            break;
                    }

                    if (this.currentView != null)
                    {
                        this.currentView.Manager = this;
                        this.currentView.ImageList = this.imageList;
                        // Manager and ImageList are set before SetContext, so the view has both
                        // when it loads the entity.
                        this.currentView.SetContext(this.currentEntity);

                        // The chosen view is written back as the entity's "View" attribute.
                        // SetContext reads that attribute, so the choice is used again the next
                        // time the entity is selected.
                        client.SetAttribute(this.currentEntity, AttributeType.Type, "View", view);
                    }

                    // fire view changed event
                    if (this.ViewChanged != null)
                    {
                        // Listeners get the new view, or null when none was built, so they can
                        // show it in place of the old one.
                        this.ViewChanged(this, new VaultViewEventArgs(this.currentView));
                    }
                }
            }

            // update fonts
            this.UpdateFonts();
        }

        /// <summary>
        /// Request the operating system to execute a command.
        /// </summary>
        public void ShellExecute(string command)
        {
            try
            {
                // start process
                var process = new System.Diagnostics.Process();

                process.StartInfo.FileName = command;
                // With shell execute, the command can be a program, a document path or a URL,
                // which opens in its associated application.
                process.StartInfo.UseShellExecute = true;

                process.Start();
            }
            catch (Exception ex)
            {
                var message = VaultClient.GetErrorMessage(ex);
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Set fonts for UI elements.
        /// </summary>
        public void UpdateFonts()
        {
            // The tree font is assigned here directly, and the current view applies its own fonts.
            this.treeView.Font = this.treeViewFont;

            // set current view fonts
            if (currentView != null)
            {
                this.currentView.UpdateFonts();
            }
        }

        /// <summary>
        /// Undo, Redo, Cut, Copy, Paste and SelectAll each forward to the current view and do
        /// nothing when no view is shown.
        /// </summary>
        internal void Undo()
        {
            if (currentView != null)
            {
                currentView.Undo();
            }
        }

        internal void Redo()
        {
            if (currentView != null)
            {
                currentView.Redo();
            }
        }

        internal void Cut()
        {
            if (currentView != null)
            {
                currentView.Cut();
            }
        }

        internal void Copy()
        {
            if (currentView != null)
            {
                currentView.Copy();
            }
        }

        internal void Paste()
        {
            if (currentView != null)
            {
                currentView.Paste();
            }
        }

        internal void SelectAll()
        {
            if (currentView != null)
            {
                currentView.SelectAll();
            }
        }

        /// <summary>
        /// Raised by ClearContext with a null view, and by SetView with the newly built view or
        /// null.
        /// </summary>
        public VaultViewEventHandler ViewChanged;
    }
}
