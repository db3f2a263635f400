/*
 * Queries and changes browser extension states by sending text commands through a CommandRunner
 * against the file path from AppHost.dch, then reading the JSON string under the reply's "data"
 * key. StartWebScan resets Results, runs the all-browser query and passes each parsed record to a
 * ScanState along with the Registry's items. FixAllExtensionIssues walks existing results through
 * a FixAllContext. Callers subscribe to callbacks through Add/Remove pairs that build multicast
 * delegate fields, and switch methods map statuses to actions, toggled states and codes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TotalSecurityEngine.WebBase;

public sealed partial class WebScanner : ScanCooldown
{
	public List<WebScanResult> Results = new List<WebScanResult>();

	/// <summary>
	/// Its jfy() list is handed to the ScanState of each scan that gets a reply.
	/// </summary>
	public ResultRegistry Registry = new ResultRegistry();

	private bool showProgress;

	private bool stopOnError;

	private BackgroundWorker worker;

	/// <summary>
	/// All four options default to true, but CountEnabledOptions counts only the first three, so
	/// the fourth does not affect StartWebScan's early exit.
	/// </summary>
	private bool scanOption1 = true;

	private bool scanOption2 = true;

	private bool scanOption3 = true;

	private bool scanOption4 = true;

	/// <summary>
	/// Handler fields stay null until something is added, so each raise in this class checks for
	/// null first.
	/// </summary>
	private ProgressHandler progressHandler;

	private ActionHandler actionHandler;

	private ResultHandler resultHandler;

	private CountChangedHandler countHandler;

	private BusyChangedHandler busyHandler;

	private CompletedHandler completedHandler;

	private CommandRunner commandRunner = new CommandRunner();

	private ResultIndexHandler indexedResultHandler;

	public bool ScanOption1()
	{
		return this.scanOption1;
	}

	public void ScanOption1(bool value)
	{
		this.scanOption1 = value;
	}

	public bool ScanOption2()
	{
		return this.scanOption2;
	}

	public void ScanOption2(bool value)
	{
		this.scanOption2 = value;
	}

	public bool ScanOption3()
	{
		return this.scanOption3;
	}

	public void ScanOption3(bool value)
	{
		this.scanOption3 = value;
	}

	public bool ScanOption4()
	{
		return this.scanOption4;
	}

	public void ScanOption4(bool value)
	{
		this.scanOption4 = value;
	}

	public void AddProgressHandler(ProgressHandler handler)
	{
		// Delegate.Combine appends, so adding a handler twice makes it run twice; Delegate.Remove
		// drops the last matching entry and yields null once empty. The other pairs follow the
		// same rule.
		this.progressHandler = (ProgressHandler)Delegate.Combine(this.progressHandler, handler);
	}

	public void RemoveProgressHandler(ProgressHandler handler)
	{
		this.progressHandler = (ProgressHandler)Delegate.Remove(this.progressHandler, handler);
	}

	public void AddActionHandler(ActionHandler handler)
	{
		this.actionHandler = (ActionHandler)Delegate.Combine(this.actionHandler, handler);
	}

	public void RemoveActionHandler(ActionHandler handler)
	{
		this.actionHandler = (ActionHandler)Delegate.Remove(this.actionHandler, handler);
	}

	public void AddCompletedHandler(CompletedHandler handler)
	{
		this.completedHandler = (CompletedHandler)Delegate.Combine(this.completedHandler, handler);
	}

	public void RemoveCompletedHandler(CompletedHandler handler)
	{
		this.completedHandler = (CompletedHandler)Delegate.Remove(this.completedHandler, handler);
	}

	public void AddResultHandler(ResultHandler handler)
	{
		this.resultHandler = (ResultHandler)Delegate.Combine(this.resultHandler, handler);
	}

	public void RemoveResultHandler(ResultHandler handler)
	{
		this.resultHandler = (ResultHandler)Delegate.Remove(this.resultHandler, handler);
	}

	public void AddCountHandler(CountChangedHandler handler)
	{
		this.countHandler = (CountChangedHandler)Delegate.Combine(this.countHandler, handler);
	}

	public void RemoveCountHandler(CountChangedHandler handler)
	{
		this.countHandler = (CountChangedHandler)Delegate.Remove(this.countHandler, handler);
	}

	public void AddIndexedResultHandler(ResultIndexHandler handler)
	{
		this.indexedResultHandler = (ResultIndexHandler)Delegate.Combine(this.indexedResultHandler, handler);
	}

	public void RemoveIndexedResultHandler(ResultIndexHandler handler)
	{
		this.indexedResultHandler = (ResultIndexHandler)Delegate.Remove(this.indexedResultHandler, handler);
	}

	public void AddBusyHandler(BusyChangedHandler handler)
	{
		this.busyHandler = (BusyChangedHandler)Delegate.Combine(this.busyHandler, handler);
	}

	public void RemoveBusyHandler(BusyChangedHandler handler)
	{
		this.busyHandler = (BusyChangedHandler)Delegate.Remove(this.busyHandler, handler);
	}

	public bool ShowProgress()
	{
		return this.showProgress;
	}

	public void ShowProgress(bool value)
	{
		this.showProgress = value;
	}

	public bool StopOnError()
	{
		return this.stopOnError;
	}

	public void StopOnError(bool value)
	{
		this.stopOnError = value;
	}

	/// <summary>
	/// Result ranges 0 to 3; with options 1 and 3 on and 2 off it returns 2, and StartWebScan stops
	/// early on 0.
	/// </summary>
	public int CountEnabledOptions()
	{
		int num = 0;
		if (this.ScanOption1())
		{
			num++;
		}
		if (this.ScanOption2())
		{
			num++;
		}
		if (this.ScanOption3())
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Progress and completion callbacks fire only when isForced is true, and completion sits in
	/// finally, so it still fires after an early return or a logged exception.
	/// </summary>
	public void StartWebScan(ref BackgroundWorker backgroundWorker, bool isForced)
	{
		// The context travels into ScanState so per-record handling sees the scanner and the
		// forced flag.
		ScanContext context = new ScanContext();
		context.isForced = isForced;
		context.scanner = this;
		int num;
		try
		{
			num = this.CountEnabledOptions();
			this.worker = backgroundWorker;
			if (this.progressHandler != null && context.isForced)
			{
				this.progressHandler(num);
			}
			if (this.Results == null)
			{
				this.Results = new List<WebScanResult>();
			}
			else
			{
				this.Results.Clear();
			}
			// Results was already emptied, so a missing command file or zero options ends the scan
			// with no entries and no command run.
			if (!File.Exists(AppHost.dch()))
			{
				return;
			}
			if (num == 0)
			{
				return;
			}
			string text = this.commandRunner.jsv(AppHost.dch(), "addonstate all", true, false, true);
			AppHost.ErrorLogger.bbh("addonstate all={0}", new object[]
			{
				text
			});
			if (!string.IsNullOrEmpty(text))
			{
				ScanState state = new ScanState();
				state.context = context;
				// ParseJson returns null on a bad reply, and ForEach on null then throws into the
				// catch, so no records are processed.
				List<ExtensionRecord> list = this.ParseJson<List<ExtensionRecord>>(text, "data");
				state.items = this.Registry.jfy();
				// Items and context are set on the state before this, so state.bob sees both for
				// every record, in list order.
				list.ForEach(new Action<ExtensionRecord>(state.bob));
			}
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|StartWebScan", exception);
		}
		finally
		{
			if (this.completedHandler != null && context.isForced)
			{
				this.completedHandler();
			}
		}
	}

	/// <summary>
	/// Missing extensions need installing, disabled or unconfigured ones need enabling, and all
	/// other listed states need nothing; an unlisted value keeps None.
	/// </summary>
	internal eExtensionStatActionRequired GetActionRequired(eExtensionStatus status)
	{
		eExtensionStatActionRequired result = eExtensionStatActionRequired.None;
		try
		{
			eExtensionStatus eExtensionStatus = status;
			switch (eExtensionStatus)
			{
			case eExtensionStatus.None:
			case eExtensionStatus.InstalledEnable:
			case eExtensionStatus.BrowserNotInstalled:
			case eExtensionStatus.InstalledEnableGPO:
			case eExtensionStatus.BrowserNotCompatible:
			case eExtensionStatus.FrameworkNotFound:
			case eExtensionStatus.BrowserNotScanned:
				result = eExtensionStatActionRequired.None;
				break;
			case eExtensionStatus.NotInstalled:
				result = eExtensionStatActionRequired.InstallNow;
				break;
			case eExtensionStatus.InstalledDisable:
			case eExtensionStatus.InstalledNotConfigured:
				result = eExtensionStatActionRequired.EnableNow;
				break;
			}
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|GetExtensionActionStat", exception);
		}
		return result;
	}

	public void SetIssueFlag(cWebItem item, eExtensionStatus status)
	{
		// Only NotInstalled marks an issue, although GetActionRequired asks to enable disabled or
		// unconfigured states.
		item.IsIssue = (status == eExtensionStatus.NotInstalled);
	}

	public T ParseJson<T>(string json, string key)
	{
		JObject jObject;
		T result;
		try
		{
			// The key field must hold a second, string-encoded JSON document, for example
			// {"data":"[{...}]"}. A non-object root, missing key or bad inner JSON is logged with
			// the input and yields default(T).
			jObject = (JObject)JsonConvert.DeserializeObject(json);
			string text = jObject[key].Value<string>();
			result = JsonConvert.DeserializeObject<T>(text);
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|ParseJson|input" + json, exception);
			result = default(T);
		}
		return result;
	}

	public eExtensionStatus GetSingleExtensionStatus(eBrowserType browser)
	{
		try
		{
			// An empty reply, a null parse (record.State then throws) or any other exception
			// yields None.
			string text = this.commandRunner.jsv(AppHost.dch(), "addonstate " + browser.ToString(), true, false, true);
			if (!string.IsNullOrEmpty(text))
			{
				ExtensionRecord record = this.ParseJson<ExtensionRecord>(text, "data");
				return (eExtensionStatus)record.State;
			}
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|GetSingleExtensionStatus", exception);
		}
		return eExtensionStatus.None;
	}

	public eExtensionStatus SetSingleExtensionStatus(eBrowserType browser, eExtensionStatus status, bool wait)
	{
		eExtensionStatus result = eExtensionStatus.None;
		try
		{
			// The toggled state is sent, not the given one: InstalledDisable becomes NotInstalled
			// and goes out as its integer value. If the command throws, the toggled value is still
			// returned.
			result = this.ToggleExtensionStatus(status, browser == eBrowserType.GoogleChrome);
			AppHost.ErrorLogger.bbh("addon {0} {1}", new object[]
			{
				browser.ToString(),
				(int)result
			});
			this.commandRunner.dzx(AppHost.dch(), string.Format("addon {0} {1}", browser.ToString(), (int)result), wait, true, false);
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|SetSingleExtensionStatus", exception);
		}
		return result;
	}

	public eExtensionStatus ReadExtensionStatus(eBrowserType browser, eExtensionStatus status, bool wait)
	{
		// The caller's status is returned unchanged on an empty reply, a failed parse or an
		// exception.
		eExtensionStatus result = status;
		try
		{
			string text = this.commandRunner.jsv(AppHost.dch(), string.Format("addonstate {0}", browser.ToString()), wait, false, true);
			AppHost.ErrorLogger.bbh("addonstate {0}={1}", new object[]
			{
				browser.ToString(),
				text
			});
			if (!string.IsNullOrEmpty(text))
			{
				ExtensionRecord record = this.ParseJson<ExtensionRecord>(text, "data");
				if (record != null)
				{
					result = (eExtensionStatus)record.State;
				}
			}
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("GeneralSettingsViewModel|GetSingleExtensionStatus", exception);
		}
		return result;
	}

	public bool FixAllExtensionIssues(ref List<WebScanResult> results, ref int issueCount)
	{
		bool result = false;
		try
		{
			if (results != null)
			{
				FixAllContext fixContext = new FixAllContext();
				fixContext.owner = this;
				if (this.countHandler != null)
				{
					this.countHandler(results.Count<WebScanResult>());
				}
				fixContext.issueCount = issueCount;
				// All stops at the first result for which boi returns false. The context gets a
				// copy of issueCount, and the ref argument is not written back.
				results.All(new Func<WebScanResult, bool>(fixContext.boi));
				if (this.busyHandler != null)
				{
					this.busyHandler(false);
				}
			}
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|FixAllExtensionIssues", exception);
		}
		return result;
	}

	public eExtensionStatus ToggleExtensionStatus(eExtensionStatus status, bool isChrome)
	{
		eExtensionStatus eExtensionStatus = status;
		eExtensionStatus result = eExtensionStatus.InstalledEnable;
		// Installed states map to NotInstalled, absent or neutral ones to InstalledEnable, and
		// browser-side ones to None.
		switch (eExtensionStatus)
		{
		case eExtensionStatus.None:
		case eExtensionStatus.NotInstalled:
		case eExtensionStatus.FrameworkNotFound:
			result = eExtensionStatus.InstalledEnable;
			break;
		case eExtensionStatus.InstalledEnable:
		case eExtensionStatus.InstalledDisable:
		case eExtensionStatus.InstalledNotConfigured:
		case eExtensionStatus.InstalledEnableGPO:
			result = eExtensionStatus.NotInstalled;
			break;
		case eExtensionStatus.BrowserNotInstalled:
		case eExtensionStatus.BrowserNotCompatible:
		case eExtensionStatus.BrowserNotScanned:
			result = eExtensionStatus.None;
			break;
		}
		return result;
	}

	public string GetStatusCode(eExtensionStatus status)
	{
		string result = "1";
		eExtensionStatus eExtensionStatus = status;
		// Unlisted values also return "1", matching the listed neutral and browser-side states.
		switch (eExtensionStatus)
		{
		case eExtensionStatus.None:
		case eExtensionStatus.BrowserNotInstalled:
		case eExtensionStatus.BrowserNotCompatible:
		case eExtensionStatus.FrameworkNotFound:
		case eExtensionStatus.BrowserNotScanned:
			result = "1";
			break;
		case eExtensionStatus.NotInstalled:
			result = "4";
			break;
		case eExtensionStatus.InstalledEnable:
		case eExtensionStatus.InstalledEnableGPO:
			result = "2";
			break;
		case eExtensionStatus.InstalledDisable:
		case eExtensionStatus.InstalledNotConfigured:
			result = "3";
			break;
		}
		return result;
	}

	internal bool UninstallAllAddons(bool wait)
	{
		bool result = true;
		try
		{
			// The reply is discarded; only a thrown exception turns the result false.
			this.commandRunner.jsv(AppHost.dch(), "addonuninstall all", wait, false, true);
		}
		catch (Exception exception)
		{
			result = false;
			AppHost.ErrorLogger.bbh("cWebScanner|UninstallAllAddon", exception);
		}
		return result;
	}

	internal void InstallExtension(eBrowserType browser)
	{
		try
		{
			// The trailing value is fixed, and false is passed where SetSingleExtensionStatus
			// passes its wait flag.
			string text = string.Format("addon {0} 3", browser.ToString());
			AppHost.ErrorLogger.bbh(text, new object[0]);
			this.commandRunner.dzx(AppHost.dch(), text, false, true, false);
		}
		catch (Exception exception)
		{
			AppHost.ErrorLogger.bbh("cWebScanner|InstallExtensionByBrowser", exception);
		}
	}

	/// <summary>
	/// Per-scan data read by ScanState, linking back to this scanner and the forced flag.
	/// </summary>
	private sealed class ScanContext
	{
		public WebScanner scanner;

		public bool isForced;
	}

	private sealed partial class ScanState
	{
		public List<ExtensionItem> items;

		public ScanContext context;

		internal sealed class ScanItemContext
		{
			public eBrowserType browser;

			public ScanContext scanContext;

			public ScanState parent;
		}
	}

	private sealed partial class FixAllContext
	{
		public int issueCount;

		public WebScanner owner;
	}

	public delegate void CountChangedHandler(int count);

	public delegate void BusyChangedHandler(bool isBusy);

	public delegate void ResultIndexHandler(int index, WebScanResult result);

	public delegate void ResultHandler(WebScanResult result);

	public delegate void CompletedHandler();

	/// <summary>
	/// StartWebScan passes the CountEnabledOptions value, from 0 to 3.
	/// </summary>
	public delegate void ProgressHandler(int total);

	public delegate void ActionHandler(string message, TotalSecurityEngine.Base.cEnums.eSubTypes subType);
}
