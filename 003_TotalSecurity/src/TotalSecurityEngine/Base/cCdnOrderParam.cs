/*
 * Carries the details of one order: machine, order id, gateway, IP, date, product, user name and
 * email. Each value sits in a plain property with no validation.
 */
using System;
using global::System.Security.Permissions;
namespace TotalSecurityEngine.Base
{
  /// <summary>
  /// A declarative Code Access Security demand that callers hold full trust when the class is used.
  /// </summary>
  [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
  public sealed class cCdnOrderParam
  {
    private string _MachineId;
    private string _OrderId;
    private string _GatewayName;
    private string _IpAdress;
    /// <summary>
    /// Holds DateTime.MinValue until assigned.
    /// </summary>
    private DateTime _OrderDate;
    private string _ProductName;
    private string _Username;
    private string _Email;

    public cCdnOrderParam()
    {
    }

    public string MachineId
    {
      get
      {
        return _MachineId;
      }
      set
      {
        _MachineId = value;
      }
    }

    public string OrderId
    {
      get
      {
        return _OrderId;
      }
      set
      {
        _OrderId = value;
      }
    }

    public string GatewayName
    {
      get
      {
        return _GatewayName;
      }
      set
      {
        _GatewayName = value;
      }
    }

    public string IpAdress
    {
      get
      {
        return _IpAdress;
      }
      set
      {
        _IpAdress = value;
      }
    }

    public DateTime OrderDate
    {
      get
      {
        return _OrderDate;
      }
      set
      {
        _OrderDate = value;
      }
    }

    public string ProductName
    {
      get
      {
        return _ProductName;
      }
      set
      {
        _ProductName = value;
      }
    }

    public string Username
    {
      get
      {
        return _Username;
      }
      set
      {
        _Username = value;
      }
    }

    public string Email
    {
      get
      {
        return _Email;
      }
      set
      {
        _Email = value;
      }
    }
  }
}
