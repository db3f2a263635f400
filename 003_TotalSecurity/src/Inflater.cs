using System;

/// <summary>
/// Inflates deflate compressed data. Input and output are supplied by
/// overriding ReadBytes and WriteBytes.
/// </summary>
public partial class Inflater
{
	/* order in which the code length code lengths are stored */
	static private readonly int[] codeLengthOrder = {16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15};

	/* copy lengths for literal codes 257..285 */
	static private readonly int[] lengthBase = {3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17,
		19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258};

	/* extra bits for literal codes 257..285 */
	static private readonly int[] lengthExtraBits = {0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
		 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0};

	/* copy offsets for distance codes 0..29 */
	static private readonly int[] distanceBase = {1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97,
		129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073,
		4097, 6145, 8193, 12289, 16385, 24577};

	/* extra bits for distance codes 0..29 */
	static private readonly int[] distanceExtraBits = {0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5,
		 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13};

	/* buffer holding the compressed input */
	private readonly byte[] inputBuffer;

	private int inputIndex;
	private int inputLength;
	private bool endOfInput;				// set by ReadBytes when end of data reached

	private uint bitBuffer;			/* bit buffer */
	private int bitCount;			/* number of bits in bit buffer */

	/* keeps the most recently uncompressed bytes until they are flushed to output */
	private readonly byte[] window;

	/* the number of bytes of uncompressed data which are ready to be flushed */
	private int windowIndex;

	/* code lengths of the code length alphabet */
	private readonly byte[] codeLengthLengths;

	/*  storage for code length array */
	private readonly byte[] codeLengths;

	private HuffmanTree codeLengthTree;
	private HuffmanTree literalTree;
	private HuffmanTree distanceTree;

	public Inflater() 
	{
		// The input buffer and the output window are 1 MiB (1048576 bytes) each. The ReadBytes
		// counts and the refill arithmetic assume this size.
		inputBuffer = new byte[1048576];
		window = new byte[1048576];
		codeLengthLengths = new byte[19];
		codeLengths = new byte[316];
		// Trees are created once and rebuilt for each block.
		codeLengthTree = new HuffmanTree(HuffmanKind.CodeLength);
		literalTree = new HuffmanTree(HuffmanKind.Literal);
		distanceTree = new HuffmanTree(HuffmanKind.Distance);
	}

	/// <summary>
	/// Inflates the whole input stream and writes the uncompressed data to output
	/// </summary>
	public void Inflate() 
	{
		this.inputIndex = 0;

		/* Load data frame into input buffer */
		this.bitBuffer = 0;
		this.bitCount = 0;

		this.inputLength = ReadBytes(inputBuffer, 0, 1048576, out endOfInput);

		this.windowIndex = 0;
		bool lastBlock = false;

		while (!lastBlock) 
		{
			int header;
			// 3-bit block header: bit 0 marks the final block and bits 1–2 give the type. For
			// example, 3 (011b) is a final fixed block; type 3 reaches the default case.
			header = GetBits(3);

			if ((header & 1) != 0) 
			{
				lastBlock = true;
			}

			switch ((BlockType) (header >> 1))
			{
					case BlockType.Stored:
					InflateStored();
					break;
					case BlockType.Fixed:
					literalTree.UseLiteralTable();
					distanceTree.UseLiteralTable();
					InflateCodes(true);
					break;
					case BlockType.Dynamic:
					ReadDynamicTrees();
					literalTree.UseDistanceTable();
					distanceTree.UseDistanceTable();
					InflateCodes(false);
					break;
					default:
					throw new System.ApplicationException("Unknown block type");
			}
		}
		// Writes everything still held in the window, including the last 32 KiB.
		FlushWindow(true);
	}

	/// <summary>
	/// Copies the input stream to output until the end is reached
	/// </summary>
	public void CopyAll() 
	{
		// Passes the input through unchanged, chunk by chunk, until ReadBytes reports the end.
		endOfInput = false;
		while (!endOfInput) 
		{
			this.inputLength = ReadBytes(inputBuffer, 0, 1048576, out endOfInput);
			WriteBytes(inputBuffer, 0, inputLength);
		}
	}

	private void InflateStored() 
	{
		int length;
		/* Stored block */
		bitBuffer >>= bitCount & 7; bitCount &= ~7;	// go to byte boundary

		// LEN must be followed by its ones' complement NLEN. For example, LEN 0x0010 requires NLEN
		// 0xFFEF.
		length = Get16Bits(); // get length
		if (Get16Bits() != (length ^ 65535)) 
		{
			throw new System.ApplicationException("Stored block length in error");
		}

		// Refills first so that the whole stored block lies in inputBuffer.
		if (inputIndex + length > this.inputLength) 
		{
			RefillInput(length);
		}

		// Flushes first so that the window has room for the block.
		if (windowIndex + length > window.Length) 
		{
			FlushWindow(false);
		}

		Array.Copy(inputBuffer, this.inputIndex, window, windowIndex, length);
		windowIndex += length;
		inputIndex += length;
	}

	/// <summary>
	/// Read next 16 bits from input buffer (little endian)
	/// </summary>
	/// <returns></returns>
	private int Get16Bits() {
		int i;
		// Little endian: bytes 0x34 then 0x12 give 0x1234. Byte alignment leaves 0, 8 or 16 queued
		// bits.
		if (this.bitCount >= 16) 
		{
			i = (int) this.bitBuffer & 0xffff;
			this.bitBuffer >>= 16;
			this.bitCount -= 16;
			return i;
		}

		if (this.bitCount >= 8) 
		{				// we will need to read only 1 byte
			i = (int) this.bitBuffer;
			this.bitBuffer = 0;
			this.bitCount =0;
		} 
		else 
		{
			i = ReadByte();
			if (i < 0) 
			{
				throw new System.ApplicationException("Unexpected end of file (Get16Bits)");
			}
		}

		int s = ReadByte();
		if (s < 0) 
		{
			throw new System.ApplicationException("Unexpected end of file (Get16Bits)");
		}
		return (s << 8) | i;
	}

	private void RefillInput(int needed) {
		if (endOfInput)
			throw new System.ApplicationException("Premature end of file reading zip header");

		// Keeps the unread tail from an 8-aligned offset and moves it to the front. For example,
		// inputIndex 1000013 becomes 5 with the tail starting at 1000008. Throws if the tail plus
		// new data is still short.
		int start = this.inputIndex & ~7;
		Array.Copy(this.inputBuffer, start, this.inputBuffer, 0, this.inputLength - start);
		this.inputIndex &= 7;
		this.inputLength = this.inputLength - start + ReadBytes(this.inputBuffer, this.inputLength - start, 1048576 - (this.inputLength - start), out endOfInput);
		if (this.inputIndex + needed > this.inputLength) throw new System.ApplicationException("Premature end of file reading zip header");
	}

	/// <summary>
	/// Decodes a block with the current Huffman trees
	/// </summary>
	/// <param name="fixedTrees"></param>
	void InflateCodes(bool fixedTrees)
	{
		while (true)
		{
			int symbol = DecodeSymbol(literalTree);

			// Symbols 0–255 are literal bytes, 256 ends the block, and 257–285 are lengths.
			if (symbol < 256)
			{
				// we might fill the huge output buffer here
				if (this.windowIndex == 1048576)
					FlushWindow(false);

				this.window[this.windowIndex++] = (byte) symbol;

				continue;
			}

			if (symbol == 256)
			{
				// end of block
				return;
			}

			// Symbols 257–285 map to table index 0–28. For example, 266 gives index 9, base 13
			// plus 1 extra bit, so a length of 13 or 14.
			symbol -= 257;
			// length code - must be at lease 257 here as 0..255 would have been handled in the previous cond.
			int length = lengthBase[symbol];

			int extraBits;

			extraBits = lengthExtraBits[symbol];
			if (extraBits > 0)
			{
				length += GetBits(extraBits);		// get extra bits
			}

			//Decode distance
			symbol = DecodeSymbol(distanceTree);
			// For example, distance code 4 gives base 5 plus 1 extra bit, so a distance of 5 or 6.
			int distance = distanceBase[symbol];
			extraBits = distanceExtraBits[symbol];
			if (extraBits > 0)
			{
				distance += GetBits(extraBits);	// get extra bits
			}

			//Copy match data
			if (this.windowIndex + length > 1048576)
				FlushWindow(false);
			// Source and target overlap when length > distance. Array.Copy moves only the first
			// distance bytes and the loop repeats the pattern byte by byte. For example, distance
			// 1 and length 5 repeat the last byte five times.
			int copyLength = length > distance ? distance : length;
			Array.Copy(this.window, this.windowIndex - distance, this.window, this.windowIndex, copyLength);
			this.windowIndex += copyLength;
			if (length > distance)
			{
				int end = this.windowIndex + length - distance;
				while (this.windowIndex < end)
				{
					this.window[this.windowIndex] = this.window[this.windowIndex - distance];
					this.windowIndex++;
				}
			}
		}
	}

	/// <summary>
	/// Flush data from window buffer to output
	/// </summary>
	/// <param name="all"></param>
	private void FlushWindow(bool all) 
	{
		// A partial flush keeps at least the last 0x8000 bytes (the largest deflate distance) so
		// back-references still resolve, and the count is rounded down to a multiple of 8. For
		// example, windowIndex 1048576 flushes 1015808 and keeps 32768.
		int count = all ? this.windowIndex : (this.windowIndex - 0x8000 & ~7);
		WriteBytes(this.window, 0, count); /* flush uncompressed data to output */
		windowIndex -= count;
		Array.Copy(this.window, count, this.window, 0, this.windowIndex);
	}

	/// <summary>
	/// Reads the Huffman trees of a block with dynamic Huffman trees
	/// </summary>
	void ReadDynamicTrees() 
	{
		// Header counts: 257–288 literal/length codes, 1–32 distance codes and 4–19 code-length
		// codes.
		int i, j, k;

		/* Literal/length and distance code lengths */
		// get literal bit lengths list (5 Bits)
		int literalCount = GetBits(5) + 257;
		// get distance bit lengths list (5 Bits)
		int distanceCount = GetBits(5) + 1;
		int codeLengthCount = GetBits(4) + 4;

		// Cleared so that code-length symbols absent from the header get length 0.
		System.Array.Clear(codeLengthLengths, 0, codeLengthLengths.Length);
		for (i = 0; i < codeLengthCount; i++) 
		{
			// Each length is 3 bits, stored in the permuted order of codeLengthOrder.
			codeLengthLengths[codeLengthOrder[i]] = (byte) GetBits(3);
		}

		codeLengthTree.BuildTable(codeLengthLengths, 0, codeLengthLengths.Length);			// literal/distance lengths (for pseudo) tree

		int totalCount = literalCount + distanceCount;

		// get decoding tree from RLE encoded bit length lists

		System.Array.Clear(codeLengths, 0, codeLengths.Length);

		byte lastLength = 0;
		i = 0;

		// Literal and distance lengths decode as one run, so a repeat may cross the boundary
		// between them.
		while (i < totalCount) 
		{
			k = DecodeSymbol(codeLengthTree);		// literal/distance lengths (for pseudo) decoding Huffman tree

			switch (k) 
			{
				// 16 repeats the previous length 3–6 times, 17 writes 3–10 zeros and 18 writes
				// 11–138 zeros. Values 0–15 are lengths, and only these update lastLength.
				case 16:
				for (j = GetBits(2) + 3; j > 0; j--)
					codeLengths[i++] = lastLength;
				break;
				case 17:
				for (j = GetBits(3) + 3; j > 0; j--)
					codeLengths[i++] = 0;
				break;
				case 18:
				for (j = GetBits(7) + 11; j > 0; j--)
					codeLengths[i++] = 0;
				break;
				default:
				codeLengths[i++] = lastLength = (byte) k;
				break;
			}
		}
		literalTree.UseDistanceTable();
		literalTree.BuildTable(codeLengths, 0, literalCount);

		distanceTree.UseDistanceTable();
		distanceTree.BuildTable(codeLengths, literalCount, distanceCount);
	}

	/// <summary>
	/// Read and return next uint8 in encoded stream
	/// </summary>
	/// <returns>Next byte in stream</returns>
	private int ReadByte() {
		// Returns -1 only once the buffer is used up and the end was already reported. A refill
		// that returns 0 bytes throws.
		if (this.inputIndex == this.inputLength) {
			if (endOfInput)
				return -1;

			this.inputLength = ReadBytes(this.inputBuffer, 0, 1048576, out endOfInput);
			if (this.inputLength == 0)
				throw new System.ApplicationException("Premature end of file reading zip header");
			this.inputIndex = 0;
		}

		return this.inputBuffer[this.inputIndex++];
	}

	/// <summary>
	/// Read rightmost n (max. 25) bits and remove those bits from the buffer
	/// </summary>
	/// <param name="count"></param>
	/// <returns></returns>
	private int GetBits(int count) {
		int i;
		// Tops the buffer up to at least 25 bits unless input ends. Each added byte sits above the
		// queued bits, so bits stay in stream order.
		while (this.bitCount <= 24) 
		{
			i = ReadByte();
			if (i < 0) break;
			this.bitBuffer |= (uint) i << this.bitCount;
			this.bitCount += 8;
		}

		if (count > this.bitCount)
		{
			throw new System.ApplicationException("Peek Bits: Premature end of file");
		}

		// For example, count 3 gives mask 0b111, the lowest 3 bits.
		int value = (int) this.bitBuffer & ((1 << count) - 1);
		/* adjust buffer contents */
		this.bitBuffer >>= count;
		this.bitCount -= count;

		return value;
	}

	/// <summary>
	/// Decode next symbol
	/// </summary>
	/// <param name="tree"></param>
	/// <returns></returns>
	private int DecodeSymbol(HuffmanTree tree) {
		int i;
		while (this.bitCount <= 24) 
		{
			i = ReadByte();
			if (i < 0)
				break;
			this.bitBuffer |= (uint) i << this.bitCount;
			this.bitCount += 8;
		}

		int entry;
		int tableBits = tree.TableBits;
		// TableBits acts as a power of two: minus one, it masks the first lookup. A positive entry
		// is a node index, and the doubled value then tests one further bit per step. A negative
		// entry is a leaf.
		entry = tree.Table[(int) this.bitBuffer & (tableBits - 1)];
		for (; entry > 0 && tableBits < 0x10000; entry = i, tableBits <<= 1)
		{
			i = (this.bitBuffer & tableBits) == 0 ?
				tree.Table[entry] :
			tree.Table[entry + 1];
		}

		if (entry >= 0) 
		{
			throw new System.ApplicationException("Error decoding the compressed bit stream (decoding tree error)");
		}

		// A leaf packs symbol << 4 | code length. For example, ~entry = (65 << 4) | 7 decodes
		// symbol 65 using 7 bits.
		entry = ~entry;
		int usedBits = (entry & 15);	// number of bits

		this.bitBuffer >>= usedBits;
		this.bitCount -= usedBits;

		// A negative count means the code consumed bits past the end of input.
		if (this.bitCount < 0) {
			throw new System.ApplicationException("Error decoding the compressed bit stream (premature end of file)");
		}

		i = entry;

		return i >> 4;
	}

	/// <summary>
	/// Reads compressed input; to be supplied by a derived class.
	/// </summary>
	/// <param name="buffer"></param>
	/// <param name="offset"></param>
	/// <param name="count"></param>
	/// <returns></returns>
	public virtual int ReadBytes(byte[] buffer, int offset, int count, out bool endReached) 
	{
		// Overrides must copy at most count bytes into buffer at offset, return how many were
		// copied, and set endReached once no data remains.
		throw new System.ApplicationException("ReadBytes routine is missing");
	}

	/// <summary>
	/// Writes uncompressed output; to be supplied by a derived class.
	/// </summary>
	/// <param name="buffer"></param>
	/// <param name="offset"></param>
	/// <param name="count"></param>
	public virtual void WriteBytes(byte[] buffer, int offset, int count) 
	{
		throw new System.ApplicationException("WriteBytes routine is missing");
	}
}

/// <summary>
/// Block types of the deflate format (the two bits after the last-block bit).
/// </summary>
internal enum BlockType
{
	/// <summary>
	/// Values match the 2-bit type field of the block header.
	/// </summary>
	Stored = 0,
	Fixed = 1,
	Dynamic = 2
}
