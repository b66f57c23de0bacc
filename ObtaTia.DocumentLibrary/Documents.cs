using System.Xml.Serialization;

namespace ObtaTia.DocumentLibrary.Documents
{
	/// <summary>Anything the tree and the publisher handle by name.</summary>
	public abstract class Element
	{
		[XmlAttribute]
		public string Name { get; set; }

		public override string ToString() => Name;
	}

	/// <summary>A document: an element that is saved to, and opened from, a file of its own.</summary>
	public abstract class Common : Element
	{
	}
}

namespace ObtaTia.DocumentLibrary.DocumentForms
{
	/// <summary>A window that shows the progress of a run.</summary>
	public interface IProgressForm
	{
	}
}

namespace ObtaTia.DocumentLibrary.DatabaseHelper
{
	public class QueryDataSetBase
	{
		/// <summary>When set, query data sets are filled only when asked, never on their own.</summary>
		public static bool Manual;
	}
}
