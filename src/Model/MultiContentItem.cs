/*
 * A layout pane that serves as one item inside a multi-content pane and is built from XML by
 * Create.
 */
using System;
using System.Xml.Linq;
using ElleLix.Visualization.Layout.ViewModel;

namespace ElleLix.Visualization.Layout.Model
{
	internal sealed class MultiContentItem : LayoutPane, IHasParent<MultiContentPane>, IMultiContentItem
	{
		MultiContentPane IHasParent<MultiContentPane>.Parent { get; set; }

		public string Name { get; internal set; }
		public string DisplayName { get; internal set; }
		public DateTime LastActiveTime { get; set; }

		internal static MultiContentItem Create(XElement element, int version, ElleLix.Client.CommonTypes.IVisualElementReferenceList references)
		{
			var item = new MultiContentItem();
			item.Deserialize(element, version, references);
			// Set after deserialization, so whatever Deserialize left here is replaced by the
			// local time of loading.
			item.LastActiveTime = DateTime.Now;
			return item;
		}
	}
}
