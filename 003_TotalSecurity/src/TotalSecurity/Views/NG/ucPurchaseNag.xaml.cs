/*
 * Shows a checkout page in a WinForms WebBrowser (winHostFree) hosted inside a WPF user control.
 * LoadInAPP first calls RunEmulator, which sets browser emulation when the detected version
 * differs from internetExplorerMajorVersion. It then navigates to the URL and starts a timer that
 * polls every three seconds until the page reports Complete, then raises InAppLoaded. Page script
 * can call back into cHtmlInteropInternalTestClass, which is attached as ObjectForScripting.
 * Before each navigation the underlying COM browser is set Silent so script error dialogs stay
 * hidden.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using mshtml;

namespace TotalSecurity.Views.NG
{
  /// <summary>
  /// Interaction logic for ucPurchaseNag.xaml
  /// </summary>
  public partial class ucPurchaseNag : System.Windows.Controls.UserControl
  {
    #region Private
    /// <summary>
    /// A WinForms timer raises Tick on the UI thread, so the tick handler can read
    /// winHostFree.ReadyState directly.
    /// </summary>
    System.Windows.Forms.Timer TimerCheckReadyState;
    private Boolean bFlag;
    /// <summary>
    /// Cast to BrowserVersion in RunEmulator; emulation is written only when the detected version
    /// differs from this value.
    /// </summary>
    public int internetExplorerMajorVersion = 10;
    public delegate void InAppLoadedHandler(bool bLoadStatus);
    /// <summary>
    /// Raised only from the timer tick, and only with true, once the page has finished loading.
    /// </summary>
    public event InAppLoadedHandler InAppLoaded;
    public delegate void InAppSubmitHandler(bool isSubmit);
    public event InAppSubmitHandler InAppSubmit;

    /// <summary>
    /// Created once per control and shared for its lifetime. Code that wants page data subscribes
    /// to its delsendInAppDataEve.
    /// </summary>
    public HtmlInteropInternalTestClass cHtmlInteropInternalTestClass = new HtmlInteropInternalTestClass();
    #endregion
    #region Constructor
    public ucPurchaseNag()
    {
      try
      {
        this.InitializeComponent();
        this.DataContext = new TotalSecurity.ViewModel.NG.WindowPurchaseNagViewModel();
        TimerCheckReadyState = new System.Windows.Forms.Timer();
        TimerCheckReadyState.Tick += TimerCheckReadyState_Tick;
        // The timer stays off after construction; only LoadInAPP enables it.
        TimerCheckReadyState.Enabled = false;
        TimerCheckReadyState.Interval = 3000;
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("ucPurchaseNag|ucPurchaseNag", ex);
      }
    }
    #endregion
    #region WebBroser

    private void setupObjectForScripting(object sender, RoutedEventArgs e)
    {
      // Page script reaches this object through window.external and calls sendInAppData on it.
      winHostFree.ObjectForScripting = cHtmlInteropInternalTestClass;
    }
    
    private bool submit_onclick(IHTMLEventObj pEvtObj)
    {
      return true;
    }
    #endregion

    #region LoadInApp

    public void RunEmulator()
    {
      try
      {
        #region Detect IE version.
        BrowserEmulation.GetBrowserVersion(); 
        #endregion



        // For example, if 10 is detected and the field is 10, nothing is written. Any other
        // detected version triggers SetBrowserEmulation.
        if (BrowserEmulation.GetBrowserVersion() != (BrowserVersion)internetExplorerMajorVersion)
          BrowserEmulation.SetBrowserEmulation();
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("ucPurchaseNag|RunEmulator", ex);
      }
    }

    public void LoadInAPP(string url)
    {
      try
      {
        RunEmulator();

        // Read after RunEmulator has run, then passed on to the navigation step.
        BrowserVersion browserVersion = BrowserEmulation.GetBrowserVersion();
        UpdatePreview(browserVersion, url, true);

        // Enabled after Navigate, so the first readiness check comes three seconds later and sees
        // the new page.
        TimerCheckReadyState.Enabled = true;
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("ucPurchaseNag|LoadInAPP", ex);
      }
    }

    /// <summary>The checkout page is loaded: the check stops and InAppLoaded is told.</summary>
    private void TimerCheckReadyState_Tick(object sender, EventArgs e)
    {
      try
      {
        if (winHostFree.ReadyState == WebBrowserReadyState.Complete)
        {
          // Stopped before the event is raised, so InAppLoaded fires once per LoadInAPP. An
          // exception in a handler is logged here with the timer already off.
          TimerCheckReadyState.Enabled = false;
          if (InAppLoaded != null)
            InAppLoaded(true);
        }
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("ucPurchaseNag|TimerCheckReadyState_Tick", ex);
      }
    }

    private void UpdatePreview(BrowserVersion version, string sCheckoutUrl, bool isFree)
    {
      try
      {

        // A null or empty URL leaves the browser hidden state and page unchanged. new Uri throws
        // on a string that is not an absolute URI, and the catch below logs it.
        if (!String.IsNullOrEmpty(sCheckoutUrl))
        {
          this.winHostFree.Visible = true;
          this.winHostFree.Navigate(new Uri(sCheckoutUrl));
        }
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("WindowPurchaseNagViewModel|UpdatePreview|", ex);
      }
    }
    #endregion

    #region Navigating
    private void winHostFree_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // Runs on every navigation, so error suppression is in place before the new page's scripts
      // run.
      HideScriptErrors(winHostFree, true);
    }
    #region Hide Script
    public void HideScriptErrors(System.Windows.Forms.WebBrowser wb, bool Hide)
    {
      // The COM browser is reached through the private _axIWebBrowser2 field by reflection. The
      // method returns quietly if the field is not found or the COM object does not exist yet.
      FieldInfo fiComWebBrowser = typeof(System.Windows.Forms.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
      if (fiComWebBrowser == null) return;
      object objComWebBrowser = fiComWebBrowser.GetValue(wb);
      if (objComWebBrowser == null) return;
      // Late-bound property set of Silent on the COM object.
      objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
    }
    #endregion


    private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
        // Clears validation errors on the three bound text boxes so their error markers disappear.
        System.Windows.Controls.Validation.ClearInvalid(FirstName.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
        System.Windows.Controls.Validation.ClearInvalid(LastName.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
        System.Windows.Controls.Validation.ClearInvalid(EmailAddress.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
      }
      catch (Exception ex)
      {
        RegionCatalog.Logger.LogError("WindowPurchaseNagViewModel|Hyperlink_Click|", ex);
      }
    }

    #endregion

  }
}
