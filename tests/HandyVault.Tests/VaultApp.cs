using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HandyVault.Controls;
using HandyVault.Forms;
using HandyVault.Services;
using Xunit;

// Windows Forms runs on one thread at a time here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HandyVault.Tests
{
	/// <summary>
	/// The main window with a new vault file open in it, as the program joins them. No dialog
	/// opens: the file is created and opened through the client that File > New would make.
	/// </summary>
	public sealed class VaultApp : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "hv-" + Guid.NewGuid().ToString("N"));
		public readonly MainForm Form = new MainForm();
		public readonly VaultClient Client = new VaultClient();

		public VaultApp()
		{
			Directory.CreateDirectory(Folder);
			Form.Show();
			Client.Create(Path.Combine(Folder, "Vault.hvd"), "pw");
			Manager.OpenFile(Client);
		}

		public VaultManager Manager { get { return Field<VaultManager>(Form, "manager"); } }

		public VaultTreeView Tree { get { return Field<VaultTreeView>(Form, "treeView"); } }

		public VaultFileNode Root { get { return (VaultFileNode)Tree.Nodes[0]; } }

		/// <summary>The view MainForm shows on the right.</summary>
		public Control View { get { return Field<SplitContainer>(Form, "splitContainer").Panel2.Controls.Cast<Control>().SingleOrDefault(); } }

		public VaultEntityNode Child(TreeNode parent, string name)
		{
			parent.Expand();
			return parent.Nodes.Cast<VaultEntityNode>().Single(n => n.Text == name);
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		public static object Call(object target, string name, params object[] args)
		{
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType()), new AssignableFrom()));
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		private class AssignableFrom : IEqualityComparer<Type>
		{
			public bool Equals(Type parameter, Type argument) { return parameter.IsAssignableFrom(argument); }

			public int GetHashCode(Type type) { return 0; }
		}

		public void Dispose()
		{
			Client.Close();
			Form.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
