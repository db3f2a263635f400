/*
 * Shows user controls inside two named panels of the main window, SliderGrid and SliderGridNag,
 * and takes them out again. OpenSliderNag gathers a request into a SliderNagState and runs three
 * steps through DispatcherHelper on the application dispatcher: it places the control alone in its
 * panel, then shows it or removes it according to its NagMode. The static IsSliderInWindow flag
 * links the calls: OpenSliderNag sets it when a SettingsView is placed, and
 * GetLoadedControlInSlider and MaximizeRestore read it to choose which panel to search.
 * CloseWindow and GetLoadedControlInSlider both take a panel's first UserControl child as its
 * loaded control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TotalSecurityEngine.Base;

/// <summary>
///     Slider utils
/// </summary>
public sealed partial class SliderUtils
{
    /// <summary>
    ///     The loaded content user control
    /// </summary>
    private static UserControl _mstrLoadedContent;

    /// <summary>
    ///     Identify whether the slider is active
    /// </summary>
    internal static bool IsSliderActive = false;

    /// <summary>
    ///     Identify whether the slider is shown in the window
    /// </summary>
    internal static bool IsSliderInWindow = false;

    /// <summary>
    ///     The double the width new
    /// </summary>
    private static double _doubleWidthNew = 0d;

    ///<summary>
    ///   Open Slider or Nag 
    ///</summary>
    ///<param name="UC1"> To open slider UC </param>
    internal static void MaximizeRestore(UserControl UC1)
    {
        try
        {
            // With no recorded content, the control's Name decides the mode. Otherwise the
            // recorded content is passed as the element to show over.
            if (_mstrLoadedContent == null)
            {
                // Nag screens are recognised by comparing the control's Name with ScreenAction
                // member names, so a nag control must be named exactly after its ScreenAction.
                if ((UC1 != null && UC1.Name == cEnumsAll.ScreenAction.ActivateNow.ToString())
                    || UC1.Name == cEnumsAll.ScreenAction.CloseNag.ToString()
                    || UC1.Name == cEnumsAll.ScreenAction.TrialNag.ToString()
                    || UC1.Name == cEnumsAll.ScreenAction.PurchaseNag.ToString())
                {
                    // When a nag is already in the window, the first UserControl in SliderGridNag
                    // is reopened on top instead of the requested control. If that panel holds
                    // none, UC1 is kept.
                    if (IsSliderInWindow)
                    {
                        var nagUC = GetLoadedControlInSlider();
                        if (nagUC != null)
                        {
                            UC1 = nagUC;
                        }
                    }
                    // ShowAsTop keeps its default of true. PositionRight is false, so a
                    // SettingsView passed this way sets IsSliderInWindow to true.
                    OpenSliderNag(UC1, false, NagMode.DisplayOnTop, null);
                }
                else
                {
                    // Every other control gets Replacecompletly and ShowAsTop false.
                    // ShowLoadedControl treats this mode the same as DisplayOnTop and simply makes
                    // the control visible.
                    OpenSliderNag(UC1, false, NagMode.Replacecompletly, null, false);
                }
            }
            else
            {
                OpenSliderNag(UC1, false, NagMode.DisplayOnTop,
                    _mstrLoadedContent, false);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so the caller cannot tell whether a control
            // opened.
            RegionCatalog.Logger.LogError("cSliderUtils|MaximizeRestore|", ex);
        }
    }

    ///<summary>
    ///Opens the given control as slider or nag
    ///</summary>
    ///<param name="uc">we have to provide a NAg UC</param>
    ///<param name="booPostionRight">For alignment of controls</param>
    ///<param name="enmUOverlayType">how the control is shown</param>
    ///<param name="imgBackground">element the control is shown over</param>
    ///<param name="boolPanelPreinitialized"></param>
    internal static void OpenSliderNag(UserControl uc, bool booPostionRight,
        NagMode enmUOverlayType, FrameworkElement imgBackground,
        bool boolPanelPreinitialized = true)
    {
        // The arguments are gathered into one object so the parameterless dispatcher callbacks
        // below can reach them.
        var oc = new SliderNagState
        {
            Control = uc,
            PositionRight = booPostionRight,
            Mode = enmUOverlayType,
            Anchor = imgBackground,
            ShowAsTop = boolPanelPreinitialized
        };

        try
        {
            var context = new NagOpenContext
            {
                State = oc
            };
            context.PendingResult = context.PendingError = null;

            #region cleanimgbckground
            // The recorded content is cleared before anything is shown, so a later MaximizeRestore
            // takes its null branch unless something sets it again.
            _mstrLoadedContent = null;
            #endregion

            #region loadimage
            // When no element is given, the main window is used.
            if (oc.Anchor == null)
            {
                oc.Anchor = TotalSecurity.Views.App.mainWindow;
            }
            #endregion

            // Only a SettingsView goes into SliderGridNag; every other control goes into
            // SliderGrid. For example, booPostionRight false sets IsSliderInWindow to true, and
            // true would set it to false.
            if (oc.Control is TotalSecurity.Views.SettingsView)
            {
                IsSliderInWindow = !oc.PositionRight;
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.LoadNagControl));
            }
            else
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.LoadSliderControl));
            }

            // This runs after the placing step, so in the Close modes the control is first put
            // into a panel and then removed from both panels.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(context.ShowLoadedControl));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cSliderUtils|OpenSliderNag|", ex);
        }
    }

    ///<summary>
    ///slider or nag will paas there window name  and close the slider or nag
    /// </summary>
    ///<param name="strnagslidername"></param>
    internal static void CloseWindow(string strnagslidername)
    {
        var oc = new WindowCloseState
        {
            WindowName = strnagslidername
        };
        try
        {
            // Closing goes through the dispatcher because it changes the main window's panels, and
            // WPF elements may only be touched on the thread that owns them.
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(oc.Close));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseWindow|", ex);
        }   
    }

    /// <summary>
    ///     Gets the control currently loaded in the slider
    /// </summary>
    /// <returns></returns>
    internal static UserControl GetLoadedControlInSlider()
    {
        LoadedControlState oc;
        oc = new LoadedControlState
        {
            LoadedControl = null,
            Container = null
        };

        try
        {
            // IsSliderInWindow picks the panel to search: true means SliderGridNag and false means
            // SliderGrid. For example, after a SettingsView opened with PositionRight false, the
            // nag panel is searched.
            if (IsSliderInWindow)
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(oc.FindNagControl));
            }
            else
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(oc.FindSliderControl));
            }

            // The return value is taken before the finally block runs, so clearing
            // oc.LoadedControl there does not change what the caller receives.
            return oc.LoadedControl;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|GetLoadedControlInSlider|", ex);
            // A throw inside FirstControl happens before LoadedControl is assigned, so null is
            // returned in that case.
            return oc.LoadedControl;
        }
        finally
        {
            oc.Container = null;
            oc.LoadedControl = null;
        }
    }

    #region Nested type: LoadedControlState

    private sealed partial class LoadedControlState
    {
        public UserControl LoadedControl;
        public ContentControl Container;

        public void FindNagControl()
        {
            LoadedControl = FirstControl("SliderGridNag");
        }

        public void FindSliderControl()
        {
            LoadedControl = FirstControl("SliderGrid");
        }
    }

    /// <summary>The main window's panel of that name (SliderGrid, SliderGridNag).</summary>
    private static Panel SliderPanel(string name)
    {
        // FindName returns null when no element has that name, and the cast then yields null. An
        // element with that name that is not a Panel makes the cast throw.
        return (Panel)TotalSecurity.Views.App.mainWindow.FindName(name);
    }

    private static UserControl FirstControl(string panelName)
    {
        // Only the first UserControl child counts. Other elements before it are skipped, and null
        // means the panel holds no UserControl.
        foreach (object child in SliderPanel(panelName).Children)
        {
            if (child is UserControl)
            {
                return (UserControl)child;
            }
        }
        return null;
    }

    /// <summary>Shows the control alone in the panel.</summary>
    private static void PlaceControl(string panelName, UserControl control)
    {
        Panel panel = SliderPanel(panelName);
        // Clearing first leaves the control as the panel's only child. WPF throws when adding an
        // element that already has a parent, and clearing avoids this when the control already
        // sits in this panel, but not when it sits in the other panel.
        panel.Children.Clear();
        panel.Children.Add(control);
    }

    #endregion

    /// <summary>How OpenSliderNag shows (or closes) a control.</summary>
    internal enum NagMode
    {
        /// <summary>
        /// MaximizeRestore passes only DisplayOnTop and Replacecompletly. ShowLoadedControl treats
        /// Close and CloseSlider alike and every other value as a request to show.
        /// </summary>
        None,
        Slider,
        DisplayOnTop,
        Replacecompletly,
        CloseSlider,
        Close
    }

    #region Nested type: SliderNagState

    private sealed class SliderNagState
    {
        public UserControl Control;
        public bool PositionRight;
        public NagMode Mode;
        public FrameworkElement Anchor;
        public bool ShowAsTop;
    }

    #endregion

    #region Nested type: NagOpenContext

    private sealed partial class NagOpenContext
    {
        public SliderNagState State;
        public object PendingResult;
        public object PendingError;

        public void LoadNagControl()
        {
            PlaceControl("SliderGridNag", State.Control);
        }

        public void LoadSliderControl()
        {
            PlaceControl("SliderGrid", State.Control);
        }

        /// <summary>The Close modes take the control away; the others show it.</summary>
        public void ShowLoadedControl()
        {
            // Both Close modes take the control out of both panels, whichever one it was placed
            // in.
            if (State.Mode == NagMode.Close || State.Mode == NagMode.CloseSlider)
            {
                SliderPanel("SliderGrid").Children.Remove(State.Control);
                SliderPanel("SliderGridNag").Children.Remove(State.Control);
            }
            else
            {
                // Every other mode, including None and Slider, only sets the control visible in
                // the panel it was placed in.
                State.Control.Visibility = Visibility.Visible;
            }
        }
    }

    #endregion

    #region Nested type: WindowCloseState

    private sealed partial class WindowCloseState
    {
        public string WindowName;

        /// <summary>Takes the slider or nag of that name out of the main window.</summary>
        public void Close()
        {
            // Both panels are checked, and only the first UserControl in each is compared, so a
            // matching control behind another UserControl stays in place.
            foreach (string panelName in new[] { "SliderGrid", "SliderGridNag" })
            {
                UserControl control = FirstControl(panelName);
                // The comparison with WindowName is ordinal and case-sensitive, so "TrialNag" does
                // not match "trialnag".
                if (control != null && control.Name == WindowName)
                {
                    SliderPanel(panelName).Children.Remove(control);
                }
            }
        }
    }

    #endregion
}
