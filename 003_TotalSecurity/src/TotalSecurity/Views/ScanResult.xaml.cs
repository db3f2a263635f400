/*
 * Code-behind for the scan user control that turns scan states into animations by looking up named
 * Storyboard resources and starting them on this control. PlayStateAnimation maps a ScanAction to
 * one or two storyboards. The three colour methods start a red or green storyboard only when the
 * infected count is above zero. Any lookup or start failure is caught and logged, so a missing
 * resource leaves the screen unanimated instead of throwing to the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for ucscan.xaml
    /// </summary>
    public partial class ScanView : UserControl
    {
        #region Constructor
        public ScanView()
        {
            // Loads the control's XAML. FindResource below searches this control's resources, then
            // its ancestors' and the application's, so each storyboard key must be defined
            // somewhere on that path.
            this.InitializeComponent();

        }
        #endregion

        #region Methods
        internal void PlayStateAnimation(ProtectionEnums.ScanAction oActionType)
        {
            Storyboard _sb = null;
            try
            {
                // An action with no case here starts no storyboard and leaves any animation
                // already running untouched.
                switch (oActionType)
                {
                    case ProtectionEnums.ScanAction.Scan:
                        // Begin returns at once, so the start storyboard and the infection-found
                        // storyboard run at the same time, not one after the other.
                        _sb = (Storyboard)this.FindResource("Animation_Start_Scan");
                        // Begin(this) makes this control the containing object, so target names
                        // inside the storyboard are resolved in this control's namescope.
                        _sb.Begin(this);
                        _sb = (Storyboard)this.FindResource("Animation_Scan_Infection_Found");
                        _sb.Begin(this);
                        break;

                    case ProtectionEnums.ScanAction.Scan_InfectionFound:
                        _sb = (Storyboard)this.FindResource("Animation_Scan_Infection_Found");
                        _sb.Begin(this);
                        _sb = (Storyboard)this.FindResource("Animation_Scan_Infection_Found");
                        _sb.Begin(this);
                        break;

                    case ProtectionEnums.ScanAction.StopScan:
                        _sb = (Storyboard)this.FindResource("Animation_Stop_Scan");
                        _sb.Begin(this);
                        break;

                    case ProtectionEnums.ScanAction.Cleaning:
                        _sb = (Storyboard)this.FindResource("Animation_Start_Cleaning");
                        _sb.Begin(this);
                        break;

                    case ProtectionEnums.ScanAction.CleaningStop:
                        _sb = (Storyboard)this.FindResource("AnimationStartCleaningStop");
                        _sb.Begin(this);
                        break;
                    case ProtectionEnums.ScanAction.ScanResult:
                        _sb = (Storyboard)this.FindResource("Animation_Result");
                        _sb.Begin(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ucScan|AnimationStartStop", ex);
            }
            finally
            {
                _sb = null;
            }
        }

        internal void StartScanRedAnimation(int infectedCount)
        {
            Storyboard _sb = new Storyboard();
            try
            {
                // A count of zero or below starts nothing; for example, 3 infected items start the
                // red scan storyboard.
                if (infectedCount > 0)
                {
                    _sb = (Storyboard)this.FindResource("Animation_Start_Scan_Colors_Red");
                    _sb.Begin(this);
                }

            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ucScan|AnimationStartColour_ToScan", ex);
            }
            finally
            {
                _sb = null;
            }
        }

        internal void StartCleaningRedAnimation(int infectedCount)
        {
            Storyboard _sb = new Storyboard();
            try
            {
                if (infectedCount > 0)
                {
                    _sb = (Storyboard)this.FindResource("Animation_Start_Cleaning_Colors_Red");
                    _sb.Begin(this);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ucScan|AnimationStartColour_Cleaning", ex);
            }
            finally
            {
                _sb = null;
            }
        }

        internal void StartCleaningGreenAnimation(int infectedCount)
        {
            Storyboard _sb = new Storyboard();
            try
            {
                // Same rule as the red variants: a count of 0 leaves the green storyboard
                // unstarted.
                if (infectedCount > 0)
                {
                    _sb = (Storyboard)this.FindResource("Animation_Start_Cleaning_Colors_Green");
                    _sb.Begin(this);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ucScan|AnimationStartColour_Cleaning", ex);
            }
            finally
            {
                _sb = null;
            }
        }
        #endregion
    }
}
