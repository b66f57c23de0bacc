/*
 * Picks the folder a newly published document goes to. CreateTopLevelConfigurations builds an
 * instance of every registered type that implements IContainerConfiguration, keeps those of one
 * category and sorts them by name. FolderFor tries each category in turn and returns the folder of
 * the first container that accepts the document. Each container's folder is a subfolder of
 * PublishHandler.PublishFolder named after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.DocumentLibrary.Publishing;

namespace ObtaTia.DocumentLibrary.DocumentConfigurations
{
	public enum DocumentTypeCategory
	{
		RemoteExecute
	}

	/// <summary>A top-level folder of published documents.</summary>
	public interface IContainerConfiguration
	{
		string Name { get; }
		DocumentTypeCategory Category { get; }
		/// <summary>Whether a newly published document of this kind goes here.</summary>
		bool Accepts(object document);
	}

	/// <summary>A tree node that configurations can be dropped on.</summary>
	public interface IServerAssignmentParent
	{
		string Folder { get; }
	}

	/// <summary>A tree node that stands for a published configuration.</summary>
	public interface IServerAssignmentObject
	{
		string FileName { get; set; }
	}

}

namespace ObtaTia.DocumentLibrary
{
	public static class ApplicationTree
	{
		public static List<IContainerConfiguration> CreateTopLevelConfigurations(DocumentTypeCategory category)
		{
			// New instances are made on every call, so nothing set on a container carries over
			// between calls; a registered type without a public parameterless constructor makes
			// Activator throw.
			return DocumentTreeHelper.RegisteredTypes
				.Where(type => typeof(IContainerConfiguration).IsAssignableFrom(type))
				.Select(type => (IContainerConfiguration)Activator.CreateInstance(type))
				.Where(container => container.Category == category)
				.OrderBy(container => container.Name)
				.ToList();
		}

		public static string GetFolder(IContainerConfiguration container) => System.IO.Path.Combine(PublishHandler.PublishFolder, container.Name);

		public static string FolderFor(object document)
		{
			foreach (DocumentTypeCategory category in Enum.GetValues(typeof(DocumentTypeCategory)))
			{
				// Containers are tried in name order, so when two accept the same document, the
				// one whose name sorts first wins.
				IContainerConfiguration container = CreateTopLevelConfigurations(category).FirstOrDefault(c => c.Accepts(document));
				if (container != null)
				{
					return GetFolder(container);
				}
			}
			// A document that no container accepts is published straight into the publish root.
			return PublishHandler.PublishFolder;
		}
	}
}
