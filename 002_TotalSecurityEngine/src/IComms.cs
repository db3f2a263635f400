using System;

using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;
using System.Collections.Generic;

/// <summary>
/// A delegate which is used to signal about the event of a file being added to infected items during scanning process
/// </summary>
public delegate void InfectedItemFoundHandler(cInfectedItemData input, Int32 nItemFound);

/// <summary>
/// A delegate which is used to signal about the progress of scanning process
/// </summary>
public delegate void ProgressHandler(wcfCommunicationProgress input);

public delegate void UsbProgressHandler(wcfUSBProgress input);

public delegate void CleanItemCallback(cCleanInfectedItems oInfectedItemData);

/// <summary>
/// Carries the list of items that were cleaned in one batch.
/// </summary>
public delegate void InfectedItemsListHandler(List<cInfectedItemData> nCleanedItem);

public delegate void InfectedItemHandler(cInfectedItemData output);

public delegate void CompletedHandler();

public delegate void ActionCallback();
