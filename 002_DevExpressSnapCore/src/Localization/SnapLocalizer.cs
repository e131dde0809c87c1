using System;
using System.Collections.Generic;
namespace DevExpress.Snap.Localization {
	public enum SnapStringId {
		MailMergeDataSource_MenuCaption,
		MailMergeDataSource_Description,
	}

	/// <summary>
	/// The localization strings of the Snap commands.
	/// </summary>
	public static class SnapLocalizer {
		static readonly Dictionary<SnapStringId, string> strings = new Dictionary<SnapStringId, string> {
			{ SnapStringId.MailMergeDataSource_MenuCaption, "Mail Merge Data Source" },
			{ SnapStringId.MailMergeDataSource_Description, "Choose the data source used for mail merge." },
		};
		public static string GetString(SnapStringId id) {
			return strings[id];
		}
	}

	/// <summary>
	/// Names the localization strings of a command's caption and description.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CommandLocalizationAttribute : Attribute {
		public CommandLocalizationAttribute(SnapStringId menuCaption, SnapStringId description) {
			MenuCaption = menuCaption;
			Description = description;
		}
		public SnapStringId MenuCaption { get; }
		public SnapStringId Description { get; }
	}
}
