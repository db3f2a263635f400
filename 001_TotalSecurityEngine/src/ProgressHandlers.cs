/*
 * Declares delegates for a list of infected items and for wcfCommunicationProgress and
 * wcfUSBProgress updates.
 */
using System.Collections.Generic;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;

// Delegates
	public delegate void InfectedItemsHandler (List<cInfectedItemData> items);
	public delegate void CommunicationProgressHandler (wcfCommunicationProgress progress);
	public delegate void UsbProgressHandler (wcfUSBProgress progress);
