/*
 * Declares the two action kinds, each with BindingName display text, and attaches
 * ActionTypeConverter as the enum's TypeConverter.
 */
using System.ComponentModel;

namespace TotalSecurityEngine.Base {
// Types
[TypeConverter(typeof(ActionTypeConverter))]
public enum eActionTakenType : int {

	// Fields
	[BindingName("Move to Quarantine")]
	MOVETOQUARANTINE = 0,
	[BindingName("Add to Exclusion")]
	EXCLUSION = 1
}

}
