/*
 * Holds the current registration details and keeps them in line with an online activation service.
 * Each online method first checks for internet and returns NoInternet without it. It then calls a
 * ServiceManager operation and maps the returned key status onto the registration details, which
 * are saved through RegionCatalog.Registration. GetActivationStatusOnline skips the network while
 * the last renewal stamp is at most six days old. Exceptions are logged, and the status reached so
 * far is returned.
 */
using System;
using TotalSecurity.ActService;
using TotalSecurityEngine.Base;

public sealed class LicenseManager
{
	/// <summary>The one the program uses; App.Main hands it the licence details.</summary>
	public static readonly LicenseManager Instance = new LicenseManager();

	/// <summary>
	/// Null until set. InstallActivationKeyOnline and ActivateTrialKeyOnDatabase read days
	/// installed from it, so it should be set before they run.
	/// </summary>
	private RegDetails n_RegDetails;
	public LicenseManager()
	{

	}

	public RegDetails GetRegistrationDetails()
	{
		return n_RegDetails;
	}

	public void SetRegistrationDetails(RegDetails value)
	{
		n_RegDetails = value;
	}

	public cServEnumseKeyStatus InstallActivationKeyOnline(string Key, ActivationKeyCode InstallMode)
	{
		cServEnumseKeyStatus rkstatus;
		cRetCode retval = null;
		rkstatus = cServEnumseKeyStatus.None;
		try
		{
			if (!SizeFormatter.IsInternetAvailable())
			{
				return cServEnumseKeyStatus.NoInternet;
			}
			ServiceManager serv = new ServiceManager();
			rkstatus = cServEnumseKeyStatus.None;
			// A return code other than Success gives Unknown. Success with a null result leaves
			// None.
			cServEnumseRetCode retcode = serv.InstallKey(ActivationKeyCode.KeyActivation, Key, GetRegistrationDetails().GetDaysInstalled(), out retval);
			if (retcode == cServEnumseRetCode.Success)
			{
				if (retval != null)
				{
					rkstatus = (cServEnumseKeyStatus)retval.KeyDetails.Status;
					// The held details are replaced with the reloaded stored ones, or with new
					// ones when none were held. The server's register date and key type are then
					// applied to them.
					RegionCatalog.Registration.Reload();
					if (GetRegistrationDetails() == null)
					{
						SetRegistrationDetails(RegionCatalog.Registration.CreateDetails());
					}
					else
					{
						SetRegistrationDetails(RegionCatalog.Registration.GetDetails());
					}

					GetRegistrationDetails().SetRegisterDate(retval.KeyDetails.RegisterDate.GetValueOrDefault());
					GetRegistrationDetails().SetKeyType(retval.KeyDetails.KeyMode.GetValueOrDefault());

					RegionCatalog.Logger.LogInfo("InstallActivationKeyOnline status : {0}", new object[] { rkstatus.ToString() });

					// The details are saved only for the active and registered statuses and for an
					// expired key of type 2. Other statuses keep the new date and type in memory
					// only.
					switch (rkstatus)
					{
						case cServEnumseKeyStatus.None:
						case cServEnumseKeyStatus.Unknown:
							break;
						case cServEnumseKeyStatus.KeyActive:
						case cServEnumseKeyStatus.KeyRegisterSuccess:
						case cServEnumseKeyStatus.KeyAlreadyRegisteredGood:
							GetRegistrationDetails().SetRegStatus(eRegStats.Registered);
							GetRegistrationDetails().SetLicenseDays(retval.KeyDetails.ValidityDays.GetValueOrDefault());
							GetRegistrationDetails().SetRegistrationKey(Key);
							RegionCatalog.Registration.SaveDetails(GetRegistrationDetails());
							// Product details are fetched and saved only after a registered
							// status.
							string json = serv.GetProductDetails();
							RegionCatalog.Registration.SaveProductDetails(json);
							json = string.Empty;
							break;
						case cServEnumseKeyStatus.KeyExpired:
							// Type 2 is the type ReactivateFreeTrialKey gives the trial key. An
							// expired key of any other type leaves the status as it was, and
							// nothing is saved.
							if (GetRegistrationDetails().GetKeyType() != 2)
							{
								break;
							}
							GetRegistrationDetails().SetRegStatus(eRegStats.SubscriptionExpired);
							RegionCatalog.Registration.SaveDetails(GetRegistrationDetails());
							break;
					}
				}
			}
			else
			{
				rkstatus = cServEnumseKeyStatus.Unknown;
				RegionCatalog.Logger.LogInfo("InstallActivationKeyOnline call failed status : {0}", new object[] { rkstatus.ToString() });
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cLicManager|InstallActivationKeyOnline|", ex);
		}
		return rkstatus;
	}

	public cServEnumseKeyStatus GetActivationStatusOnline()
	{
		cRetCode retval = null;
		cServEnumseKeyStatus rkstatus = cServEnumseKeyStatus.None;
		try
		{
			// Reload runs first, but the checks below use the details held here.
			RegionCatalog.Registration.Reload();
			// Without details, or without a Registered status, there is nothing to verify, so
			// KeyActive is returned without contacting the service.
			if (GetRegistrationDetails() == null)
			{
				return cServEnumseKeyStatus.KeyActive;
			}

			if (GetRegistrationDetails().GetRegStatus() != eRegStats.Registered)
			{
				return cServEnumseKeyStatus.KeyActive;
			}


			if (GetRegistrationDetails().GetRenewalDate().HasValue)
			{
				// Example: a renewal stamp 3 days old gives a gap of 3, which is inside 0 to 6, so
				// KeyActive is returned offline. A stamp 7 days old, or one in the future (a
				// negative gap), goes online.
				double timegap = DateTime.Now.Subtract(GetRegistrationDetails().GetRenewalDate().Value).TotalDays;
				if (timegap >= 0.0 && timegap <= 6.0)
				{
					return cServEnumseKeyStatus.KeyActive;
				}
			}

			if (!SizeFormatter.IsInternetAvailable())
			{
				return cServEnumseKeyStatus.NoInternet;
			}

			ServiceManager serv = new ServiceManager();
			rkstatus = cServEnumseKeyStatus.None;
			cServEnumseRetCode retcode = serv.GetActivationStatus(ActivationKeyCode.KeyActivation, GetRegistrationDetails().GetRegistrationKey(), out retval);
			if (retcode == cServEnumseRetCode.Success)
			{
				if (retval != null)
				{
					rkstatus = (cServEnumseKeyStatus)retval.KeyDetails.Status;
					if (GetRegistrationDetails() == null)
					{
						SetRegistrationDetails(RegionCatalog.Registration.CreateDetails());
					}

					GetRegistrationDetails().SetRegisterDate(retval.KeyDetails.RegisterDate.GetValueOrDefault());
					// Invalid, over-used or blacklisted keys fall back to Trial, and expired keys
					// to SubscriptionExpired, both with the server's validity days. Other statuses
					// only refresh the register date.
					switch (rkstatus)
					{
						case cServEnumseKeyStatus.KeyInvalid:
						case cServEnumseKeyStatus.NoOfMachinesExceeded:
						case cServEnumseKeyStatus.KeyBlackListed:
							GetRegistrationDetails().SetRegStatus(eRegStats.Trial);
							GetRegistrationDetails().SetLicenseDays(retval.KeyDetails.ValidityDays.GetValueOrDefault());
							break;
						case cServEnumseKeyStatus.KeyExpired:
							GetRegistrationDetails().SetRegStatus(eRegStats.SubscriptionExpired);
							GetRegistrationDetails().SetLicenseDays(retval.KeyDetails.ValidityDays.GetValueOrDefault());
							break;
						case cServEnumseKeyStatus.KeyActive:
						case cServEnumseKeyStatus.KeyRegisterSuccess:
							break;
					}
					// Stamping the renewal date opens a new six-day offline window for the next
					// call, whatever the status was.
					GetRegistrationDetails().SetRenewalDate(DateTime.Now);
					RegionCatalog.Registration.SaveDetails(GetRegistrationDetails());
					string json = serv.GetProductDetails();
					RegionCatalog.Registration.SaveProductDetails(json);
					json = string.Empty;
				}
			}
			else
			{
				rkstatus = cServEnumseKeyStatus.Unknown;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cLicManager|GetActivationStatusOnline|", ex);
		}
		return rkstatus;
	}

	public cServEnumseKeyStatus CheckKeyExpiredOnline(string Key)
	{
		cRetCode retval = null;
		cServEnumseKeyStatus rkstatus = cServEnumseKeyStatus.None;
		try
		{
			if (!SizeFormatter.IsInternetAvailable())
			{
				return cServEnumseKeyStatus.NoInternet;
			}

			cUserKey paramUserKey = new cUserKey();
			paramUserKey.key = Key;
			// The MAC address is encoded before sending. The status comes from retval.ret, and a
			// failed call leaves None.
			paramUserKey.macadd = Convert.ToString(Serializer.Encode(SizeFormatter.GetMacAddress()));
			ServiceManager serv = new ServiceManager();
			rkstatus = cServEnumseKeyStatus.None;
			cServEnumseRetCode retcode = serv.InstallTrialKey(paramUserKey, out retval);
			if (retcode == cServEnumseRetCode.Success)
			{
				rkstatus = (cServEnumseKeyStatus)retval.ret.Value;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cLicManager|KeyExpiredOnline|", ex);
		}
		return rkstatus;
	}

	public cServEnumseKeyStatus ReactivateFreeTrialKey()
	{
		cRetCode retval = null;
		cServEnumseKeyStatus kretval = cServEnumseKeyStatus.None;
		try
		{
			if (!SizeFormatter.IsInternetAvailable())
			{
				return cServEnumseKeyStatus.NoInternet;
			}
			ServiceManager serv = new ServiceManager();
			kretval = cServEnumseKeyStatus.None;
			// On success the returned status stays None; only a failed call gives Unknown. The
			// details changed here are the ones from Registration.GetDetails, not the copy held in
			// this class.
			cServEnumseRetCode retcode = serv.ReInstallTrialKey(AppHost.TrialKey, out retval);
			if (retcode == cServEnumseRetCode.Success)
			{
				RegionCatalog.Logger.LogInfo("FreeTrialKeyReactivate : {0}", new object[] { "Key Reactivated" });

				// The trial key is marked Registered with key type 2 and a seven-day term starting
				// now, then saved.
				RegionCatalog.Registration.GetDetails().SetRegStatus(eRegStats.Registered);
				RegionCatalog.Registration.GetDetails().SetKeyType(2);
				RegionCatalog.Registration.GetDetails().SetRegistrationKey(AppHost.TrialKey);
				// The date the days remaining count to (003's copy of RegDetails called it InstallDate;
				// the built one's InstallDate is the first run, which the trial's days installed use).
				RegionCatalog.Registration.GetDetails().SetReferenceDate(DateTime.Now);
				RegionCatalog.Registration.GetDetails().SetRegisterDate(DateTime.Now);
				RegionCatalog.Registration.GetDetails().SetDaysRemaining(7);
				RegionCatalog.Registration.GetDetails().SetLicenseDays(7);
				RegionCatalog.Registration.SaveDetails(RegionCatalog.Registration.GetDetails());
			}
			else
			{
				kretval = cServEnumseKeyStatus.Unknown;
				RegionCatalog.Logger.LogInfo("FreeTrialKeyReactivate call failed status : {0}", new object[] { kretval.ToString() });
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cLicManager|InstallActivationKeyOnline|", ex);
		}
		return kretval;
	}

	public cServEnumseKeyStatus ActivateTrialKeyOnDatabase(string oldMac)
	{
		cRetCode retval = null;
		cServEnumseKeyStatus rkstatus = cServEnumseKeyStatus.None;
		try
		{
			if (!SizeFormatter.IsInternetAvailable())
			{
				return cServEnumseKeyStatus.NoInternet;
			}

			cUserActivateSync paramUserKey = new cUserActivateSync();
			paramUserKey.key = AppHost.TrialKey;
			// Sends the current encoded MAC, the old MAC as given and days installed from the held
			// details. The status comes from retval.ret.
			paramUserKey.macaddnew = Convert.ToString(Serializer.Encode(SizeFormatter.GetMacAddress()));
			paramUserKey.macaddold = oldMac;
			paramUserKey.installdays = GetRegistrationDetails().GetDaysInstalled();
			ServiceManager serv = new ServiceManager();
			rkstatus = cServEnumseKeyStatus.None;
			cServEnumseRetCode retcode = serv.UserActivateSync(paramUserKey, out retval);
			if (retcode == cServEnumseRetCode.Success)
			{
				rkstatus = (cServEnumseKeyStatus)retval.ret.Value;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cLicManager|ActivateTrialKeyonDateBases|", ex);
		}
		return rkstatus;
	}
}
