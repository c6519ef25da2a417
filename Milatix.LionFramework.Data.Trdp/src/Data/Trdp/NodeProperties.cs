/*
 * XmlSerializer model for a Nodes root element holding NodeProperty entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Trdp
{
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute("Nodes", Namespace = "", IsNullable = false)]
	public class NodeProperties
	{
		/// <summary>
		/// Each Node child element becomes one list item, with no wrapping element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Node")]
		public List<NodeProperty> Nodes = new List<NodeProperty>();
	}
}
