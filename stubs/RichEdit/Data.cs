// Stand-in for the framework's data-binding and format-registration types (a host framework that no
// registry serves).
namespace DevExpress.Data.Browsing.Design {
	public class DesignBinding {
		public DesignBinding() {
		}
		public DesignBinding(object dataSource, string dataMember) {
			DataSource = dataSource;
			DataMember = dataMember;
		}
		public object DataSource { get; }
		public string DataMember { get; }
	}
}

namespace DevExpress.Data.Design {
	public interface IDataSourceCollectorService {
		object[] GetDataSources();
	}
}

namespace DevExpress.XtraRichEdit.Internal {
	public interface IDocumentExportManagerService {
	}
	public interface IDocumentImportManagerService {
	}
	public interface IDocumentExportersFactory {
	}
	public interface IDocumentImportersFactory {
	}
	public class DocumentExportersFactory : IDocumentExportersFactory {
	}
	public class DocumentImportersFactory : IDocumentImportersFactory {
	}

	public class DocumentFormatsDependencies {
		public DocumentFormatsDependencies(IDocumentExportManagerService exportManagerService, IDocumentImportManagerService importManagerService, IDocumentExportersFactory exportersFactory, IDocumentImportersFactory importersFactory) {
			ExportManagerService = exportManagerService;
			ImportManagerService = importManagerService;
			ExportersFactory = exportersFactory;
			ImportersFactory = importersFactory;
		}
		public IDocumentExportManagerService ExportManagerService { get; }
		public IDocumentImportManagerService ImportManagerService { get; }
		public IDocumentExportersFactory ExportersFactory { get; }
		public IDocumentImportersFactory ImportersFactory { get; }
	}
}
