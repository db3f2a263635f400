/*
 * Holds a 32-bit and a 64-bit offset behind getter/setter pairs with no checks, and both read as
 * zero until set.
 */
using System;

public sealed class ScanOffsets
{
	private UInt32 smallOffset;
	private UInt64 largeOffset;

	public ScanOffsets ()
	{
	}

	public UInt32 GetSmallOffset ()
	{
		return this.smallOffset;
	}

	public void SetSmallOffset (UInt32 value)
	{
		this.smallOffset = value;
	}

	public UInt64 GetLargeOffset ()
	{
		return largeOffset;
	}

	public void SetLargeOffset (UInt64 value)
	{
		this.largeOffset = value;
	}
}
