using System.Collections.Generic;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Upgrader;

namespace TotalSecurity.Views
{
    /// <summary>
    /// One card of the action center: an offered product (cActCenterItem) as ActionCenterViewModel
    /// lists it, and the offer DialogNotifier.ShowOfferAppDialog shows.
    /// </summary>
    public sealed class ActDisplayModel : TotalSecurityEngine.Data.PropertyChanges
    {
        private bool isClickedButton;

        public ActDisplayModel()
        {
        }

        public ActDisplayModel(cActCenterItem item)
        {
            this.Id = item.ProductID;
            this.SAppName = item.ProductName;
            this.SImage = item.IconUrl;
            this.SLinkUrl = item.DownloadURL;
            this.OpenInBrowser = item.DownloadURLIsWeb;
            this.SWebsite = item.WebsiteUrl;
            this.ExeParams = item.ExeParams;
            this.AppExePath = item.AppExePathList;
            // The item names no visibility of its own: every offered product gets a card.
            this.CardVisibility = true;
            this.InstallStatus = this.AppExePath != null && this.AppExePath.Any(File.Exists);
        }

        public int Id { get; set; }

        public string SAppName { get; set; }

        public string SImage { get; set; }

        public string SIndicator { get; set; }

        public string SLinkUrl { get; set; }

        public string SWebsite { get; set; }

        public string SExeName { get; set; }

        public string ExeParams { get; set; }

        public List<string> AppExePath { get; set; }

        public object SObjectTag { get; set; }

        public bool CardVisibility { get; set; }

        public bool OpenInBrowser { get; set; }

        /// <summary>One of the product's programs is on this machine.</summary>
        public bool InstallStatus { get; set; }

        public bool? IsInstalled { get; set; }

        public bool? Enabled { get; set; }

        /// <summary>Where DownLoadData saved the product's setup.</summary>
        public string LocalSavePath { get; set; }

        public bool IsClickedButton
        {
            get
            {
                return this.isClickedButton;
            }
            set
            {
                this.isClickedButton = value;
                this.OnPropertyChanged("IsClickedButton");
            }
        }

        /// <summary>Downloads the product's setup from SLinkUrl into the temp folder.</summary>
        public eDownloadStatus DownLoadData()
        {
            this.LocalSavePath = Path.Combine(RegionCatalog.GetTempFolder(), Path.GetFileName(new System.Uri(this.SLinkUrl).LocalPath));
            cUpgrade upgrade = new cUpgrade { UpgradeUrl = this.SLinkUrl, LocalSavePath = this.LocalSavePath, UpgradeName = this.SAppName, ExeParams = this.ExeParams };
            return new FileDownloader().DownloadResumableFile2(upgrade, false, false);
        }
    }
}
