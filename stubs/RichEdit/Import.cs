// Stand-in for the rich-text editor framework's WordprocessingML import (a host framework that no
// registry serves): destinations chosen through element handler tables.
using System.Collections.Generic;
using System.Xml;

namespace DevExpress.Office {
	public abstract class Destination {
		// The destination that reads the element the reader stands on; null when it is not handled.
		public virtual Destination ProcessElementOpen(XmlReader reader) {
			return null;
		}
	}
}

namespace DevExpress.XtraRichEdit.Import.OpenXml {
	using DevExpress.Office;

	public class WordProcessingMLBaseImporter {
	}

	public delegate Destination ElementHandler(WordProcessingMLBaseImporter importer, XmlReader reader);

	public class ElementHandlerTable : Dictionary<string, ElementHandler> {
	}

	public abstract class ElementDestination : Destination {
		protected ElementDestination(WordProcessingMLBaseImporter importer) {
			Importer = importer;
		}
		public WordProcessingMLBaseImporter Importer { get; }
		protected internal abstract ElementHandlerTable ElementHandlerTable { get; }
		public override Destination ProcessElementOpen(XmlReader reader) {
			ElementHandler handler;
			return ElementHandlerTable.TryGetValue(reader.LocalName, out handler) ? handler(Importer, reader) : null;
		}
	}

	// A destination whose element has no child elements to handle.
	public class LeafElementDestination : ElementDestination {
		static readonly ElementHandlerTable emptyTable = new ElementHandlerTable();
		public LeafElementDestination(WordProcessingMLBaseImporter importer) : base(importer) {
		}
		protected internal override ElementHandlerTable ElementHandlerTable { get { return emptyTable; } }
	}

	public class TextDestination : LeafElementDestination {
		public TextDestination(WordProcessingMLBaseImporter importer) : base(importer) {
		}
	}

	public class RunDestination : ElementDestination {
		static readonly ElementHandlerTable handlerTable = CreateElementHandlerTable();
		static ElementHandlerTable CreateElementHandlerTable() {
			ElementHandlerTable result = new ElementHandlerTable();
			FillElementHandlerTable(result);
			return result;
		}
		protected static void FillElementHandlerTable(ElementHandlerTable table) {
			table.Add("t", OnText);
		}
		static Destination OnText(WordProcessingMLBaseImporter importer, XmlReader reader) {
			return new TextDestination(importer);
		}

		public RunDestination(WordProcessingMLBaseImporter importer) : base(importer) {
		}
		protected internal override ElementHandlerTable ElementHandlerTable { get { return handlerTable; } }
	}
}
