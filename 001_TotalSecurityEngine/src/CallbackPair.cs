/*
 * Packs two ScanHeader delegates, Primary then Secondary, so that when marshalled they become two
 * adjacent function pointers.
 */
using System.Runtime.InteropServices;

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct CallbackPair {

	// Fields
	public ScanHeaderCallback Primary;
	public ScanHeaderSecondaryCallback Secondary;
}
