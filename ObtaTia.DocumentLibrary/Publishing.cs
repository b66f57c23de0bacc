using System;
using System.IO;
using System.Linq;
using ObtaTia.DocumentLibrary.Documents;

namespace ObtaTia.DocumentLibrary.Publishing
{
	/// <summary>Publishes a document under its name, where the programs' command lines find it.</summary>
	public class PublishHandler
	{
		public static readonly PublishHandler Instance = new PublishHandler();

		public static string PublishFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObtaTia", "Published");

		/// <summary>The file of a published document, in whichever folder it stands; null when there is none.</summary>
		public static string FindPublishedFile(string name)
		{
			return Directory.Exists(PublishFolder)
				? Directory.GetFiles(PublishFolder, name + ".xml", SearchOption.AllDirectories).FirstOrDefault()
				: null;
		}

		/// <summary>Returns false when there is nothing to publish.</summary>
		public bool TryPublish(Element element)
		{
			if (element == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(element.Name))
			{
				throw new ArgumentException(Properties.Resources.NoName);
			}
			// A document published before is replaced where it stands; a new one goes to the first
			// top-level folder that takes its kind.
			string fileName = FindPublishedFile(element.Name)
				?? Path.Combine(ApplicationTree.FolderFor(element), element.Name + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			DocumentTreeHelper.SaveDocument(element, fileName);
			return true;
		}
	}
}
