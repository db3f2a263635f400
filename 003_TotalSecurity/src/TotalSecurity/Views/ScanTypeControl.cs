/*
 * Lets the user preview four scan kinds laid left to right across SliderCanvas: quick, deep,
 * custom and external device scans. The view model in DataContext holds the selected kind
 * (oScanType) and the footer icon, title and description. When the pointer enters the slider
 * button, its x position picks a slot, the footer shows that slot's text, and a storyboard runs
 * from the selected slot to the hovered one. On leaving, a storyboard runs back and the footer
 * returns to the selected kind. Neither handler changes oScanType; only the constructor and
 * PlayDefaultAnimation set it here.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
namespace TotalSecurity.Views {
    public sealed partial class ScanTypeControl : UserControl, IComponentConnector {
        /// <summary>
        /// Starts with QuickScan selected and the first slot's footer loaded from StringResources.
        /// The view model is read straight after InitializeComponent, so the markup must supply
        /// DataContext. If it is not a ScanTypeViewModel, the as-cast yields null and the
        /// constructor throws, because nothing here catches it.
        /// </summary>
        public ScanTypeControl () {
            InitializeComponent ();
            (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
            (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
            (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
            (base.DataContext as ScanTypeViewModel).oScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
        }
        /// <summary>
        /// Handles the pointer entering the slider button. Slots are x ranges on SliderCanvas: 32
        /// to 249 is the first, 277 to 495 the second, 524 to 741 the third and 770 to 987 the
        /// fourth; positions in the gaps change nothing. Each storyboard is named as a move from
        /// the selected slot to the hovered one. For example, x 300 with QuickScan selected plays
        /// ScanType_BootomAro_FirstToSecond and shows the deep-scan footer.
        /// </summary>
        private
        void SliderButton_MouseEnter (object sender, System.Windows.Input.MouseEventArgs e)
        {
            Storyboard storyboard = null;
            try {
                // The position is relative to SliderCanvas, so the slot ranges hold wherever the
                // control sits in the window.
                Point position = e.GetPosition (SliderCanvas);
                // The footer is set before any storyboard lookup, so it still changes if a
                // storyboard fails to start.
                if (position.X >= 32 && position.X <= 249) {
                    (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                    (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
                    (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        // Only the first slot has a same-slot move: with QuickScan already
                        // selected it replays Animation_BootomAro_FirstToFirst. The other slots
                        // play nothing when they hover their own selection.
                        storyboard = FindResource ("Animation_BootomAro_FirstToFirst") as Storyboard;
                        // Passing this control lets the storyboard resolve its target names in the
                        // control's name scope. A resource that is not a Storyboard gives null
                        // here, and Begin then throws into the catch below.
                        storyboard.Begin (this);
                    }
                    // These are separate ifs rather than else-ifs, but oScanType holds one value,
                    // so at most one storyboard starts per event.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToFirst") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToFirst") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToFirst") as Storyboard;
                        storyboard.Begin (this);
                    }
                }
                else if (position.X >= 277 && position.X <= 495)
                {
                    (base.DataContext as ScanTypeViewModel).FooterIcon = "F";
                    (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE3");
                    (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_DEEP_DESC");
                    // Second slot: coming from QuickScan, CustomScan or External_DeviceScan plays
                    // the matching move into the second slot. With DeepScan already selected, only
                    // the footer changes.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToSecond") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToSecond") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToSecond") as Storyboard;
                        storyboard.Begin (this);
                    }
                }
                else if (position.X >= 524 && position.X <= 741)
                {
                    (base.DataContext as ScanTypeViewModel).FooterIcon = "H";
                    (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE4");
                    (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_CUSTOM_DESC");
                    // The third slot follows the same pattern; with CustomScan selected, no
                    // storyboard runs.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToThird") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToThird") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToThird") as Storyboard;
                        storyboard.Begin (this);
                    }
                }
                else if (position.X >= 770 && position.X <= 987)
                {
                    (base.DataContext as ScanTypeViewModel).FooterIcon = "á";
                    (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE6");
                    (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_EXTERNAL_DESC");
                    // Fourth slot: with External_DeviceScan selected, no storyboard runs and only
                    // the external footer is shown.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToForth") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToForth") as Storyboard;
                        storyboard.Begin (this);
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToForth") as Storyboard;
                        storyboard.Begin (this);
                    }
                }
            }
            catch (Exception ex) {
                // Any failure is logged and swallowed, so the mouse event never raises an
                // exception. This includes a null view model or a storyboard key FindResource
                // cannot find.
                RegionCatalog.Logger.LogError ("ucScanType|" + "btnSupportSlider_Enter|", ex);
            }
            finally {
                // This only drops the local reference; a storyboard started by Begin keeps
                // running.
                storyboard = null;
            }
        }
        /// <summary>
        /// Handles the pointer leaving the slider button. The slot being left is found from x, then
        /// a storyboard named as a move from that slot to the selected one runs, and the footer
        /// goes back to the selected kind. Leave ranges are wider than the enter ranges: 8 to 271,
        /// 277 to 540, 524 to 755 and 750 to 1005. An exit point a little past a slot's enter range
        /// therefore still maps to that slot. For example, leaving at x 600 with DeepScan selected
        /// plays ScanType_BootomAro_ThirdToSecond and restores the deep-scan footer.
        /// </summary>
        private
        void SliderButton_MouseLeave (object sender, System.Windows.Input.MouseEventArgs e)
        {
            Storyboard storyboard = null;
            try
            {
                // The position is again measured against SliderCanvas, so it shares the coordinate
                // space of the enter handler.
                Point position = e.GetPosition(SliderCanvas);
                // This first range is a plain if, separate from the else-if chain below; it shares
                // no x value with that chain, so at most one branch group matches.
                if (position.X >= 8 && position.X <= 271)
                {
                    // Here Begin runs before the footer is set, so a storyboard failure skips the
                    // footer reset for that event.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan)
                    {
                        storyboard = FindResource("Animation_BootomAro_FirstToFirst") as Storyboard;
                        storyboard.Begin(this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString("IDS_SCANTYPE_TITLE2");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString("IDS_SCANTYPE_SMART_DESC");
                    }
                    // Leaving the first slot with another kind selected plays the move from the
                    // first slot back to that kind's slot.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToSecond") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "F";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE3");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_DEEP_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToThird") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "H";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE4");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_CUSTOM_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_FirstToForth") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "á";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE6");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_EXTERNAL_DESC");
                    }
                }
                // In this chain the earlier test wins: x 524 to 540 is in both the second and
                // third ranges and counts as the second slot. Likewise, x 750 to 755 counts as the
                // third slot.
                if (position.X >= 277 && position.X <= 540)
                {
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToFirst") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
                    }
                    // Leaving the second slot while DeepScan is selected needs no move, so only
                    // the footer is restored.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "F";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE3");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_DEEP_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToThird") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "H";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE4");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_CUSTOM_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_SecondToForth") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "á";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE6");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_EXTERNAL_DESC");
                    }
                }
                else if (position.X >= 524 && position.X <= 755)
                {
                    // Third slot: each selection other than CustomScan plays the move from the
                    // third slot back to its own slot.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToFirst") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToSecond") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "F";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE3");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_DEEP_DESC");
                    }
                    // Leaving the third slot with CustomScan selected restores only the footer.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "H";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE4");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_CUSTOM_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.External_DeviceScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ThirdToForth") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "á";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE6");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_EXTERNAL_DESC");
                    }
                }
                else if (position.X >= 750 && position.X <= 1005)
                {
                    // Fourth slot: QuickScan, DeepScan and CustomScan each play a move back to
                    // their slot. No branch handles External_DeviceScan, so in that case the
                    // footer and storyboards are left as they are.
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToFirst") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToSecond") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "F";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE3");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_DEEP_DESC");
                    }
                    if ((base.DataContext as ScanTypeViewModel).oScanType == TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan) {
                        storyboard = FindResource ("ScanType_BootomAro_ForthToThird") as Storyboard;
                        storyboard.Begin (this);
                        (base.DataContext as ScanTypeViewModel).FooterIcon = "H";
                        (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE4");
                        (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_CUSTOM_DESC");
                    }
                }
            }
            catch (Exception ex) {
                // Failures are logged under the leave tag and swallowed, as in the enter handler.
                RegionCatalog.Logger.LogError ("ucScanType|" + "btnSupportSlider_Leave|", ex);
            }
            finally {
                storyboard = null;
            }
        }
        /// <summary>
        /// Resets the control to its starting state: QuickScan selected, its footer shown, and the
        /// first slot's same-slot storyboard replayed. Unlike the constructor, this logs a missing
        /// view model instead of throwing.
        /// </summary>
        internal void PlayDefaultAnimation () {
            Storyboard storyboard = null;
            try {
                (base.DataContext as ScanTypeViewModel).oScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
                (base.DataContext as ScanTypeViewModel).FooterIcon = "G";
                (base.DataContext as ScanTypeViewModel).FooterTitle = StringResources.GetString ("IDS_SCANTYPE_TITLE2");
                (base.DataContext as ScanTypeViewModel).FooterTitleDesc = StringResources.GetString ("IDS_SCANTYPE_SMART_DESC");
                // The selection and footer are set before the storyboard lookup, so they are reset
                // even if the animation cannot start.
                storyboard = FindResource ("Animation_BootomAro_FirstToFirst") as Storyboard;
                storyboard.Begin (this);
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError ("ucScanType|" + "DefaultAnimation|", ex);
            }
            finally {
                storyboard = null;
            }
        }
    }
}
