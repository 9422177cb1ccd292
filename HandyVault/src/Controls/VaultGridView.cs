/*
 * Edits an entity's user attributes as a two-column name/value grid. SetContext loads the
 * attributes from the client and sorts them by name, and UpdateContext writes every committed row
 * back. Name cells are kept unique, ignoring case, by GetUniqueKey, which both row validation and
 * every paste path use. Rows named like a password or "pin" show their values as bullets unless
 * being edited. Copy and paste exchange tab-separated text with the clipboard. Double-clicking a
 * cell that holds a URL first saves through UpdateContext and then opens the URL.
 */
using System;
using System.Collections.Specialized;
using RenteTo.Common;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultGridView : DataGridView, IEntityView
	{
		/// <summary>
		/// Assigned once by the constructor and used for every attribute load and save.
		/// </summary>
		private VaultClient client;
		private VaultEntity entity;
		private ImageList imageList;
		/// <summary>
		/// Dereferenced by OnCellDoubleClick and UpdateFonts, so it has to be assigned before
		/// either runs.
		/// </summary>
		private VaultManager manager;
		/// <summary>
		/// Shared by all grids and applied only to masked cells, so the bullet characters render in
		/// a fixed face whatever the grid font is.
		/// </summary>
		private static readonly Font maskFont = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

		public VaultClient Client
		{
			get { return client; }
		}

		public VaultEntity Entity
		{
			get { return entity; }
		}

		public VaultGridView(VaultClient client)
		{
			this.client = client;
		}

		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			try
			{
				// Negative indexes mean a header cell was clicked, which has no value to open.
				if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
				{
					DataGridViewCell cell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];
					if (cell.Value != null)
					{
						string text = cell.Value.ToString();
						Regex r = new Regex("((mailto\\:|(news|(ht|f)tp(s?))\\://){1}\\S+)");
						Match m = r.Match(text);
						if (m.Success)
						{
							// The grid is saved before the link opens; if the user keeps an
							// unsaved edit or the save fails, UpdateContext returns false and
							// nothing is opened.
							if (UpdateContext())
								manager.OpenInternetExplorer(m.Groups[0].Value);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Runs even after an error was shown, so normal double-click handling still takes
			// place.
			base.OnCellDoubleClick(e);
		}

		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			// character replacement to hide passwords
			if (e.ColumnIndex == 1 && e.RowIndex != this.NewRowIndex)
			{
				DataGridViewCell nameCell = this.Rows[e.RowIndex].Cells[0];
				DataGridViewCell dataCell = this.Rows[e.RowIndex].Cells[1];

				// The name is lowercased, so "Password" and "DB password" are masked; "pin" must
				// match the whole name, so "PIN code" is not masked.
				string name = nameCell.Value.ToString(string.Empty).ToLower();
				string value = dataCell.Value.ToString(string.Empty);
				if (name.Contains("password") || name == "pin")
				{
					// A cell in edit mode shows its real text so it can be changed; an empty value
					// is left blank rather than masked.
					if (!dataCell.IsInEditMode && value.Length > 0)
					{
						// One bullet per character, so "abc123" is shown as six bullets and the
						// length stays visible.
						e.Value = string.Empty.PadRight(value.Length, '\x2022');
						e.CellStyle.Font = maskFont;
						// Marks the masked text as final, so the grid displays it without
						// formatting the underlying value.
						e.FormattingApplied = true;
					}
				}
			}

			base.OnCellFormatting(e);
		}

		protected override void OnRowValidating(DataGridViewCellCancelEventArgs e)
		{
			// check for duplicate cell names
			DataGridViewCell cell = this.Rows[e.RowIndex].Cells[0];
			// The new-row placeholder is skipped, as it holds no committed name.
			if (!cell.OwningRow.IsNewRow)
			{
				string value = cell.Value.ToString(string.Empty);
				// Passing this row as the one to ignore stops a name from clashing with itself; a
				// second "email" row becomes "email 2".
				cell.Value = GetUniqueKey(value, e.RowIndex);
			}

			base.OnRowValidating(e);
		}
		protected override void OnRowLeave(DataGridViewCellEventArgs e)
		{
			// Mono's DataGridView never raises RowValidating, so leaving a row runs the same check.
			OnRowValidating(new DataGridViewCellCancelEventArgs(e.ColumnIndex, e.RowIndex));
			base.OnRowLeave(e);
		}
		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}
		public VaultManager Manager
		{
			get { return manager; }
			set { manager = value; }
		}
		/// <summary>
		/// Trims the key but not the cell text and compares case-insensitively, so "Email " matches
		/// a row named "email".
		/// </summary>
		public bool ContainsKey(string key, int ignoreRow)
		{
			key = (key == null ? string.Empty : key.Trim());
			foreach (DataGridViewRow row in this.Rows)
			{
				string text = row.Cells[0].Value.ToString(string.Empty);
				if (row.Index != ignoreRow && string.Compare(key, text, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Walks rows top to bottom, joining selected cells with tabs and rows with line breaks;
		/// rows with no selected cell are left out entirely.
		/// </summary>
		public void Copy()
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sbRow = new StringBuilder();

			for (int r = 0; r < this.Rows.Count; r++)
			{
				sbRow.Length = 0;
				for (int c = 0; c < this.Columns.Count; c++)
				{
					if (this.Rows[r].Cells[c].Selected)
					{
						if (sbRow.Length > 0)
							sbRow.Append('\t');

						sbRow.Append(this.Rows[r].Cells[c].Value);
					}
				}

				if (sbRow.Length > 0)
				{
					if (sb.Length > 0) sb.AppendLine();
					sb.Append(sbRow);
				}
			}
			Clipboard.SetText(sb.ToString(), TextDataFormat.UnicodeText);
		}
		/// <summary>
		/// Puts the selection on the clipboard the same way Copy does; the cells keep their values.
		/// </summary>
		public void Cut()
		{
			Copy();
		}
		/// <summary>
		/// Returns the first row whose name matches the trimmed key, ignoring case, or null.
		/// </summary>
		private DataGridViewRow FindRow(string key)
		{
			key = (key == null ? string.Empty : key.Trim());
			foreach (DataGridViewRow row in this.Rows)
			{
				string text = row.Cells[0].Value.ToString(string.Empty);
				if (string.Compare(key, text, true) == 0)
					return row;
			}
			return null;
		}
		private string GetUniqueKey(string value, int ignoreRow)
		{
			value = (value == null ? string.Empty : value.Trim());
			// A blank name becomes "Row", so unnamed rows still get a distinct key.
			if (value.Length == 0) value = "Row";

			string newValue = value;
			// The counter is incremented before use, so suffixes start at 2: "Row", "Row 2", "Row
			// 3".
			int index = 1;
			while (ContainsKey(newValue, ignoreRow))
				newValue = value + " " + (++index);
			return newValue;
		}
		public void Paste()
		{
			// The value column takes one value per line; the name column takes name/value lines,
			// creating rows on the placeholder row and merging by name elsewhere.
			if (this.CurrentCell.ColumnIndex > 0)
				PasteValues();
			else if (this.CurrentCell.OwningRow.IsNewRow)
				PasteNew();
			else
				PasteExisting();
		}
		private void PasteExisting()
		{
			string text = Clipboard.GetText(TextDataFormat.UnicodeText);
			using (StringReader sr = new StringReader(text))
			{
				for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
				{
					if (line.Trim().Length > 0)
					{
						string[] items = line.Split(new char[] { '\t', ',', ':' }, 2);
						string name = items[0].Trim();
						string value = (items.Length > 1 ? items[1].Trim() : string.Empty);

						DataGridViewRow row = FindRow(name);
						// A line whose name is already present overwrites that row's value; only
						// unknown names add a row, given a unique key.
						if (row == null)
						{
							int newRow = this.Rows.Add();
							row = this.Rows[newRow];
							name = GetUniqueKey(name, newRow);
						}
						row.Cells[0].Value = name;
						row.Cells[1].Value = value;
					}
				}
			}
		}
		private void PasteNew()
		{
			string text = Clipboard.GetText(TextDataFormat.UnicodeText);
			using (StringReader sr = new StringReader(text))
			{
				for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
				{
					if (line.Trim().Length > 0)
					{
						string[] items = line.Split(new char[] { '\t', ',', ':' }, 2);
						string name = items[0].Trim();
						string value = (items.Length > 1 ? items[1].Trim() : string.Empty);

						// Every line adds a row even if its name exists, and GetUniqueKey then
						// suffixes the duplicate name.
						int newRow = this.Rows.Add();
						DataGridViewRow row = this.Rows[newRow];
						row.Cells[0].Value = GetUniqueKey(name, newRow);
						row.Cells[1].Value = value;
					}
				}
			}
		}
		private void PasteValues()
		{
			string text = Clipboard.GetText(TextDataFormat.UnicodeText);
			// Lines fill the value column of consecutive rows from the current row down.
			int rowIndex = (this.CurrentCell == null ? this.Rows.Count - 1 : this.CurrentCell.RowIndex);
			using (StringReader sr = new StringReader(text))
			{
				for (string value = sr.ReadLine(); value != null; value = sr.ReadLine())
				{
					value = value.Trim();
					if (value.Length > 0)
					{
						DataGridViewRow row = this.Rows[rowIndex];
						// On reaching the placeholder row a real row is added with a generated
						// name; Rows.Add returns the new row's index, which sits above the
						// placeholder, so the next increment lands on the placeholder again.
						if (row.IsNewRow)
						{
							rowIndex = this.Rows.Add();
							row = this.Rows[rowIndex];
							row.Cells[0].Value = GetUniqueKey(null, rowIndex);
						}
						row.Cells[1].Value = value;
						rowIndex++;
					}
				}
			}
		}
		public void Redo()
		{
		}
		public void SetContext(VaultEntity entity)
		{
			this.entity = entity;

			// Columns are rebuilt for each entity, which also drops the previous entity's rows.
			this.Columns.Clear();
			this.Columns.Add("Name", "Name");
			this.Columns.Add("Value", "Value");
			this.Columns[0].Width = 100;
			this.Columns[1].Width = 300;

			NameValueCollection values = this.Client.GetAttributes(entity, AttributeType.User);
			foreach (string name in values)
				this.Rows.Add(name, values[name]);

			this.Enabled = true;
			// Rows are sorted by name after loading, whatever order GetAttributes returned.
			this.Sort(this.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
		}
		public void Undo()
		{
		}
		/// <summary>
		/// Returns false when the user keeps an unsaved edit or the save throws; callers such as
		/// OnCellDoubleClick treat false as a reason to stop.
		/// </summary>
		public bool UpdateContext()
		{
			try
			{
				if (this.IsCurrentCellInEditMode)
				{
					// Cancel is the default button; OK discards the uncommitted edit and the save
					// goes ahead with the committed values.
					if (MessageBox.Show("Continue without saving changes?", Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
						this.CancelEdit();
					else
						return false;
				}

				NameValueCollection item = new NameValueCollection();

				foreach (DataGridViewRow row in this.Rows)
				{
					// The placeholder row is skipped so no empty attribute is written.
					if (!row.IsNewRow)
					{
						string name = row.Cells[0].Value.ToString(string.Empty);
						string value = row.Cells[1].Value.ToString(string.Empty);
						item.Add(name, value);
					}
				}

				Client.UpdateAttributes(this.entity, AttributeType.User, item);
				return true;
			}
			catch (Exception ex)
			{
				String error = VaultClient.GetErrorMessage(ex);
				MessageBox.Show(error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		public void UpdateFonts()
		{
			this.Font = manager.GridViewFont;
		}

		/// <summary>
		/// Explicit interface members forward to the control's own Visible and SelectAll.
		/// </summary>
		bool IEntityView.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		void IEntityView.SelectAll()
		{
			this.SelectAll();
		}
	}
}
