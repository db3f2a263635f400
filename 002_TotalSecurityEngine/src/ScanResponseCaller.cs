using System;
using System.Collections.Generic;
using System.ServiceModel;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;

public sealed class ScanResponseCaller
{
	private NamedPipeChannelFactory<IScanResponseService> mGSiteScannerResponse = null;

	public ResultSlot<cEnums.eErrorCodes> ProgressGate = null;

	public ResultSlot<cEnums.eErrorCodes> ItemGate = null;

	public ScanResponseCaller()
	{
		try
		{
			this.ProgressGate = new ResultSlot<cEnums.eErrorCodes>(false);
			this.ItemGate = new ResultSlot<cEnums.eErrorCodes>(false);
			this.mGSiteScannerResponse = new NamedPipeChannelFactory<IScanResponseService>(RegionCatalog.UiCallbackAddress);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cScannerResponseCaller::cScannerResponseCaller : ", ex);
		}
	}

	public cEnums.eErrorCodes RunGuarded<Tinput, Toutput>(Tinput Input, ref ResultSlot<Toutput> outputState, Func<Tinput, cEnums.eErrorCodes> Fx, Toutput timeout_response)
	{
		cEnums.eErrorCodes eErrorCodes = cEnums.eErrorCodes.FAILED;
		bool flag = outputState == null;
		if (flag)
		{
			outputState = new ResultSlot<Toutput>(false);
		}
		bool flag2 = !outputState.RequestLock.TryEnterWriteLock(0);
		cEnums.eErrorCodes result;
		if (flag2)
		{
			result = cEnums.eErrorCodes.REQUEST_ALREADY_IN_PROCESS;
		}
		else
		{
			try
			{
				outputState.Reset();
				eErrorCodes = Fx(Input);
				flag2 = (eErrorCodes != cEnums.eErrorCodes.SUCCESS);
				if (flag2)
				{
					outputState.SetResult(timeout_response);
					result = eErrorCodes;
					return result;
				}
			}
			catch (CommunicationObjectFaultedException communicationException)
			{
				eErrorCodes = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
				RegionCatalog.Logger.LogInfo("UI Service Communication not running:" + communicationException.Message, new object[0]);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("cScannerResponseCaller::BaseFn : ", ex);
			}
			finally
			{
				EnumIterators.ReleaseWriteLockIfHeld(outputState.RequestLock);
			}
			result = eErrorCodes;
		}
		return result;
	}

	public cEnums.eErrorCodes ReportScannerProgress(wcfCommunicationProgress progress)
	{
		cEnums.eErrorCodes result = cEnums.eErrorCodes.NONE;
		try
		{
			result = this.RunGuarded<wcfCommunicationProgress, cEnums.eErrorCodes>(progress, ref this.ProgressGate, (wcfCommunicationProgress input) =>
			{
				IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
				using (service as IDisposable)
				{
					return service.ScannerProgressResponse(input);
				}
			}, cEnums.eErrorCodes.FAILED);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("ScannerProgressResponse", ex);
		}
		return result;
	}

	public cEnums.eErrorCodes ReportInfectedItem(cInfectedItemData sample_data)
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(sample_data, ref this.ItemGate, (cInfectedItemData input) =>
		{
			IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
			using (service as IDisposable)
			{
				return service.InfectedOnAccessFoundResponse(input);
			}
		}, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes SubmitPendingItems()
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(null, ref this.ItemGate, this.SendStopScan, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes ReportInfectedItemWithCode(cInfectedItemData sample_data, int db_id)
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(sample_data, ref this.ItemGate, (cInfectedItemData input) =>
		{
			IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
			using (service as IDisposable)
			{
				return service.InfectedItemFoundResponse(input, db_id);
			}
		}, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes ReportCleanedItems(cCleanInfectedItems sample_data)
	{
		cEnums.eErrorCodes result = this.RunGuarded<cCleanInfectedItems, cEnums.eErrorCodes>(sample_data, ref this.ItemGate, (cCleanInfectedItems input) =>
		{
			IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
			using (service as IDisposable)
			{
				return service.FileDeleteResponse(input);
			}
		}, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes StartItemOperation()
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(null, ref this.ItemGate, this.SendItemOperation, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes ReportInfectedItemBatch(List<cInfectedItemData> setup)
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(null, ref this.ItemGate, (cInfectedItemData input) =>
		{
			IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
			using (service as IDisposable)
			{
				return service.InfectedOnAccessDeleteResponse(setup);
			}
		}, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes StartItemRemoval()
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(null, ref this.ItemGate, this.SendFinishClean, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes StartItemRestore()
	{
		cEnums.eErrorCodes result = this.RunGuarded<cInfectedItemData, cEnums.eErrorCodes>(null, ref this.ItemGate, this.SendOnAccessStart, cEnums.eErrorCodes.FAILED);
		return result;
	}

	public cEnums.eErrorCodes ReportUsbProgress(wcfUSBProgress progress)
	{
		cEnums.eErrorCodes result = cEnums.eErrorCodes.NONE;
		try
		{
			result = this.RunGuarded<wcfUSBProgress, cEnums.eErrorCodes>(progress, ref this.ProgressGate, (wcfUSBProgress input) =>
			{
				IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
				using (service as IDisposable)
				{
					return service.USBScannerProgressResponse(input);
				}
			}, cEnums.eErrorCodes.FAILED);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("ScannerProgressResponse", ex);
		}
		return result;
	}

	private cEnums.eErrorCodes SendStopScan(cInfectedItemData sample_data)
	{
		IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
		cEnums.eErrorCodes result;
		IDisposable disposable = service as IDisposable;
		try
		{
			result = service.StopScanResponse();
		}
		finally
		{
			bool flag = disposable != null;
			if (flag)
			{
				disposable.Dispose();
			}
		}
		return result;
	}

	private cEnums.eErrorCodes SendItemOperation(cInfectedItemData sample_data)
	{
		IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
		cEnums.eErrorCodes result;
		IDisposable disposable = service as IDisposable;
		try
		{
			result = service.FinishScanResponse();
		}
		finally
		{
			bool flag = disposable != null;
			if (flag)
			{
				disposable.Dispose();
			}
		}
		return result;
	}

	private cEnums.eErrorCodes SendFinishClean(cInfectedItemData sample_data)
	{
		IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
		cEnums.eErrorCodes result;
		IDisposable disposable = service as IDisposable;
		try
		{
			result = service.FinishCleanResponse();
		}
		finally
		{
			bool flag = disposable != null;
			if (flag)
			{
				disposable.Dispose();
			}
		}
		return result;
	}

	private cEnums.eErrorCodes SendOnAccessStart(cInfectedItemData sample_data)
	{
		IScanResponseService service = this.mGSiteScannerResponse.CreateChannel();
		cEnums.eErrorCodes result;
		IDisposable disposable = service as IDisposable;
		try
		{
			result = service.OnAccessStartResponse();
		}
		finally
		{
			bool flag = disposable != null;
			if (flag)
			{
				disposable.Dispose();
			}
		}
		return result;
	}
}
