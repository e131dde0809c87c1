/*
 * A message-only exception, plus a token node that holds a kind, a value, a position and a link to
 * the next token.
 */
using System;

namespace DevExpress.Snap.Core.Native.Data.Implementations {
	public class FatalError : Exception {
		public FatalError(string message) : base(message) { }
	}
	public class PathToken {
		public int Kind { get; set; }
		public string Value { get; set; }
		public PathToken Next { get; set; }
		public int Position { get; set; }
	}
}
