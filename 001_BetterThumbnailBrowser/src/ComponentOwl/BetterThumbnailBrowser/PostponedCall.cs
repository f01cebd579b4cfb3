/*
 * Stores a delegate, its argument array and the earliest PostponedCallTiming stage at which it may
 * run; all three are fixed at construction and only read back.
 */
using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// A call deferred until the control reaches the given processing stage.
	/// </summary>
	internal sealed class PostponedCall
	{
		private readonly Delegate call;
		/// <summary>
		/// The array reference is kept as passed, so later changes to it by the caller show
		/// through.
		/// </summary>
		private readonly object[] callCustomParameters;
		/// <summary>
		/// The call may run at this stage or any later one.
		/// </summary>
		private readonly PostponedCallTiming minLevel;

		public PostponedCall(Delegate call, object[] callCustomParameters, PostponedCallTiming minLevel)
		{
			this.call = call;
			this.callCustomParameters = callCustomParameters;
			this.minLevel = minLevel;
		}

		public Delegate Call
		{
			get { return this.call; }
		}

		public object[] CallCustomParameters
		{
			get { return this.callCustomParameters; }
		}

		public PostponedCallTiming MinLevel
		{
			get { return this.minLevel; }
		}
	}
}
