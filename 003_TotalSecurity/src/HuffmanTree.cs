/*
 * Builds lookup tables for decoding deflate (RFC 1951) Huffman codes from a list of code lengths.
 * Codes are assigned canonically as left-aligned 16-bit values, then bit-reversed so they index
 * the table in the order bits are read, lowest first. Codes no longer than the root width fill the
 * root directly. Longer codes hang off a root entry as a binary tree of slot pairs allocated after
 * the root. Leaves store ~(symbol << 4 | length), always negative, links store a positive slot
 * index, and 0 marks an empty slot.
 */
using System;

public sealed class HuffmanTree
{
    public int[] Table;

    /// <summary>
    /// Number of root entries, 1 &lt;&lt; rootBits, set by BuildTable.
    /// </summary>
    public int TableBits;

    private int[] _literalTable;

    private int _literalBits;

    private int[] _distanceTable;

    private int[] _bitLengthCount = new int[16];

    private int[] _nextCode = new int[16];

    public HuffmanTree(HuffmanKind kind)
    {
        byte[] lengths;
        int index;
        switch (kind)
        {
            case HuffmanKind.Literal:
                // Fixed literal/length lengths: 0-143 get 8 bits, 144-255 get 9, 256-279 get 7 and
                // 280-287 get 8. With 9 as the longest, the 512-entry root holds every code.
                lengths = new byte[288];
                index = 0;
                while (index < 144)
                    lengths[index++] = 8;
                while (index < 256)
                    lengths[index++] = 9;
                while (index < 280)
                    lengths[index++] = 7;
                while (index < 288)
                    lengths[index++] = 8;
                Table = new int[512];
                BuildTable(lengths, 0, lengths.Length);
                _literalTable = Table;
                _literalBits = TableBits;
                // Allocated empty; UseDistanceTable switches Table to it for a later BuildTable.
                _distanceTable = new int[1024];
                break;

            case HuffmanKind.Distance:
                // All 32 fixed distance codes are 5 bits, so each symbol gets exactly one of the
                // 32 entries; symbol 1, code 00001, lands at index 16.
                lengths = new byte[32];
                for (index = 0; index < 32; index++)
                    lengths[index] = 5;
                Table = new int[32];
                BuildTable(lengths, 0, lengths.Length);
                _literalTable = Table;
                _literalBits = TableBits;
                _distanceTable = new int[575];
                break;

            case HuffmanKind.CodeLength:
                Table = new int[128];
                break;
        }
    }

    public void UseLiteralTable()
    {
        Table = _literalTable;
        TableBits = _literalBits;
    }

    /// <summary>
    /// TableBits is left unchanged until the next BuildTable sets it.
    /// </summary>
    public void UseDistanceTable()
    {
        Table = _distanceTable;
    }

    /// <summary>
    /// Lengths must be 0 to 15, and Table needs room for the root plus two slots for each extra
    /// tree node.
    /// </summary>
    public void BuildTable(byte[] lengths, int offset, int count)
    {
        Array.Clear(_bitLengthCount, 0, _bitLengthCount.Length);
        for (int i = 0; i < count; i++)
            _bitLengthCount[lengths[offset + i]]++;

        int code = 0;
        for (int bits = 1; bits <= 15; bits++)
        {
            _nextCode[bits] = code;
            code += _bitLengthCount[bits] << (16 - bits);
        }

        int maxBits = 15;
        while (_bitLengthCount[maxBits] == 0)
            maxBits--;

        int rootBits = Math.Min(9, maxBits);
        TableBits = 1 << rootBits;
        Array.Clear(Table, 0, Table.Length);

        int nextFree = TableBits;
        for (int symbol = 0; symbol < count; symbol++)
        {
            int length = lengths[offset + symbol];
            if (length == 0)
                continue;

            int reversed = BitUtils.ReverseBits(_nextCode[length]);
            // Example: literal symbol 256, length 7, code 0 gives ~(4096 | 7) = -4104.
            int entry = ~(symbol << 4 | length);

            if (length < rootBits)
            {
                // A short code repeats every 2^length entries, so any bits read past it still hit
                // the same leaf; symbol 256 fills entries 0, 128, 256 and 384.
                int step = 1 << length;
                for (int index = reversed; index < TableBits; index += step)
                    Table[index] = entry;
            }
            else if (length == rootBits)
            {
                Table[reversed] = entry;
            }
            else
            {
                // The low root bits pick the root entry, which points at a slot pair. Each further
                // bit picks the first or second slot of a pair, creating pairs as needed, and the
                // final bit picks the slot that takes the leaf.
                int rootIndex = reversed & (TableBits - 1);
                int node = Table[rootIndex];
                if (node == 0)
                {
                    Table[rootIndex] = nextFree;
                    node = nextFree;
                    nextFree += 2;
                }

                int lastBit = 1 << (length - 1);
                for (int bit = TableBits; bit != lastBit; bit <<= 1)
                {
                    if ((reversed & bit) != 0)
                        node++;

                    int child = Table[node];
                    if (child > 0)
                    {
                        node = child;
                    }
                    else
                    {
                        Table[node] = nextFree;
                        node = nextFree;
                        nextFree += 2;
                    }
                }

                if ((reversed & lastBit) != 0)
                    node++;
                Table[node] = entry;
            }

            // Steps to the next canonical code of this length; for length 5 this adds 0x0800.
            _nextCode[length] += 1 << (16 - length);
        }
    }
}

/// <summary>
/// The three code sets of a deflate block.
/// </summary>
public enum HuffmanKind
{
    Literal,
    Distance,
    CodeLength
}

internal static class BitUtils
{
    /// <summary>
    /// Reverses the low 16 bits, so a left-aligned 16-bit code becomes the low-bit-first index the
    /// decoder reads: 0x8000 gives 1.
    /// </summary>
    public static int ReverseBits(int value)
    {
        int result = 0;
        for (int bit = 0; bit < 16; bit++)
        {
            // Bit b of value moves to bit 15 - b; bits above 15 are ignored.
            result = result << 1 | value >> bit & 1;
        }
        return result;
    }
}
