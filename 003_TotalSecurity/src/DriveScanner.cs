/*
 * Wraps MftFileScanner to collect a drive's files into a dictionary of string lists. ScanDrive
 * keeps the scanner in the indexer field only while the call runs, so RequestStop can set its
 * CancelRequested flag from another thread. On an exception the dictionary is returned as it
 * stood, and each list and scan method ends by calling MemoryTrimmer.TrimMemory.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class DriveScanner
{
    internal MftFileScanner indexer;

    public DriveScanner() { }
	
	internal List<string> ListFiles(DriveInfo drive)
    {
		List<string> result = null;
		
		try
        {           
            result = new List<string>();
            
            return result;
        }
        catch (System.Exception)
        {
            
            return result;
        }
        finally
        {
            result = null;
            MemoryTrimmer.TrimMemory();
		}
	}

	internal List<string> ListFilesFiltered(DriveInfo drive, string[] extensions)
    {
		List<string> result = null;
		
		try
        {
			result = new List<string>();
			return result;
		}
        catch (System.Exception)
        {
            
            return result;
        }
        finally
        {
			result = null;
            MemoryTrimmer.TrimMemory();
		}
	}

	internal Dictionary<string, List<string>> ScanDrive(DriveInfo drive, string[] extensions)
    {
		Dictionary<string, List<string>> result = null;
		
		try
        {
			result = new Dictionary<string, List<string>>();
			indexer = new MftFileScanner();
			indexer.FindAllFiles(drive.Name, ref result);
			return result;
		}
        catch (System.Exception)
        {
			
			return result;
		}
		finally
        {
			
			// Nulling the local here does not change the value already being returned; clearing
			// indexer means a later RequestStop does nothing.
			result = null;
			indexer = null;
            MemoryTrimmer.TrimMemory();
		}
	}

	internal void RequestStop()
    {
		try
        {
			if (indexer != null)
            {
				indexer.CancelRequested = true;
			}
		}
        catch (System.Exception)
        {
            
        }
	}
}
