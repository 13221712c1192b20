/*
 * Email event statuses and a three-state summary of block status. Many EmailStatusEnum names are
 * aliases that share one value.
 */
namespace cyviRix.FrameworkBO.Services.Email.Models {
	public enum EmailStatusEnum {
		Undefined = 0,
		Bounce = 1,
		Click = 2,
		Deferred = 3,
		Delivered = 4,
		Dropped = 5,
		Group_Resubscribe = 6,
		Group_Unsubscribe = 7,
		Open = 8,
		Processed = 9,
		Sent = 10,
		SpamReport = 11,
		Unsubscribe = 12,
		Resubscribe = 13,
		/// <summary>
		/// Aliases share values with earlier names: Bounced equals Bounce (1) and Clicked equals
		/// Click (2). Casting 2 therefore matches both names, and Enum.ToString may return either
		/// one.
		/// </summary>
		Bounced = Bounce,
		Clicked = Click,
		Error = 16,
		GroupResubscribe = Group_Resubscribe,
		GroupResubscribed = Group_Resubscribe,
		GroupUnsubscribe = Group_Unsubscribe,
		GroupUnsubscribed = Group_Unsubscribe,
		Inbound = 21,
		Parsed = 22,
		Received = 23,
		Send = 24,
		URLUnsubscribe = 25,
		UndDelivAllowedFromResync = 26,
		UndDelivPreventedFromResync = 27,
		UndelivServiceAllowedFromResync = 28,
		UndelivServicePreventedFromResync = 29,
		/// <summary>
		/// Undenfined is a separate value (30), not an alias of Undefined (0), so comparisons
		/// against Undefined do not match it.
		/// </summary>
		Undenfined = 30,
		Unsubscribed = Unsubscribe,
		/// <summary>
		/// None, Unknown and Undefined are all 0, so default(EmailStatusEnum) equals each of them.
		/// </summary>
		None = Undefined,
		Unknown = Undefined,
	}

	/// <summary>
	/// Orders block states from none, through partial, to full.
	/// </summary>
	public enum EmailBlockStatusMasterState {
		Unblocked,
		PartiallyBlocked,
		FullyBlocked
	}
}
