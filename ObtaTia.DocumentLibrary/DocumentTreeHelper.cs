using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.DocumentLibrary.Documents;

namespace ObtaTia.DocumentLibrary
{
	/// <summary>
	/// The document types the program knows, by full name, and the reading and writing of documents.
	/// A document file's root element names its type.
	/// </summary>
	public static class DocumentTreeHelper
	{
		public static Dictionary<string, Assembly> DocumentTree = new Dictionary<string, Assembly>();

		/// <summary>Registers the documents and top-level containers of an assembly.</summary>
		public static void LoadDocumentConfigurations(Assembly assembly)
		{
			foreach (Type type in assembly.GetExportedTypes())
			{
				if (!type.IsAbstract && (typeof(Common).IsAssignableFrom(type) || typeof(IContainerConfiguration).IsAssignableFrom(type)))
				{
					DocumentTree[type.FullName] = assembly;
				}
			}
		}

		/// <summary>Registers the documents of every library beside the program.</summary>
		public static void LoadPlugins()
		{
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "ObtaTia.*.dll"))
			{
				LoadDocumentConfigurations(Assembly.LoadFrom(file));
			}
		}

		public static IEnumerable<Type> RegisteredTypes => DocumentTree.Select(entry => entry.Value.GetType(entry.Key));

		public static object LoadDocument(string fileName)
		{
			using (XmlReader reader = XmlReader.Create(fileName))
			{
				reader.MoveToContent();
				Type type = RegisteredTypes.FirstOrDefault(t => t.Name == reader.LocalName);
				if (type == null)
				{
					throw new InvalidDataException(string.Format(Properties.Resources.UnknownDocument, fileName));
				}
				return new XmlSerializer(type).Deserialize(reader);
			}
		}

		public static void SaveDocument(object document, string fileName)
		{
			using (StreamWriter writer = new StreamWriter(fileName))
			{
				new XmlSerializer(document.GetType()).Serialize(writer, document);
			}
		}
	}
}
