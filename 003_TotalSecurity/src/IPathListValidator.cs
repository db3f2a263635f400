/*
 * Contract for checking a list of paths and returning a single yes or no.
 */
using System.Collections.Generic;

public interface IPathListValidator
{
    bool ValidatePaths(IList<string> paths);
}
