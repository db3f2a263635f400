/*
 * Declares a single-item infected delegate and UlongPair, two ulongs packed into 16 bytes.
 */
using System.Runtime.InteropServices;
using TotalSecurityEngine.Data;

// Delegates
	public delegate void InfectedItemHandler (cInfectedItemData item);

// Types
	[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct UlongPair {

	// Fields
	public ulong First;
	public ulong Second;
}
