using System.Collections.Generic;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Snap.Core.Native {
	/// <summary>
	/// The rich-text document model with the data sources a Snap document binds to.
	/// </summary>
	public class SnapDocumentModel : DocumentModel {
		public DataSourceDispatcher DataSourceDispatcher { get; } = new DataSourceDispatcher();
		public ParametersDataSource ParametersDataSource { get; } = new ParametersDataSource();
	}

	/// <summary>
	/// The document's data sources, in the order they were added.
	/// </summary>
	public class DataSourceDispatcher {
		readonly List<object> dataSources = new List<object>();
		public void AddDataSource(object dataSource) {
			dataSources.Add(dataSource);
		}
		public object[] GetDataSources() {
			return dataSources.ToArray();
		}
	}

	/// <summary>
	/// The data source through which a document's parameters are bound.
	/// </summary>
	public class ParametersDataSource {
	}
}
