/*
 * Holds the localized texts of an activation screen as bindable string properties. The constructor
 * fills them through LoadLanguageStrings, and each setter raises the inherited OnPropertyChanged
 * with the property's own name, so calling LoadLanguageStrings again re-reads the texts and pushes
 * them to bound views. Lookup failures are logged, not thrown, so texts assigned before a failure
 * stay in place.
 */
using System;

public sealed class ActivateNowModel : TotalSecurityEngine.Data.PropertyChanges
{
	public ActivateNowModel()
    {
    	try
        {
            LoadLanguageStrings();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ActivateNowModel|ActivateNowModel|", ex);
        }
    }

	#region Variables

	private string copyPasteTheSerialText;

	private string thenClickOnActivateText;

	private string clickHereToPasteText;

	private string activateNowText;

	private string purchaseNowText;

	public string YourFullyProtectedByText;
	#endregion

	#region Properties

	/// <summary>
	/// The string passed to OnPropertyChanged must equal the property name exactly, or bindings on
	/// it will not refresh; the same holds for every setter below.
	/// </summary>
	public string Copy_paste_the_serial { get {return copyPasteTheSerialText; } set {
			copyPasteTheSerialText = value;
			OnPropertyChanged("Copy_paste_the_serial");
		}
	}

	public string Then_click_on_activate { get {return thenClickOnActivateText; } set {
			thenClickOnActivateText = value;
			OnPropertyChanged("Then_click_on_activate");
		}
	}

	public string Click_here_to_paste_the { get {return clickHereToPasteText; } set {
			clickHereToPasteText = value;
			OnPropertyChanged("Click_here_to_paste_the");
		}
	}

	public string Activate_now { get {return activateNowText; } set {
			activateNowText = value;
			OnPropertyChanged("Activate_now");
		}
	}

	public string Purchase_now { get {return purchaseNowText; } set {
			purchaseNowText = value;
			OnPropertyChanged("Purchase_now");
		}
	}

	public string Your_fully_protected_by { get {return YourFullyProtectedByText; } set {
			YourFullyProtectedByText = value;
			OnPropertyChanged("Your_fully_protected_by");
		}
	}
	#endregion

	#region Internal Methods

	internal void LoadLanguageStrings()
    {
    	try
        {
         	// Each assignment goes through a setter, so each loaded text raises its own change
         	// notification; if a lookup throws, the remaining assignments are skipped.
         	Copy_paste_the_serial = StringResources.GetString("IDS_COPY_PASTE_THE_SERIAL_NUMBER");
            Then_click_on_activate = StringResources.GetString("IDS_THEN_CLICK_ON_ACTIVATE");
            Activate_now = StringResources.GetString("IDS_ACTIVATE_NOW");
            Purchase_now = StringResources.GetString("IDS_PURCHASE_NOW");
            Your_fully_protected_by = StringResources.GetString("IDS_YOUR_FULLY_PROTECTED_BY_OUR_60");
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ActivateNowModel|LoadLanguageStrings|", ex);
        }
    }

	#endregion
}
