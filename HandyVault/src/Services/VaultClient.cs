/*
 * Puts one store backed by SQL Server Compact behind the calls the forms use, and most members
 * pass straight through to it. Create makes a new file and then gives it a root folder, which
 * GetRootEntity later finds as the first entity with no parent. ExportXml walks an entity and its
 * descendants depth first. It writes each one as an element that holds its fields, then its text,
 * then its children.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using HandyVault.Data;
using HandyVault.Data.SqlCe;

namespace HandyVault.Services
{
	/// <summary>
	/// The program's access to one open vault file, kept in the SQL Server Compact store.
	/// </summary>
	public class VaultClient
	{
		/// <summary>
		/// Every member goes through this single store, so FileName and all entity calls refer to
		/// whichever file was last created or opened.
		/// </summary>
		private readonly IVaultData data = new VaultSqlCeData();

		public string FileName
		{
			get { return data.FileName; }
		}

		/// <summary>
		/// Every error box shows this text for the exception.
		/// </summary>
		public static string GetErrorMessage(Exception ex)
		{
			return ex.Message;
		}

		/// <summary>
		/// Creates a new file whose root entity is a folder named after the file.
		/// </summary>
		public void Create(string filename, string password)
		{
			data.Create(filename, password);
			// The store must exist before an entity can be written, which is why this comes
			// second; for a file named Work.vault the root folder is called Work.
			CreateEntity(null, "Folder", Path.GetFileNameWithoutExtension(filename), false);
		}

		public void Open(string filename, string password)
		{
			data.Open(filename, password);
		}

		public void Close()
		{
			data.Close();
		}

		public void ChangePassword(string oldPassword, string newPassword)
		{
			data.ChangePassword(oldPassword, newPassword);
		}

		public VaultEntity GetRootEntity()
		{
			// Relies on the root made by Create being first among the entities with no parent; a
			// store with no such entity fails on the index.
			return data.GetEntities(null)[0];
		}

		public IList<VaultEntity> GetEntities(VaultEntity parentEntity)
		{
			return data.GetEntities(parentEntity);
		}

		public VaultEntityType GetEntityType(VaultEntity entity)
		{
			return data.GetEntityType(entity.TypeName);
		}

		/// <summary>
		/// With uniqueName, the name gets a number when a sibling already has it: "New Item (2)".
		/// </summary>
		public VaultEntity CreateEntity(VaultEntity parentEntity, string typeName, string name, bool uniqueName)
		{
			VaultEntity entity = new VaultEntity();
			// Guid.Empty marks an entity with no parent, which is the same marker the root gets.
			entity.ParentID = (parentEntity == null ? Guid.Empty : parentEntity.EntityID);
			entity.TypeName = typeName;
			entity.Name = (uniqueName ? data.GetUniqueEntityName(parentEntity, name) : name);
			data.CreateEntity(entity);
			return entity;
		}

		public void UpdateEntity(VaultEntity entity)
		{
			data.UpdateEntity(entity);
		}

		public void DeleteEntity(VaultEntity entity)
		{
			data.DeleteEntity(entity);
		}

		public void MoveEntity(VaultEntity parentEntity, VaultEntity entity)
		{
			data.MoveEntity(parentEntity, entity);
		}

		public string GetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName)
		{
			return data.GetAttribute(entity, attributeType, attributeName);
		}

		public void SetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName, string value)
		{
			data.SetAttribute(entity, attributeType, attributeName, value);
		}

		public NameValueCollection GetAttributes(VaultEntity entity, AttributeType attributeType)
		{
			return data.GetAttributes(entity, attributeType);
		}

		public void UpdateAttributes(VaultEntity entity, AttributeType attributeType, NameValueCollection attributes)
		{
			data.UpdateAttributes(entity, attributeType, attributes);
		}

		public string[] GetAttributeNames(VaultEntity parentEntity)
		{
			return data.GetAttributeNames(parentEntity);
		}

		public string GetText(VaultEntity entity)
		{
			return data.GetText(entity);
		}

		public void UpdateText(VaultEntity entity, string text)
		{
			data.UpdateText(entity, text);
		}

		/// <summary>
		/// Writes the entity with its fields, its text and everything below it to an XML file.
		/// </summary>
		public void ExportXml(VaultEntity entity, string filename)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(filename, settings))
			{
				writer.WriteStartDocument();
				ExportXml(writer, entity);
				writer.WriteEndDocument();
			}
		}

		private void ExportXml(XmlWriter writer, VaultEntity entity)
		{
			// Type names need not be valid XML names, so EncodeLocalName rewrites them; a space
			// becomes _x0020_, so Web Site is written as Web_x0020_Site.
			writer.WriteStartElement(XmlConvert.EncodeLocalName(entity.TypeName));
			writer.WriteAttributeString("Name", entity.Name);

			NameValueCollection fields = GetAttributes(entity, AttributeType.Field);
			// Enumerating a NameValueCollection yields its keys, and its indexer joins several
			// values stored under one key into a single comma-separated string.
			foreach (string name in fields)
			{
				writer.WriteStartElement("Field");
				writer.WriteAttributeString("Name", name);
				writer.WriteString(fields[name]);
				writer.WriteEndElement();
			}

			string text = GetText(entity);
			// Empty text writes no Text element; GetText must return a string, because a null
			// would fail on Length.
			if (text.Length > 0)
			{
				writer.WriteElementString("Text", text);
			}

			// Children are written before this element is closed, so the nesting of the XML
			// mirrors the tree.
			foreach (VaultEntity child in GetEntities(entity))
			{
				ExportXml(writer, child);
			}
			writer.WriteEndElement();
		}
	}
}
