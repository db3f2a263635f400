/*
 * Compresses one file into a zlib-framed target. Compress opens both files, writes a two-byte
 * header, runs jup, and may rewrite that header depending on efp. It then appends the four-byte
 * checksum, most significant byte first. The Read override feeds source bytes while updating the
 * checksum and remaining count, Write appends to the target, and Reset restarts just after the
 * header. Compress returns false on success and true on failure.
 */
using System;
using System.IO;
using System.Text;

public sealed class ZlibStreamWriter : StreamTransformBase
{
    /// <summary>
    /// Set only when Compress fails; a later successful call leaves old messages in place.
    /// </summary>
    public string[] ErrorMessages;

    private string sourcePath;

    private FileStream sourceStream;

    private BinaryReader reader;

    private uint remaining;

    private uint checksum;

    private string targetPath;

    private FileStream targetStream;

    private BinaryWriter writer;

    /// <summary>
    /// Ten entries indexed by egv() in Compress, so that value must lie in 0 to 9; the entry is
    /// shifted to bit 6 of the header word.
    /// </summary>
    private static int[] levelFlags = new int[]
    {
        0,
        1,
        1,
        1,
        2,
        2,
        2,
        3,
        3,
        3
    };

    public ZlibStreamWriter() : base(6)
    {
    }

    public ZlibStreamWriter(int level) : base(level)
    {
    }

    public bool Compress(string source, string target)
    {
        bool result;
        try
        {
            this.sourcePath = source;
            this.sourceStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
            this.reader = new BinaryReader(this.sourceStream, Encoding.UTF8);
            // The check runs before the target is created, so an oversized source leaves no output
            // file.
            if (this.sourceStream.Length > (long)uint.MaxValue)
            {
                throw new ApplicationException("No support for files over 4GB");
            }
            this.remaining = (uint)this.sourceStream.Length;
            this.checksum = 1u;
            this.targetPath = target;
            this.targetStream = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None);
            this.writer = new BinaryWriter(this.targetStream, Encoding.UTF8);
            int num = 30720 | ZlibStreamWriter.levelFlags[this.egv()] << 6;
            // Adding 31 minus the remainder makes the word divisible by 31, or adds a full 31 when
            // it already is. For example, 30720 | (2 << 6) = 30848 has remainder 3, and adding 28
            // gives 30876, written as bytes 120 and 156.
            num += 31 - num % 31;
            this.writer.Write((byte)(num >> 8));
            this.writer.Write((byte)num);
            this.jup();
            // When efp is 0, the header is overwritten in place from another constant, and the
            // position returns to the end for the trailer.
            if (this.efp == 0)
            {
                this.targetStream.Position = 0L;
                num = (28672 | (ZlibStreamWriter.levelFlags[this.egv()] << 6));
                num += (31 - num % 31);
                this.writer.Write((byte)(num >> 8));
                this.writer.Write((byte)num);
                this.targetStream.Position = this.targetStream.Length;
            }
            this.writer.Write((byte)(this.checksum >> 24));
            this.writer.Write((byte)(this.checksum >> 16));
            this.writer.Write((byte)(this.checksum >> 8));
            this.writer.Write((byte)this.checksum);
            this.reader.Close();
            this.reader = null;
            this.writer.Close();
            this.writer = null;
            result = false;
        }
        catch (Exception ex)
        {
            if (this.reader != null)
            {
                this.reader.Close();
                this.reader = null;
            }
            if (this.writer != null)
            {
                this.writer.Close();
                this.writer = null;
            }
            this.ErrorMessages = ExceptionHelper.GetExceptionStackLines(this, ex);
            result = true;
        }
        return result;
    }

    public override int Read(byte[] buffer, int offset, int count, out bool finished)
    {
        // With 100 remaining and 4096 asked, count becomes 100 and finished is set. The clamped
        // count is returned, not BinaryReader.Read's result.
        count = (count > this.remaining) ? ((int)this.remaining) : count;
        this.remaining -= (uint)count;
        finished = (this.remaining == 0u);
        this.reader.Read(buffer, offset, count);
        this.checksum = Checksum.bys(this.checksum, buffer, offset, count);
        return count;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        this.writer.Write(buffer, offset, count);
    }

    public override void Reset()
    {
        this.sourceStream.Position = 0L;
        this.remaining = (uint)this.sourceStream.Length;
        this.checksum = 1u;
        // Truncating to 2 keeps only the header, and the next Write lands right after it.
        this.targetStream.SetLength(2L);
        this.targetStream.Position = 2L;
    }
}
