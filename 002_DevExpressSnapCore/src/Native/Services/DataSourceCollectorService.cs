/*
 * Gathers the data sources of one document model into a single array: first every source its
 * dispatcher returns, then its parameters data source.
 */
using System.Collections.Generic;
using DevExpress.Data.Design;

namespace DevExpress.Snap.Core.Native.Services {
	public class DataSourceCollectorService : IDataSourceCollectorService {
		readonly SnapDocumentModel snapDocumentModel;
		public DataSourceCollectorService(SnapDocumentModel snapDocumentModel) {
			this.snapDocumentModel = snapDocumentModel;
		}
		public object[] GetDataSources() {
			List<object> result = new List<object>();
			result.AddRange(snapDocumentModel.DataSourceDispatcher.GetDataSources());
			// This is added after the dispatcher's sources, so it is always the last element, even
			// when the dispatcher returns none.
			result.Add(snapDocumentModel.ParametersDataSource);
			return result.ToArray();
		}
	}
}
