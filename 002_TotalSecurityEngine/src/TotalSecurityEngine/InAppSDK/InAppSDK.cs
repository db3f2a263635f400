/*
 * Defines data contracts for plan and pricing data. PlanInfo carries checkout, currency, gateway
 * and price-display settings plus three lists of Plans. Plans holds each plan's identifiers,
 * length in months, prices, link, trial flag and three optional discount values. Both types are
 * marked Serializable and DataContract, so only members marked DataMember take part in
 * data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Management;
using System.ComponentModel.Design;
using System.Runtime.Serialization;

namespace TotalSecurityEngine.InAppSDK
{
    #region PlanInfo
    [Serializable]
    [DataContract()]
    public class PlanInfo
    {
        /// <summary>
        /// The constructor starts all three lists empty rather than null. DataContractSerializer
        /// creates objects without running this constructor, so after that kind of deserialization
        /// a list missing from the data stays null.
        /// </summary>
        public PlanInfo()
        {
            this.free_plan = new List<Plans>();
            this.ex_plan = new List<Plans>();
            this.plan = new List<Plans>();
        }
        [DataMember()]
        public int action { get; set; }
        [DataMember()]
        public int checkout { get; set; }
        /// <summary>
        /// The nullable members let model, fpdprice and issplit stay unset, which is different from
        /// zero or false.
        /// </summary>
        [DataMember()]
        public Nullable<int> model { get;set;}
        [DataMember()]
        public string ccode { get;set;}
        [DataMember()]
        public int gatewayid { get;set;}
        [DataMember()]
        public string Symbol { get;set;}
        [DataMember()]
        public string currency {get;set;}
        [DataMember()]
        public Nullable<decimal> fpdprice { get; set; }
        [DataMember()]
        public Nullable<bool> issplit { get; set; }
        [DataMember()]
        public string PriceSeprator{get;set;}
        [DataMember()]
        public string backupurl {get;set;}
        
        [DataMember()]
        public List<Plans> free_plan{get;set;}

        [DataMember()]
        public List<Plans> ex_plan{get;set;}
        [DataMember()]
        public List<Plans> plan{get;set;}
    }
    #endregion
    #region Plans
    [Serializable]
    [DataContract()]
    public class Plans
    {

        [DataMember()]
        public int planid { get; set; }
        [DataMember()]
        public int pdplanid { get; set; }
        [DataMember()]
        public string planname { get; set; }
    
        [DataMember()]
        public string planskey { get; set; }
        [DataMember()]
        public int month { get; set; }

        [DataMember()]
        public Nullable<decimal> mprice { get; set; }

        /// <summary>
        /// tprice is a plain decimal, so unlike mprice it reads as 0 when no value is given instead
        /// of null.
        /// </summary>
        [DataMember()]
        public decimal tprice { get; set; }

        [DataMember()]
        public string url { get; set; }
        [DataMember()]
        public Nullable<bool> Istrial { get; set; }
        [DataMember()]
        public Nullable<decimal> Dis_25 { get; set; }
        [DataMember()]
        public Nullable<decimal> Dis_50 { get; set; }
        [DataMember()]
        public Nullable<decimal> Dis_75 { get; set; }
    }
#endregion

}
