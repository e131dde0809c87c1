/*
 * Export service that holds only a settable template info value.
 */
namespace DevExpress.Snap.Core.Native.Services {
	public class SnapExportService : IExportService {
		public SnapTemplateInfo TemplateInfo { get; set; }
	}
}
