/*
 * Hosts a user control whose constructor loads its XAML and whose AnimationStartStop maps a panel
 * visibility value to a call on the control's dispatcher. The Top_Visable, Collapes and Visable
 * states each invoke a delegate with an empty body, Unknown does nothing, and any exception is
 * logged under the ucWebProtection tag.
 */
namespace TotalSecurity.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public sealed partial class WebProtectionControl : UserControl
    {
        public WebProtectionControl()
        {
            // InitializeComponent builds the elements declared in the XAML and must run before any
            // of them is used.
            this.InitializeComponent();
        }

        internal void AnimationStartStop(ProtectionEnums.PanelVisibility visibility)
        {
            Storyboard storyboard = null;
            try
            {
                ProtectionEnums.PanelVisibility state = visibility;
                // A value outside the four named cases matches no case and leaves the switch
                // without any call.
                switch (state)
                {
                    case ProtectionEnums.PanelVisibility.Top_Visable:
                        {
                            base.Dispatcher.Invoke(delegate
                            {
                            });
                            break;
                        }

                    case ProtectionEnums.PanelVisibility.Collapes:
                        {
                            base.Dispatcher.Invoke(delegate
                            {
                            });
                            break;
                        }

                    case ProtectionEnums.PanelVisibility.Visable:
                        {
                            base.Dispatcher.Invoke(delegate
                            {
                            });
                            break;
                        }

                    case ProtectionEnums.PanelVisibility.Unknown:
                        break;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ucWebProtection|AnimationStartStop", ex);
            }
            finally
            {
                storyboard = null;
            }
        }
    }
}
