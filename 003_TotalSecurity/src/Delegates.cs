/*
 * Delegate types for events raised to the user interface: a plain notification, clean completion,
 * deleted or on-access infected items, scan and USB scan progress, and a current/total count pair.
 */
using System.Collections.Generic;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;

public delegate void NotifyHandler();

public delegate void CleanCompletedHandler(cCleanInfectedItems items);

public delegate void InfectedItemsDeletedHandler(List<cInfectedItemData> items);

public delegate void InfectedOnAccessHandler(cInfectedItemData item);

public delegate void ScanProgressHandler(wcfCommunicationProgress progress);

public delegate void ActionHandler();

public delegate void UsbScanProgressHandler(wcfUSBProgress progress);

public delegate void ProgressChangedHandler(int current, int total);

public delegate void CommunicationProgressHandler(wcfCommunicationProgress progress);
