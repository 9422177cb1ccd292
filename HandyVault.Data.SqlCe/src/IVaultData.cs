/*
 * Declares what a vault store offers. Files are created or opened with a password, closed, and can
 * have their password changed. Entities form a tree that is walked and edited under parent
 * entities, with unique names chosen per parent. Each entity has name-value attributes, grouped by
 * AttributeType, and a text. Callers pass VaultEntity objects back in to say what each read or
 * write acts on.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace HandyVault.Data
{
	/// <summary>
	/// The store of one vault file, as the program's VaultClient uses it.
	/// </summary>
	public interface IVaultData
	{
		string FileName { get; }

		/// <summary>
		/// Takes the file name and password together, as Open does.
		/// </summary>
		void Create(string filename, string password);

		void Open(string filename, string password);

		void Close();

		void ChangePassword(string oldPassword, string newPassword);

		IList<VaultEntity> GetEntities(VaultEntity parentEntity);

		VaultEntityType GetEntityType(string typeName);

		string GetUniqueEntityName(VaultEntity parentEntity, string entityName);

		void CreateEntity(VaultEntity entity);

		void UpdateEntity(VaultEntity entity);

		void MoveEntity(VaultEntity parentEntity, VaultEntity entity);

		void DeleteEntity(VaultEntity entity);

		string GetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName);

		void SetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName, string value);

		NameValueCollection GetAttributes(VaultEntity entity, AttributeType attributeType);

		void UpdateAttributes(VaultEntity entity, AttributeType attributeType, NameValueCollection attributes);

		string[] GetAttributeNames(VaultEntity parentEntity);

		string GetText(VaultEntity entity);

		void UpdateText(VaultEntity entity, string text);
	}
}
