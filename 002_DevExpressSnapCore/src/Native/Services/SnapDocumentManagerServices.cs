using DevExpress.XtraRichEdit.Internal;
namespace DevExpress.Snap.Core.Native.Services {
	/// <summary>
	/// The export manager service of Snap documents.
	/// </summary>
	public class SnapDocumentExportManagerService : IDocumentExportManagerService {
	}

	/// <summary>
	/// The import manager service of Snap documents.
	/// </summary>
	public class SnapDocumentImportManagerService : IDocumentImportManagerService {
	}

	/// <summary>
	/// Export settings of a Snap document.
	/// </summary>
	public interface IExportService {
		SnapTemplateInfo TemplateInfo { get; set; }
	}

	/// <summary>
	/// The template a Snap document is exported with.
	/// </summary>
	public class SnapTemplateInfo {
	}
}
