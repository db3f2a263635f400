/*
 * Holds one definitions version record: a numeric level, the update component it belongs to and a
 * timestamp, each behind a plain getter and setter pair with no validation.
 */
using System;
using TotalSecurityEngine.Base;

public sealed class DefinitionsVersion
{
    public DefinitionsVersion()
    {

    }
    #region Public Methods

    public int GetLevel()
    {
        return _level;
    }

    public void SetLevel(int value)
    {
        _level = value;
    }

    public cEnums.UpdateComponent GetCategory()
    {
        return _category;
    }

    public void SetCategory(cEnums.UpdateComponent value)
    {
        _category = value;
    }

    /// <summary>
    /// Returns DateTime.MinValue until set.
    /// </summary>
    public DateTime GetTimestamp()
    {
        return _timestamp;
    }

    public void SetTimestamp(DateTime value)
    {
        _timestamp = value;
    }

    #endregion

    #region Private Data Members

    private int _level;
    private cEnums.UpdateComponent _category;
    private DateTime _timestamp;

    #endregion

}
