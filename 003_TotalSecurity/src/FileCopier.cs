/*
 * Copies one file to another by running the inherited Inflate step between a read stream on the
 * source and a newly created destination file. Copy opens both ends and records TotalLength,
 * ReadBytes hands out the source bytes not yet given, and WriteBytes appends to the destination.
 * Copy then closes both ends and stores the destination length in BytesWritten. It returns false
 * when it finishes and true when an exception was caught, with the stack lines left in Errors.
 */
using System;
using System.Text;
using System.IO;

public sealed class FileCopier : Inflater
{
    public string[] Errors;
    public uint TotalLength;
    public uint BytesWritten;
    private string extractFilePath;
    private FileStream extractFileStream;
    private BinaryReader extractFileReader;
    /// <summary>
    /// Countdown of source bytes not yet handed out; ReadBytes lowers it by each clamped request.
    /// </summary>
    private uint extractFileBytesLeft;
    private string compressFilePath;
    private FileStream compressFileStream;
    private BinaryWriter compressFileWriter;

    public FileCopier()
    {
    }

    public bool Copy(string sourceFilePath, string destinationFilePath)
    {
        try
        {
            extractFilePath = sourceFilePath;
            extractFileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            extractFileReader = new BinaryReader(extractFileStream, Encoding.UTF8);
            // Lengths are held in uint, so a source above 4,294,967,295 bytes is refused before
            // the destination file is created.
            if (extractFileStream.Length > UInt32.MaxValue)
            {
                throw new ApplicationException("No support for files over 4GB");
            }
            extractFileBytesLeft = (UInt32)extractFileStream.Length;
            TotalLength = extractFileBytesLeft;

            compressFilePath = destinationFilePath;
            compressFileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
            compressFileWriter = new BinaryWriter(compressFileStream, Encoding.UTF8);


            Inflate();

            extractFileReader.Close();
            extractFileReader = null;

            // Read before Close, because closing the writer also closes the stream; this replaces
            // the running total that WriteBytes kept.
            BytesWritten = (UInt32)compressFileStream.Length;
            compressFileWriter.Close();
            compressFileWriter = null;
            return false;
        }
        catch (Exception ex)
        {
            // Closes whichever of the two ends had been opened before the failure; closing a
            // reader or writer also closes its FileStream.
            if (extractFileReader != null)
            {
                extractFileReader.Close();
                extractFileReader = null;
            }
            if (compressFileWriter != null)
            {
                compressFileWriter.Close();
                compressFileWriter = null;
            }
            Errors = ExceptionHelper.GetExceptionStackLines(this, ex);
            return true;
        }
    }
    public override int ReadBytes(byte[] buffer, int outBufferOffset, int bytesToExtract, out bool isWorkDone)
    {
        // Clamp to what is left: with 10 bytes left and 4096 asked, 10 are read, the counter drops
        // to 0 and isWorkDone is true on this same call. The counter drops by the clamped request,
        // not by the count Read returns.
        bytesToExtract = bytesToExtract > extractFileBytesLeft ? (int)extractFileBytesLeft : bytesToExtract;

        extractFileBytesLeft -= (uint)bytesToExtract;
        isWorkDone = extractFileBytesLeft == 0;
        return extractFileReader.Read(buffer, outBufferOffset, bytesToExtract);
    }
    public override void WriteBytes(byte[] buffer, int outBufferOffset, int writeBytes)
    {
        compressFileWriter.Write(buffer, outBufferOffset, writeBytes);
        BytesWritten += (uint)writeBytes;
    }
}
