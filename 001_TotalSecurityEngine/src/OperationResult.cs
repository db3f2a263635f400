// Types
public enum OperationResult : int {

	// Fields
	Success = 1,
	/// <summary>
	/// The values start at 1, so a default of 0 does not match any member.
	/// </summary>
	Error = 2,
	NoInternet = 3
}
