using System.Xml.Serialization;

namespace ObtaTia.DocumentLibrary
{
	/// <summary>A target: a computer, or a domain, group or list that stands for several.</summary>
	[XmlInclude(typeof(NetComputerItem)), XmlInclude(typeof(NetDomainItem)), XmlInclude(typeof(NetGroupItem)), XmlInclude(typeof(NetListItem))]
	public abstract class NetworkItem
	{
		[XmlAttribute]
		public string Name { get; set; }

		public override string ToString() => Name;
	}

	public class NetComputerItem : NetworkItem
	{
		public NetComputerItem() { }
		public NetComputerItem(string name) { Name = name; }
	}

	public class NetDomainItem : NetworkItem
	{
		public NetDomainItem() { }
		public NetDomainItem(string name) { Name = name; }
	}

	public class NetGroupItem : NetworkItem
	{
		public NetGroupItem() { }
		public NetGroupItem(string name) { Name = name; }
	}

	/// <summary>A text file naming one computer a line.</summary>
	public class NetListItem : NetworkItem
	{
		public NetListItem() { }
		public NetListItem(string fileName) { Name = fileName; }
	}
}
